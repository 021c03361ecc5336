// Stands in for the publisher SDK's PluginManager: ads, in-app purchases, sharing, alerts, permissions.
// Offline rules: the store answers unpaid, no ad is ever ready, permission is refused, and every request is
// recorded in a public `calls` list. Only the Test* members below (no game code calls them) make a purchase,
// a restore or a reward succeed, make an ad ready or grant permission.
using System;
using System.Collections.Generic;
using UnityEngine;
using IapHelper;

public class PluginManager
{
    static PluginManager instance;

    static PluginManager()
    {
        Host.OnReset += () => instance = null;
    }

    public static PluginManager Instance
    {
        get
        {
            if (instance == null)
                instance = new PluginManager();
            return instance;
        }
    }

    public static bool netAvailable
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    const string AdRemovedKey = "PluginManager.IsAdRemovedByIAP";

    public bool IsAdRemovedByIAP
    {
        get { return PlayerPrefs.GetInt(AdRemovedKey, 0) == 1; }
        set { PlayerPrefs.SetInt(AdRemovedKey, value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public readonly InternalSdk internalSDk = new InternalSdk();
    public readonly IapPlugin iapPlugin;
    public readonly SharePlugin sharePlugin = new SharePlugin();
    public readonly MoreGame moreGame = new MoreGame();

    // QuitGame, ShowRewardAdOrShowCrossIfRewardNotReady and RequestPermission, in order.
    public readonly List<string> calls = new List<string>();

    public event Action<AdType> OnAdsShowHandler;
    public event Action<AdType> OnAdsRemoveHandler;
    public event Action<string, int, bool> OnAdsRewardHandler;

    public event Action<string> OnPurchaseSuccessEvent;
    public event Action<string> OnPurchaseFailedEvent;
    public event Action<string> OnPurchaseCancelledEvent;
    public event Action<string> OnRestoreFailedEvent;
    public event Action<string[]> OnRestoreQuerySuccessEvent;
    public event Action OnStartIapEvent;
    public event Action OnEndIapEvent;
    public event Action OnProductsNotReadyEvent;

    public event Action OnImageSaveFailed;
    public event Action OnImageSaveSuccessed;
    public event Action OnShareDidFailed;
    public event Action OnShareDidSuccessed;

    // Assigned by the caller before RequestPermission; receives the answer.
    public Action<bool> OnPermissionAction;

    bool adReady;
    bool videoShowing;
    bool permissionGranted;

    PluginManager()
    {
        iapPlugin = new IapPlugin(this);
    }

    public void QuitGame()
    {
        calls.Add("QuitGame()");
    }

    // True when a reward video starts showing: only after TestMakeAdReady, and once per ready ad.
    public bool ShowRewardAdOrShowCrossIfRewardNotReady()
    {
        calls.Add("ShowRewardAdOrShowCrossIfRewardNotReady()");
        if (!adReady)
            return false;
        adReady = false;
        videoShowing = true;
        if (OnAdsShowHandler != null)
            OnAdsShowHandler(AdType.Video);
        return true;
    }

    // Answers through OnPermissionAction: refused unless a test called TestGrantPermission.
    public void RequestPermission()
    {
        calls.Add("RequestPermission()");
        if (OnPermissionAction != null)
            OnPermissionAction(permissionGranted);
    }

    // The store's answer to a request: always unpaid.
    internal void AnswerPurchase(string id)
    {
        Answer(() => OnPurchaseFailedEvent?.Invoke(id));
    }

    // The store's answer to a restore: nothing was bought.
    internal void AnswerRestore()
    {
        Answer(() => OnRestoreQuerySuccessEvent?.Invoke(new string[0]));
    }

    // Every answer of the store comes between OnStartIapEvent and OnEndIapEvent.
    void Answer(Action answer)
    {
        if (OnStartIapEvent != null) OnStartIapEvent();
        answer();
        if (OnEndIapEvent != null) OnEndIapEvent();
    }

    #region test side: no game code calls these

    // The store reports that `id` was paid for.
    public void TestPurchaseSucceeds(string id)
    {
        Answer(() => OnPurchaseSuccessEvent?.Invoke(id));
    }

    // The store reports that these products were bought before.
    public void TestRestore(params string[] ids)
    {
        Answer(() => OnRestoreQuerySuccessEvent?.Invoke(ids));
    }

    // The next ShowRewardAdOrShowCrossIfRewardNotReady shows a reward video.
    public void TestMakeAdReady()
    {
        adReady = true;
    }

    // The showing reward video ends: rewarded (OnAdsRewardHandler), then closed (OnAdsRemoveHandler(Video)).
    public void TestRewardVideo()
    {
        if (!videoShowing)
            throw new InvalidOperationException("No reward video is showing: call TestMakeAdReady before the game asks for one.");
        videoShowing = false;
        if (OnAdsRewardHandler != null)
            OnAdsRewardHandler("reward", 1, false);
        if (OnAdsRemoveHandler != null)
            OnAdsRemoveHandler(AdType.Video);
    }

    // From now on RequestPermission answers true.
    public void TestGrantPermission()
    {
        permissionGranted = true;
    }

    // An interstitial opens (OnAdsShowHandler(Popup)); TestClosePopupAd closes it (OnAdsRemoveHandler(Popup)).
    public void TestShowPopupAd()
    {
        if (OnAdsShowHandler != null)
            OnAdsShowHandler(AdType.Popup);
    }

    public void TestClosePopupAd()
    {
        if (OnAdsRemoveHandler != null)
            OnAdsRemoveHandler(AdType.Popup);
    }

    #endregion
}
