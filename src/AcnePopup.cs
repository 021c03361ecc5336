/*
 * Runs a popup where the player taps a glass over a pimple. While waiting, a hand icon blinks on a
 * loop. A tap marks the task done, stops the hint, plays a squeeze sound, shows the acne animation
 * and starts OnAcneHandle. OnAcneHandle plays a voice line picked by the trigger's collider name,
 * hides the animation and closes the popup. OnClose then passes the trigger and the done flag to
 * any subscriber.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GalneTor;
using DG.Tweening;

public class AcnePopup : BasePopUp
{
    #region INSPECTOR VALUE

    [Space(20f)]
    public Transform glass;
    public Transform hand;
    public Transform acne;
    public Animator animAcne;

	[Space(20f)]
	public ActionKit stepClose;
#endregion

	#region PROPERTY

	[HideInInspector] public CollisionTriggerTool trigger;
	/// <summary>
	/// Becomes true only through the glass tap, so closing any other way reports false.
	/// </summary>
	private bool done = false;

	/// <summary>
	/// 关闭回调
	/// </summary>
	public event Action<CollisionTriggerTool, bool> OnCloseCallback;
	#endregion

	#region OVERRIDE METHOD
	protected override void OnStart()
    {
        base.OnStart();
        StartCoroutine(ShowUI());
    }

	protected override void OnClose()
	{
        base.OnClose();
        StopHandAnimate();
        if (null != OnCloseCallback)
        {
            OnCloseCallback(trigger, done);
        }
    }

	protected override void OnDestroy()
	{
        base.OnDestroy();
    }
	#endregion
	/// <summary>
	/// When scaleCenter is set, the acne is moved to its position first. The tap listener is added
	/// before the hint loop starts.
	/// </summary>
	IEnumerator ShowUI()
    {
        if (scaleCenter)
        {
            acne.position = scaleCenter.position;
        }
        UITouchScale touch = glass.GetComponent<UITouchScale>();
        if(null != touch)
        {
            touch.onTouchClick.AddListener(delegate ()
            {
                // Disabling the touch component blocks a second tap from starting OnAcneHandle
                // again.
                touch.enabled = false;
                done = true;
                StopHandAnimate();

                AudioManager.Instance.PlaySoundEffect("effect/pimple_squezz");
                
                animAcne.gameObject.SetActive(true);
                StartCoroutine(OnAcneHandle());
            });
        }
        yield return new WaitForSeconds(0.5f);
        // The enumerator is kept in handAnimate so StopHandAnimate can stop the running cycle.
        yield return StartCoroutine(handAnimate = DoHandAnimate());
    }

    Sequence seq;
    IEnumerator handAnimate;
    /// <summary>
    /// One cycle shows child 1, child 0, child 1 and then child 0, over 0.25 s, 0.5 s and 0.25 s.
    /// It then calls itself with a 5 s delay. The first call passes 0, which is not above 0.02, so
    /// it does not wait.
    /// </summary>
    IEnumerator DoHandAnimate(float delay = 0)
    {
        if(null != seq)
        {
            seq.Kill();
        }
        // Once done is set, the next cycle exits and the loop ends.
        if(done)
        {
            yield break;
        }
        if(delay > 0.02f)
        {
            yield return new WaitForSeconds(delay);
        }
        seq = DOTween.Sequence();
        seq.AppendCallback(delegate () {
            hand.GetChild(0).gameObject.SetActive(false);
            hand.GetChild(1).gameObject.SetActive(true);
        });
        seq.AppendInterval(0.25f);
        seq.AppendCallback(delegate ()
        {
            hand.GetChild(1).gameObject.SetActive(false);
            hand.GetChild(0).gameObject.SetActive(true);
        });
        seq.AppendInterval(0.5f);
        seq.AppendCallback(delegate ()
        {
            hand.GetChild(0).gameObject.SetActive(false);
            hand.GetChild(1).gameObject.SetActive(true);
        });
        seq.AppendInterval(0.25f);
        seq.AppendCallback(delegate ()
        {
            hand.GetChild(1).gameObject.SetActive(false);
            hand.GetChild(0).gameObject.SetActive(true);
        });

        yield return seq.Play().WaitForCompletion();
        yield return StartCoroutine(handAnimate = DoHandAnimate(5));
    }
    void StopHandAnimate()
    {
        if(null != handAnimate)
        {
            StopCoroutine(handAnimate);
        }
        if(null != seq)
        {
            seq.Kill();
        }
        // Leaves the hand in its resting state, with child 0 shown.
        hand.GetChild(1).gameObject.SetActive(false);
        hand.GetChild(0).gameObject.SetActive(true);
    }

    IEnumerator OnAcneHandle()
    {
        BlockLayer.Show("BlockLayer2");
		stepClose.ScaleOut (0, null);
		yield return new WaitForSeconds(0.5f);
        if(null != trigger
            && null != trigger.currentCollider)
        {
            string acneName = trigger.currentCollider.name;
            string[] soundPath = { "lv3/12", "lv3/ouch", "lv3/ow" };
            // Unmatched names keep index 0. For example, "acne3" gives index 2, which plays
            // "lv3/ow".
            int index = 0;
            switch (acneName)
            {
                case "acne1":
                    index = 0;
                    break;
                case "acne2":
                    index = 1;
                    break;
                case "acne3":
                    index = 2;
                    break;
            }
            AudioManager.Instance.PlaySoundEffect(soundPath[index]);
        }
        // From the tap, about 1.7 s of waits pass before Close.
        yield return new WaitForSeconds(1f);
        animAcne.StopPlayback();
        animAcne.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        BlockLayer.Remove(0);
        Close();
    }
}
