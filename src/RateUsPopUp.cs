/*
 * Rate-us popup that skins its images from the inherited loadedSprite lookup, records the rating
 * and opens the SDK rating flow, and resets the level-complete count when closed.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class RateUsPopUp : BasePopUp
{
    public Image bg;
    public Image btnRateus;

    public Image btnNotNow;
    public Image btnClose;

    protected override void OnStart() {
        base.OnStart();
        bg.sprite = loadedSprite["comm/rate/RateBg.png"];
        btnRateus.sprite = loadedSprite["comm/rate/BtnRate.png"];
        btnNotNow.sprite = loadedSprite["comm/rate/BtnNotNow.png"];
        btnClose.sprite = loadedSprite["comm/rate/BtnClose.png"];
    }

	public void OnClickRateUs()
    {
        // Clicks are ignored once the component is disabled.
        if (enabled)
        {
            UnlockManager.instance.SaveRateused();
            PluginManager.Instance.internalSDk.rateUs();
        }
    }
    
    public override void Close()
    {
        base.Close();
        UnlockManager.instance.ResetLvCompleteCount();
    }
}
