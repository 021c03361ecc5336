/*
 * Drives a UI bottle's cap and pouring animations with DOTween. Start records the cap's resting
 * position and tints the water particles with the bottle colour. Opening makes the cap jump aside
 * and flip, and hooks closing to the tween-over event of the drag component on the cap's parent.
 * Pouring tilts the bottle, runs the particles for 1.5 seconds, then hides them and invokes the
 * caller's callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class JuiceBottle : MonoBehaviour
{
    #region INSPECTION PROPERTY
    public RectTransform itemCap;
    public Image itemBottle;
    public ParticleSystem water;
    #endregion

    #region PROPERTY
    public Sprite bottle
    {
        get {
            // The sprite lives on the bottle image's first child, while color below tints
            // itemBottle itself.
            return itemBottle.transform.GetChild(0).GetComponent<Image>().sprite;
        }
        set
        {
            itemBottle.transform.GetChild(0).GetComponent<Image>().sprite = value;
        }
    }

    public Color color
    {
        get { return itemBottle.color; }
        set { itemBottle.color = value; }
    }

    /// <summary>
    /// Set in Start and used by OnCloseBottle to send the cap back.
    /// </summary>
    private Vector3 capOriginalPosition;
    #endregion

    private void Start()
    {
        if (null != itemCap)
        {
            capOriginalPosition = itemCap.localPosition;
        }
        if (null != water)
        {
            var main = water.main;
            // Copied once, so later changes to color do not retint the particles.
            main.startColor = this.color;
        }
    }

    #region PUBLIC FUNCTION
    public void OnOpenBottle()
    {
        float time = 0.5f;
        RectTransform tran = itemCap;
        // Stops any running cap tweens so the open and close animations do not overlap.
        tran.DOKill();
        tran.DOJumpAnchorPos(new Vector2(-12f,0), 100f, 1, time);
        tran.DORotate(new Vector3(0, 0, 180), time);

        AudioManager.Instance.PlaySoundEffect("effect/jar");
        UGUIDrag ugui = tran.parent.GetComponent<UGUIDrag>();
        // Removing before adding keeps a single subscription however many times the bottle is
        // opened.
        ugui.OnTweenOverAction -= OnCloseBottle;
        ugui.OnTweenOverAction += OnCloseBottle;
    }

    /// <summary>
    /// 回到出生地时执行
    /// </summary>
    /// <param name="drag"></param>
    public void OnCloseBottle(UGUIDrag drag)
    {
        float time = 0.5f;
        RectTransform tran = itemCap;
        tran.DOKill();
        tran.DOJumpAnchorPos(capOriginalPosition, 100f, 1, time);
        tran.DORotate(new Vector3(0, 0, 0), time).OnComplete(()=> { 
        });
    }

    Sequence mActionSeq;
    public void OnShowParticleWater(Action callback)
    {
        if(null == water)
        {
            return;
        }
        // Killing the earlier sequence lets a repeated pour restart from the beginning.
        if(null != mActionSeq)
        {
            mActionSeq.Kill();
        }

        AudioManager.Instance.PlaySoundEffect("effect/pouring");

        mActionSeq = DOTween.Sequence();
        // 0.2 s tilt plus the 1.5 s interval means the water stops about 1.7 s after the call.
        mActionSeq.Append(itemBottle.GetComponent<RectTransform>().DOLocalRotate(new Vector3(0, 0, -60), 0.2f).OnComplete(delegate ()
        {
            water.gameObject.SetActive(true);
            water.Play();
        }));
        mActionSeq.AppendInterval(1.5f);
        mActionSeq.AppendCallback(delegate ()
        {
            OnHideParticleWater();
            if (null != callback)
            {
                // Runs after the water is hidden.
                callback();
            }
        });
        mActionSeq.Play();
    }
    public void OnHideParticleWater()
    {
        if(null == water)
        {
            return;
        }
        if (null != mActionSeq)
        {
            mActionSeq.Kill();
        }

        water.Stop();
        water.gameObject.SetActive(false);
    }
    #endregion
}
