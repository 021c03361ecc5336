/*
 * Drives a two-sided dialogue panel: one speaker's bubble image, text panel and icon animate in
 * from the left or right side, with an optional voice clip and a pulsing next button. ShowLeft and
 * ShowRight share the m_currPersion state, so only a change of speaker hides everything and
 * replays the entry animation, while a repeat call for the same side only swaps the image and
 * re-tweens from the current positions. LoadSpriteAndReplace loads the image and then runs the
 * caller's animation callback. Hide animates everything out, and OnClickNext fires onNext once
 * until Reset re-enables the component.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TalkUIController : MonoBehaviour
{
    public RectTransform leftBg;
    public RectTransform rightTxt;
    public RectTransform leftIcon;
    public RectTransform rightBg;
    public RectTransform leftTxt;
    public RectTransform rightIcon;
    public RectTransform btnNext;

    /// <summary>
    /// Which side is on screen; None forces the next ShowLeft or ShowRight to reset and replay the
    /// full entry animation.
    /// </summary>
    private enum Person
    {
        None,
        Left,
        Right
    }

    /// <summary>
    /// Invoked by OnClickNext at most once per assignment, because it is cleared right after the
    /// call.
    /// </summary>
    public Action onNext;

    private Person m_currPersion;

    /// <summary>
    /// Path of the last clip requested by ShowLeft or ShowRight, which StopSound uses to stop that
    /// clip.
    /// </summary>
    private string m_currentSound;

    /// <summary>
    /// Resting x scale of the next button, cached before Reset so the pop-in and pulse in
    /// ShowNextBtn scale relative to the layout's own size.
    /// </summary>
    private float m_btnNextSc;

    private void Awake()
    {
        m_btnNextSc = btnNext.localScale.x;
        Reset();
    }

    /// <summary>
    /// Kills every running tween before deactivating, so a pending OnComplete or delayed slide
    /// cannot reactivate or move an element afterwards. It also re-enables the component so
    /// OnClickNext works again.
    /// </summary>
    public void Reset()
    {
        enabled = true;
        leftBg.DOKill();
        rightTxt.DOKill();
        leftIcon.DOKill();
        rightBg.DOKill();
        leftTxt.DOKill();
        rightIcon.DOKill();
        btnNext.DOKill();
        leftBg.gameObject.SetActive(false);
        rightTxt.gameObject.SetActive(false);
        leftIcon.gameObject.SetActive(false);
        rightBg.gameObject.SetActive(false);
        leftTxt.gameObject.SetActive(false);
        rightIcon.gameObject.SetActive(false);
        btnNext.gameObject.SetActive(false);
        m_currPersion = Person.None;
    }

    public void StopSound()
    {
        if (!string.IsNullOrEmpty(m_currentSound))
        {
            AudioManager.Instance.StopMusicByPath(m_currentSound);
        }
    }

    public void ShowLeft(string infoUrl, string soundUrl = null, bool showIcon = true)
    {
        // Stored before Reset runs so StopSound targets the newest clip even while the image is
        // still loading.
        m_currentSound = soundUrl;
        if (m_currPersion != Person.Left)
        {
            Reset();
        }
        leftBg.gameObject.SetActive(true);
        if (m_currPersion != Person.Left)
        {
            // Start poses are set only on a speaker change: bubble at scale 0, text pushed to x
            // 600 and icon to x -480, so the tweens in the callback slide them in to 307 and -238.
            leftBg.localScale = Vector3.zero;
        }
        rightTxt.gameObject.SetActive(true);
        if (m_currPersion != Person.Left)
        {
            rightTxt.anchoredPosition = new Vector2(600f, rightTxt.anchoredPosition.y);
        }
        if (showIcon)
        {
            leftIcon.gameObject.SetActive(true);
            if (m_currPersion != Person.Left)
            {
                leftIcon.anchoredPosition = new Vector2(-480f, leftIcon.anchoredPosition.y);
            }
        }
        Image infoImage = leftBg.GetChild(0).GetComponent<Image>();
        if (m_currPersion != Person.Left)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pop_up_open", 1f, 0f);
        }
        // The callback also runs with null when loading fails, so the panel still animates in
        // without a new image.
        StartCoroutine(LoadSpriteAndReplace(infoUrl, infoImage, delegate(Texture2D obj)
        {
            leftBg.DOKill();
            leftBg.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
            rightTxt.DOKill();
            // The 0.5s delay matches the bubble's scale-up, so text and icon slide in only after
            // the bubble has fully popped.
            rightTxt.DOAnchorPosX(307f, 0.3f).SetEase(Ease.OutBack).SetDelay(0.5f);
            if (showIcon)
            {
                leftIcon.DOKill();
                leftIcon.DOAnchorPosX(-238f, 0.3f).SetEase(Ease.OutBack).SetDelay(0.5f);
            }
            if (!string.IsNullOrEmpty(soundUrl))
            {
                AudioManager.Instance.PlayMusic(soundUrl, 1f, false);
            }
        }));
        // Set right away rather than in the callback, so a second call for the same side made
        // before the load finishes skips the Reset.
        m_currPersion = Person.Left;
    }

    public void ShowRight(string infoUrl, string soundUrl, bool showIcon = true)
    {
        m_currentSound = soundUrl;
        if (m_currPersion != Person.Right)
        {
            Reset();
        }
        rightBg.gameObject.SetActive(true);
        if (m_currPersion != Person.Right)
        {
            // The bubble grows to x scale -1 in the callback, which mirrors it horizontally for
            // the right-hand speaker.
            rightBg.localScale = Vector3.zero;
        }
        leftTxt.gameObject.SetActive(true);
        if (m_currPersion != Person.Right)
        {
            leftTxt.anchoredPosition = new Vector2(-600f, leftTxt.anchoredPosition.y);
        }
        if (showIcon)
        {
            rightIcon.gameObject.SetActive(true);
            if (m_currPersion != Person.Right)
            {
                rightIcon.anchoredPosition = new Vector2(480f, rightIcon.anchoredPosition.y);
            }
        }
        Image infoImage = rightBg.GetChild(0).GetComponent<Image>();
        if (m_currPersion != Person.Right)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pop_up_open", 1f, 0f);
        }
        StartCoroutine(LoadSpriteAndReplace(infoUrl, infoImage, delegate(Texture2D obj)
        {
            rightBg.DOKill();
            // A target x of -1 keeps the mirror while the scale animates from 0 up to full size.
            rightBg.DOScale(new Vector3(-1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack);
            leftTxt.DOKill();
            leftTxt.DOAnchorPosX(-307f, 0.3f).SetEase(Ease.OutBack).SetDelay(0.5f);
            if (showIcon)
            {
                rightIcon.DOKill();
                rightIcon.DOAnchorPosX(238f, 0.3f).SetEase(Ease.OutBack).SetDelay(0.5f);
            }
            AudioManager.Instance.PlayMusic(soundUrl, 1f, false);
        }));
        m_currPersion = Person.Right;
    }

    public void ShowNextBtn()
    {
        btnNext.gameObject.SetActive(true);
        btnNext.localScale = Vector3.zero;
        // Pops the button from 0 to its cached scale and then pulses it without end, for example 1
        // to 1.2 and back over 1s each way, until DOKill in OnClickNext or Reset stops it.
        btnNext.DOScale(m_btnNextSc, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate
        {
            btnNext.DOScale(m_btnNextSc * 1.2f, 1f).SetLoops(-1, LoopType.Yoyo);
        });
    }

    public void Hide()
    {
        // Disabling blocks OnClickNext during and after the exit animation.
        enabled = false;
        if (rightTxt.gameObject.activeSelf)
        {
            rightTxt.DOKill();
            rightTxt.DOAnchorPosX(600f, 0.3f).SetEase(Ease.InBack).OnComplete(delegate
            {
                rightTxt.gameObject.SetActive(false);
            });
        }
        if (leftTxt.gameObject.activeSelf)
        {
            leftTxt.DOKill();
            leftTxt.DOAnchorPosX(-600f, 0.3f).SetEase(Ease.InBack).OnComplete(delegate
            {
                leftTxt.gameObject.SetActive(false);
            });
        }
        if (rightIcon.gameObject.activeSelf)
        {
            rightIcon.DOKill();
            rightIcon.DOAnchorPosX(580f, 0.3f).SetEase(Ease.InBack).OnComplete(delegate
            {
                rightIcon.gameObject.SetActive(false);
            });
        }
        if (leftIcon.gameObject.activeSelf)
        {
            leftIcon.DOKill();
            leftIcon.DOAnchorPosX(-580f, 0.3f).SetEase(Ease.InBack).OnComplete(delegate
            {
                leftIcon.gameObject.SetActive(false);
            });
        }
        if (leftBg.gameObject.activeSelf)
        {
            leftBg.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/pop_up_close", 1f, 0f);
            // Bubbles only scale to 0 and stay active, so the next Hide replays the close sound
            // and tween unless Reset has deactivated them first.
            leftBg.DOScale(0f, 0.5f).SetEase(Ease.InBack);
        }
        if (rightBg.gameObject.activeSelf)
        {
            rightBg.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/pop_up_close", 1f, 0f);
            rightBg.DOScale(0f, 0.5f).SetEase(Ease.InBack);
        }
        // None makes the next ShowLeft or ShowRight reset and rebuild the entry poses.
        m_currPersion = Person.None;
    }

    public void OnClickNext()
    {
        // enabled acts as a one-shot guard: after one click, further clicks do nothing until Reset
        // sets enabled back to true.
        if (enabled)
        {
            btnNext.DOKill();
            btnNext.gameObject.SetActive(false);
            if (onNext != null)
            {
                onNext();
            }
            enabled = false;
            onNext = null;
        }
    }

    /// <summary>
    /// Loads an image from under the streaming assets path into sr, sized to the texture, then
    /// passes the texture, or null on error, to callBack.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, Image sr, Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (sr)
            {
                // A runtime-created sprite that is not packed is destroyed together with its
                // texture before the next image replaces it.
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
                {
                    UnityEngine.Object.DestroyImmediate(sr.sprite.texture, false);
                    UnityEngine.Object.DestroyImmediate(sr.sprite, false);
                }
                else
                {
                    sr.sprite = null;
                }
            }
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D textureNonReadable = www.textureNonReadable;
                textureNonReadable.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                {
                    // The sprite covers the whole texture with a centre pivot, and SetNativeSize
                    // matches the Image to the texture's pixel size.
                    sr.sprite = Sprite.Create(textureNonReadable, new Rect(0f, 0f, textureNonReadable.width, textureNonReadable.height), Vector2.one * 0.5f);
                    sr.SetNativeSize();
                }
                textureNonReadable.name = url;
                if (callBack != null)
                {
                    callBack(textureNonReadable);
                }
            }
            else if (callBack != null)
            {
                callBack(null);
            }
        }
        // Disposed on every path, success or failure, once the request has completed.
        www.Dispose();
    }
}
