/*
 * A tool-bar icon that may be locked. On Start, an icon whose lockType is not None and that
 * UnlockManager does not report as unlocked gets a lock image. A click on a locked icon opens
 * MiniIapPopup for iapShopType, with OnUnlock as its video-unlock callback; a click on an unlocked
 * icon raises onClickEvent. Unlock removes the image and saves the unlock only when asked to.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 道具栏图标，可加锁（看视频解锁）
/// </summary>
public class ToolIconButton : MonoBehaviour, IPointerClickHandler
{
    public enum LockType{None,Video}

    //IAP购买界面表示商品名称
    public IapPopUp.IapShopType iapShopType = IapPopUp.IapShopType.Full_Decora;
    public LockType lockType = LockType.None;
    public Sprite adUnlockSprite;

    //图标编号
    public string id = "";

    public UnityEvent onClickEvent = new UnityEvent();

    Image m_lockImg;

    void Start()
    {
        //加载解锁信息
        if (lockType != LockType.None && !UnlockManager.instance.GetSideIconUnlockStatus(this))
        {
            m_lockImg = new GameObject("lockImg").AddComponent<Image>();
            m_lockImg.raycastTarget = false;
            m_lockImg.sprite = adUnlockSprite;
            m_lockImg.rectTransform.SetParent(transform, false);
            m_lockImg.SetNativeSize();
        }
    }

    public void Unlock(bool save)
    {
        if (save)
        {
            UnlockManager.instance.SaveSideIconUnlock(this);
        }
        if (m_lockImg)
        {
            Destroy(m_lockImg.gameObject);
            m_lockImg = null;
        }
    }

    void OnUnlock()
    {
        Unlock(true);
        AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The lock image is the locked state: while it exists, a click opens the popup and
        // onClickEvent is not raised.
        if (m_lockImg)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            IapPopUp iapPop = BasePopUp.Show<IapPopUp>("MiniIapPopup");
            iapPop.shopType = iapShopType;
            iapPop.SetVideoUnlockCallback(id, OnUnlock);
            return;
        }
        onClickEvent.Invoke();
    }
}
