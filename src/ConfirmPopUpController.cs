/*
 * Shows a yes/no confirmation popup. CreateAlert instantiates the prefab under the object tagged
 * Canvas, Awake hides the mask and container, and Show animates them in. A click stores the answer
 * in m_result and calls Close, which locks input, animates out, then hands m_result to every
 * registered callback and destroys the popup. The static instance tracks the latest awakened popup
 * and is cleared on destroy.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using GalneTor;

public class ConfirmPopUpController : MonoBehaviour
{
    public static ConfirmPopUpController instance;

    public Image mask;
    public RectTransform container;
    public Text txtInfo;

    [SerializeField]
    private Transform content;
    public event Action<bool> OnCallBack;

    private bool m_result;

    private void Awake()
    {
        instance = this;
        var color = mask.color;
        color.a = 0;
        mask.color = color;

        container.localScale = Vector3.zero;
    }

    public void SetContent(Transform child)
    {
        child.SetParent(this.content);
        child.localPosition = Vector3.zero;
        child.localScale = Vector3.one;
    }

    /// <summary>
    /// Adds an Image to content if it has none, then loads the sprite asynchronously. SetNativeSize
    /// runs only when a sprite arrives, but callBack runs either way.
    /// </summary>
    public void SetContent(string url, Action callBack)
    {
        Image img = content.gameObject.GetComponent<Image>();
        if (null == img)
            img = content.gameObject.AddComponent<Image>();
        img.raycastTarget = false;
        StartCoroutine(GalneTor.AssetKit.LoadSpriteAsync(url, sprite =>
        {
            if (sprite)
            {
                img.sprite = sprite;
                img.SetNativeSize();
            }
            if (callBack != null) callBack();
        }));
    }

    public void Show(string info, Action<bool> callBack)
    {
        if (!string.IsNullOrEmpty(info))
            txtInfo.text = info;
        Messenger.DispatchEvent("event_popup");
        container.localScale = Vector3.zero;
        // Handlers accumulate: calling Show twice registers both, and each receives the result.
        OnCallBack += callBack;

        mask.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open", 1.0f, 0.5f);
        container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutQuart).SetDelay(0.5f);
    }

    public void OnClickYES()
    {
        if (this.enabled)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            m_result = true;
            Close();
        }
    }

    public void OnClickNO()
    {
        if (this.enabled)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            m_result = false;
            Close();
        }
    }

    private void Close()
    {
        // Disabling the component makes OnClickYES and OnClickNO ignore further clicks while the
        // close animation runs.
        this.enabled = false;
        var buts = GetComponentsInChildren<Button>();
        foreach (var it in buts)
            it.enabled = false;

        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close", 1.0f, 0.5f);
        container.DOScale(Vector3.zero, 0.7f).SetEase(Ease.InQuart).SetDelay(0.5f);
        // The fade starts at 1 s and lasts 0.3 s, so the callback fires at 1.3 s. By then the 0.7
        // s scale-out, which began at 0.5 s, has ended at 1.2 s.
        mask.DOFade(0, 0.3f).SetDelay(1f).OnComplete(() =>
        {
            if (OnCallBack != null)
                OnCallBack(m_result);
            OnCallBack = null;
            Destroy(gameObject);
        });
    }

    public static ConfirmPopUpController CreateAlert()
    {
        RectTransform prefab = Resources.Load<RectTransform>("ConfirmPopUp");
        if (prefab)
        {
            RectTransform alert = GameObject.Instantiate(prefab);
            var Canvas = GameObject.FindGameObjectWithTag("Canvas");
            alert.SetParent(Canvas.transform);
            alert.localScale = Vector3.one;
            alert.localPosition = Vector3.zero;
            return alert.GetComponent<ConfirmPopUpController>();
        }
        return null;
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
