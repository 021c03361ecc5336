/*
 * Drives one story character. PlayAnimation plays a Spine animation on track 0, now or after a
 * delay, and when a one-shot animation completes, the looping animation named in strAnimHuXi
 * follows. ShowPanel, ShowText and ShowTips are coroutines for the caller to yield on: they move
 * the dialog panel or a tip in and out, write text through the panel's LabelKit, and play an
 * optional sound with AudioManager.PlayMusic.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;

namespace GalneTor
{
    /// <summary>
    /// 故事中说话的角色：模型、对话框、动画、配音
    /// </summary>
    public class TalkingKit : MonoBehaviour
    {
        public ActionKit kitModel;
        public ActionKit kitPanel;
        public SkeletonAnimation animModel;
        //呼吸（待机）动画
        public string strAnimHuXi;

        /// <summary>
        /// Entry of the last one-shot animation, or null while a loop plays; only this entry's
        /// Complete brings back strAnimHuXi.
        /// </summary>
        Spine.TrackEntry mOnceEntry;

        //单次动画播完后回到呼吸动画
        void OnAnimComplete(Spine.TrackEntry entry)
        {
            if (entry == mOnceEntry && !string.IsNullOrEmpty(strAnimHuXi))
            {
                PlayAnimation(strAnimHuXi, 0f, true);
            }
        }

        public void PlayAnimation(string anim, float delay = 0f, bool loop = false)
        {
            if (delay > 0f)
            {
                // The delayed call comes back here with no delay, and a later call does not cancel
                // it. So PlayAnimation("a", 2f) followed by PlayAnimation("b") plays b now and a 2
                // s later.
                StartCoroutine(PlayAnimationDelay(anim, delay, loop));
                return;
            }
            // Removing the handler first keeps it attached only once, however often this runs.
            animModel.state.Complete -= OnAnimComplete;
            animModel.state.Complete += OnAnimComplete;
            Spine.TrackEntry entry = animModel.state.SetAnimation(0, anim, loop);
            mOnceEntry = loop ? null : entry;
        }

        IEnumerator PlayAnimationDelay(string anim, float delay, bool loop)
        {
            yield return new WaitForSeconds(delay);
            PlayAnimation(anim, 0f, loop);
        }

        public void SetAnimation(int track, string anim)
        {
            animModel.state.SetAnimation(track, anim, true);
        }

        public void SetToSetupPose()
        {
            animModel.skeleton.SetToSetupPose();
        }

        public IEnumerator ShowPanel(string text, string effect, float duration, bool hide = true)
        {
            // The move-in and its wait are skipped while the panel object is already active.
            if (!kitPanel.gameObject.activeSelf)
            {
                kitPanel.MoveIn();
                yield return new WaitForSeconds(kitPanel.duration);
            }
            yield return ShowText(text, effect, duration);
            if (hide)
            {
                kitPanel.MoveOut();
                yield return new WaitForSeconds(kitPanel.duration);
            }
        }

        public IEnumerator ShowText(string text, string effect, float duration)
        {
            PlayEffect(effect);
            yield return kitPanel.GetComponentInChildren<LabelKit>().DOTextYield(text, duration);
        }

        public IEnumerator ShowTips(ActionKit tip, string effect, float duration)
        {
            tip.MoveIn();
            PlayEffect(effect);
            yield return new WaitForSeconds(duration);
            // Returns without waiting for the tip's move-out.
            tip.MoveOut();
        }

        void PlayEffect(string effect)
        {
            if (!string.IsNullOrEmpty(effect))
            {
                AudioManager.Instance.PlayMusic(effect);
            }
        }
    }
}
