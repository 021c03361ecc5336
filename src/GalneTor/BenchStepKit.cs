/*
 * Plays a staged entrance for a UI panel. StepIn first pushes every active child away by this
 * ActionKit's offsetMove, then runs the panel's MoveIn, then slides the children back one after
 * another. StartStepIn is the entry point for subclasses: it activates the object and then runs
 * StepIn. The optional callback fires only after the whole sequence and a short pause.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GalneTor
{
    [RequireComponent(typeof(ActionKit))]
    public class BenchStepKit : MonoBehaviour
    {
        RectTransform rtTrans;
        ActionKit actionKit;
        // Use this for initialization
        protected virtual void Awake()
        {
            rtTrans = GetComponent<RectTransform>();
            actionKit = GetComponent<ActionKit>();
        }

        protected IEnumerator StartStepIn(float delay = 0f, System.Action callback = null)
        {
            // Unity cannot start a coroutine on an inactive GameObject, so activation must come
            // before StepIn.
            gameObject.SetActive(true);
            yield return StartCoroutine(StepIn(delay, callback));
        }

        protected IEnumerator StepIn(float delay = 0f, System.Action callback = null)
        {
            // Children are displaced before the delay, so they stay off position while the panel
            // waits and moves in.
            ItemOffsetInit(gameObject);
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
            actionKit.MoveIn();
            // Waits out the panel's own move so the children only start returning once it has
            // arrived.
            yield return new WaitForSeconds(actionKit.duration);
            yield return StartCoroutine(StartItemStepIn(gameObject));
            // The last leaf's 0.25 s tween is still running after its 0.1 s stagger, so this pause
            // lets it finish before the callback.
            yield return new WaitForSeconds(0.25f);
            if (null != callback) callback();
        }

        protected void ItemOffsetInit(GameObject go)
        {
            if (null == go) return;
            foreach (Transform item in go.transform)
            {
                if (!item.gameObject.activeSelf) continue;
                RectTransform child = item.GetComponent<RectTransform>();
                VerticalLayoutGroup vGroup = go.GetComponent<VerticalLayoutGroup>();
                if (null != vGroup)
                {
                    child.DOAnchorPos(child.anchoredPosition + actionKit.offsetMove, 0.1f);
                }
                else
                {
                    child.anchoredPosition += actionKit.offsetMove;
                }
                // Nested panels have their own children shifted too, always by this component's
                // offsetMove. For example, with offsetMove (0,-100), a grandchild at (0,0) ends up
                // at (0,-100).
                ActionKit panel = item.GetComponent<ActionKit>();
                if (null != panel)
                {
                    ItemOffsetInit(item.gameObject);
                }
            }
        }

        IEnumerator StartItemStepIn(GameObject go, float delay = 0f)
        {
            if (null == go) yield return 0;
            foreach (Transform item in go.transform)
            {
                if (!item.gameObject.activeSelf) continue;
                RectTransform child = item.GetComponent<RectTransform>();
                ActionKit panel = item.GetComponent<ActionKit>();
                if (null == panel)
                {
                    // A leaf item tweens back with an OutBack overshoot and plays a sound. The
                    // next item starts 0.1 s later, so the tweens overlap in sibling order.
                    child.DOAnchorPos(child.anchoredPosition - actionKit.offsetMove, 0.25f).SetEase(Ease.OutBack);
                    AudioManager.Instance.PlaySoundEffect(GameSound.COMMON.TOOLIN);
                    yield return new WaitForSeconds(0.1f);
                }
                else
                {
                    // A nested panel snaps back at once. All of its children finish stepping in
                    // before the next sibling begins.
                    child.anchoredPosition -= actionKit.offsetMove;
                    yield return StartCoroutine(StartItemStepIn(item.gameObject));
                }
            }
            yield return 0;
        }
		
	}
}
