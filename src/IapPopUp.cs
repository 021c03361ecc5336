using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class IapPopUp : BasePopUp
{
    public static IapPopUp Instance;
    public enum IapShopType
    {
        All,
        Full_Level,
        Full_Decora,
    }

    public IapShopType shopType;
   
    public Button btnFullVersion;
    public Button btnAllLevel;
    public Button btnAllContent;
    public Button btnNoAds;
    public Button btnRestore;
    public Button btnVideo;

    public Image miniMainShop;
    public Image miniLevel;
    public Image miniDecoa;
    public Image miniPartTitle;

    public RectTransform rtFullVersion;
    string m_Alert = "The rewarding ads is not avaliable,please check your network settings & try again later.";

    private string m_videoId;
    private Action callBack;
    private float m_Vol = 1f;

    private void Awake()
    {
        Instance = this;

        onCloseEvent.AddListener(() =>
        {
            GalneTor.MenuKit.OnShopCloseHandler();
        });
    }

    protected override void OnStart()
    {
        base.OnStart();

        AddIapListener();
        m_Vol = AudioManager.Instance.volume;

        if (rtFullVersion)
        {
            var rtTrans = rtFullVersion;
            float _scale = rtTrans.localScale.x;
            Vector3 _Vscale = new Vector3(_scale, _scale, rtTrans.localScale.z);
            rtTrans.DOScale(_Vscale, 0.5f).OnComplete(() =>
            {
                rtTrans.DOScale(_Vscale * 1.1f, 1f).SetLoops(-1, LoopType.Yoyo);
            });
        }

        if (shopType == IapShopType.Full_Decora)
            miniLevel.gameObject.SetActive(false);
        else if (shopType == IapShopType.Full_Level)
            miniDecoa.gameObject.SetActive(false);

        InitBtns();
    }

    void InitBtns()
    {
        bool haveFullVersion = UnlockManager.instance.GetUnlockFullVersion();
        if (haveFullVersion)
        {
            btnFullVersion.enabled = false;
            btnFullVersion.GetComponent<Image>().color = Color.gray;
            btnFullVersion.transform.DOKill(false);
        }

        if (shopType == IapShopType.All)
        {
            if (haveFullVersion || UnlockManager.instance.GetUnlockAllLevel())
            {
                btnAllLevel.enabled = false;
                btnAllLevel.GetComponent<Image>().color = Color.gray;
            }
            if (haveFullVersion || UnlockManager.instance.GetUnlockAllContent())
            {
                btnAllContent.enabled = false;
                btnAllContent.GetComponent<Image>().color = Color.gray;
            }
            if (haveFullVersion || PluginManager.Instance.IsAdRemovedByIAP)
            {
                btnNoAds.enabled = false;
                btnNoAds.GetComponent<Image>().color = Color.gray;
            }
        }
        else if (shopType == IapShopType.Full_Decora)
        {
            btnAllLevel.gameObject.SetActive(false);
        }
        else if (shopType == IapShopType.Full_Level)
        {
            btnAllContent.gameObject.SetActive(false);
        }
    }

    public void OnClickGetFullVersion()
    {
        if (this.enabled)
        {
#if UNITY_EDITOR
            UnlockedFullVersion();
#else
            if (UnlockManager.instance.GetUnlockFullVersion())
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            else if (PluginManager.netAvailable)
                PluginManager.Instance.iapPlugin.PurchaseById(UnlockManager.full_version, SkuType.NonConsumable);
            else
                PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
#endif
        }
    }

    public void OnClickGetAllContent()
    {
        if (this.enabled)
        {
#if UNITY_EDITOR
            UnlockAllContent();
#else
            if (UnlockManager.instance.GetUnlockFullVersion())
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            else if (UnlockManager.instance.GetUnlockAllContent())
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
            else if (PluginManager.netAvailable)
                PluginManager.Instance.iapPlugin.PurchaseById(UnlockManager.all_content, SkuType.NonConsumable);
            else
                PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
#endif
        }
    }

    public void OnClickGetAllLevel()
    {
        if (this.enabled)
        {
#if UNITY_EDITOR
            UnlockAllLevel();
#else
            if (UnlockManager.instance.GetUnlockFullVersion())
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            else if (UnlockManager.instance.GetUnlockAllLevel())
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
            else if (PluginManager.netAvailable)
                PluginManager.Instance.iapPlugin.PurchaseById(UnlockManager.all_level, SkuType.NonConsumable);
            else
                PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
#endif
        }
    }

    public void OnClickGetNoAds()
    {
        if (this.enabled)
        {
#if UNITY_EDITOR
            UnlockNoAds();
#else
            if (UnlockManager.instance.GetUnlockFullVersion())
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            else if (PluginManager.Instance.IsAdRemovedByIAP)
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
            else if (PluginManager.netAvailable)
                PluginManager.Instance.iapPlugin.PurchaseById(UnlockManager.no_ads, SkuType.NonConsumable);
            else
                PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
#endif
        }
    }

    public void OnClickRestore()
    {
        if (this.enabled)
        {
            if (UnlockManager.instance.GetUnlockFullVersion())
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            else if (PluginManager.netAvailable)
                PluginManager.Instance.iapPlugin.RestoreAllPurchases();
            else
                PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
        }
    }

    public void SetVideoUnlockCallback(string id, Action callBack)
    {
        this.callBack = callBack;
        m_videoId = id;
    }

    public void OnClickVideo()
    {
        if (this.enabled && !string.IsNullOrEmpty(m_videoId))
        {
#if UNITY_EDITOR
            OnUnlocked();
#else
            if (GalneTor.GameKit.DEBUG.NOT_REAL_VIDEO)
            {
                OnUnlocked();
                return;
            }
            if (PluginManager.netAvailable)
            {
                if (PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady())
                {
                    m_Vol = AudioManager.Instance.volume;
                    AudioManager.Instance.volume = 0;
                    PluginManager.Instance.OnAdsRewardHandler += OnAdsRewardHandler;
                    PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemovedHandler;
                }
            }
            else
                PluginManager.Instance.internalSDk.popAlertDialog(m_Alert);
#endif
        }
    }

    private void OnAdsRewardHandler(string itemName, int amount, bool isSkipped)
    {
        RemoveAllVideoListeners();
        OnUnlocked();
        AudioManager.Instance.volume = m_Vol;
    }

    private void OnAdsRemovedHandler(AdType adType)
    {
        if (adType == AdType.Video)
        {
            RemoveAllVideoListeners();
            AudioManager.Instance.volume = m_Vol;
        }
    }

    private void RemoveAllVideoListeners()
    {
        PluginManager.Instance.OnAdsRewardHandler -= OnAdsRewardHandler;
        PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemovedHandler;
    }

    private void OnUnlocked()
    {
        AudioManager.Instance.volume = m_Vol;
        onCloseEvent.AddListener(() =>
        {
            Destroy(gameObject);
            if (callBack != null)
                callBack();
            callBack = null;
        });
        Close();
    }

    public void OnClickStore()
    {
        if (this.enabled)
        {
            AudioManager.Instance.volume = m_Vol;
            onCloseEvent.AddListener(() =>
            {
                Destroy(gameObject);
                IapPopUp.Show<IapPopUp>("IapPopUp", null);
            });
            Close();
        }
    }

    #region  ================  IAP Listener  ================
    private void AddIapListener()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
        PluginManager.Instance.OnPurchaseFailedEvent += OnPurchaseFailed;
        PluginManager.Instance.OnRestoreFailedEvent += OnRestoreFailed;
        PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
        PluginManager.Instance.OnPurchaseCancelledEvent += OnPurchaseCancelled;

        PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;
        PluginManager.Instance.OnProductsNotReadyEvent += OnProductsNotReady;
    }

    private void RemoveIapListener()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
        PluginManager.Instance.OnPurchaseFailedEvent -= OnPurchaseFailed;
        PluginManager.Instance.OnRestoreFailedEvent -= OnRestoreFailed;
        PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
        PluginManager.Instance.OnPurchaseCancelledEvent -= OnPurchaseCancelled;

        PluginManager.Instance.OnStartIapEvent -= OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent -= OnProductRequestEnd;
        PluginManager.Instance.OnProductsNotReadyEvent -= OnProductsNotReady;
    }

    private void OnPurchaseSuccess(string iapId)
    {
        if (iapId.Equals(UnlockManager.full_version))
            UnlockedFullVersion();
        else if (iapId.Equals(UnlockManager.all_content))
            UnlockAllContent();
        else if (iapId.Equals(UnlockManager.all_level))
            UnlockAllLevel();
        else if (iapId.Equals(UnlockManager.no_ads))
            UnlockNoAds();
    }

    private void OnPurchaseFailed(string iapId)
    { }

    private void OnPurchaseCancelled(string iapId)
    { }

    private void OnRestoreFailed(string iapId)
    { }

    private void OnRestoreQuerySuccess(string[] iapIds)
    {
        if (iapIds != null && iapIds.Length > 0)
        {
            for (int i = 0; i < iapIds.Length; i++)
            {
                var iapId = iapIds[i];
                if (iapId.Equals(UnlockManager.full_version))
                {
                    UnlockedFullVersion();
                    break;
                }
                else if (iapId.Equals(UnlockManager.all_content))
                    UnlockAllContent();
                else if (iapId.Equals(UnlockManager.all_level))
                    UnlockAllLevel();
                else if (iapId.Equals(UnlockManager.no_ads))
                    UnlockNoAds();
            }
        }
    }

    private void OnProductRequestBegin()
    {
        BlockLayer.Show("BlockLayer");
    }

    private void OnProductRequestEnd()
    {
        BlockLayer.Remove(0.5f);
    }

    private void OnProductsNotReady()
    {
    }
    #endregion

    #region  ================  Unlocked Dores  ================
    private void UnlockedFullVersion()
    {
        if (!UnlockManager.instance.GetUnlockFullVersion())
        {
            UnlockManager.instance.SaveUnlockFullVersion();
            PluginManager.Instance.IsAdRemovedByIAP = true;

            Messenger.DispatchEvent("event_unlock_content");
            Messenger.DispatchEvent("event_unlock_level");
        }

        InitBtns();
        if (shopType != IapShopType.All)
            Close();
    }

    private void UnlockAllContent()
    {
        if (!UnlockManager.instance.GetUnlockAllContent())
        {
            UnlockManager.instance.SaveUnlockAllContent();

            Messenger.DispatchEvent("event_unlock_content");
        }

        InitBtns();
        if (shopType != IapShopType.All)
            Close();
    }

    private void UnlockAllLevel()
    {
        if (!UnlockManager.instance.GetUnlockAllLevel())
        {
            UnlockManager.instance.SaveUnlockAllLevel();
            Messenger.DispatchEvent("event_unlock_level");
        }

        InitBtns();
        if (shopType != IapShopType.All)
            Close();
    }

    private void UnlockNoAds()
    {
        PluginManager.Instance.IsAdRemovedByIAP = true;
        InitBtns();
    }
    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();
        RemoveIapListener();
        RemoveAllVideoListeners();
    }
}
