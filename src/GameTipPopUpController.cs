/*
 * Shows a one-button tip popup. CreateAlert instantiates the prefab under the object tagged
 * Canvas, Awake hides the mask and container, and Show sets the text and animates them in.
 * OnClickClose calls Close once, which animates out. When the 0.3 s scale-out completes, it
 * invokes the registered callbacks and destroys the popup.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameTipPopUpController : MonoBehaviour
{
    public static GameTipPopUpController instance;

    public Image mask;
    public RectTransform container;
    public Text word;

    public event Action OnCallBack;

    private void Awake()
    {
        instance = this;
        var color = mask.color;
        color.a = 0;
        mask.color = color;

        container.localScale = Vector3.zero;
    }

    public void Show(string tip, Action callBack)
    {
        Messenger.DispatchEvent("event_popup");
        word.text = tip;
        mask.DOFade(0.5f, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");
        container.DOScale(Vector3.one, 0.3f).SetDelay(0.2f).SetEase(Ease.OutBack);
        // Handlers are added rather than replaced, so each Show call adds one more callback to the
        // close notification.
        OnCallBack += callBack;
    }

    public void OnClickClose()
    {
        if (this.enabled)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            Close();
        }
    }

    private void Close()
    {
        // Disabling the component makes OnClickClose ignore repeat clicks, while the child buttons
        // themselves stay enabled.
        this.enabled = false;
        mask.DOFade(0, 0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close");
        container.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            if (OnCallBack != null)
                OnCallBack();
            Destroy(gameObject);
        });
    }

    public static GameTipPopUpController CreateAlert()
    {
        RectTransform prefab = Resources.Load<RectTransform>("GameTipAlertPop");
        if (prefab)
        {
            RectTransform alert = GameObject.Instantiate(prefab);
            var Canvas = GameObject.FindGameObjectWithTag("Canvas");
            alert.SetParent(Canvas.transform);
            alert.localScale = Vector3.one;
            alert.localPosition = Vector3.zero;
            return alert.GetComponent<GameTipPopUpController>();
        }
        return null;
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
