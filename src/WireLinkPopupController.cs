/// <summary>
/// Unless disabled, OnFinish passes scaleCenter to the view controller's matching finish handler,
/// then closes this popup.
/// </summary>
public class WireLinkPopupController : BasePopUp
{
    /// <summary>
    /// 小游戏完成（预制体按钮调用）
    /// </summary>
    public void OnFinish()
    {
        if (!enabled) return;
        BusyDayManager.Instance.viewController.OnFinishWireLink(scaleCenter);
        Close();
    }
}
