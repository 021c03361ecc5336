/// <summary>
/// A popup whose OnFinish, ignored while enabled is false, tells DinnerManager's view that the
/// phone game is finished and then closes.
/// </summary>
public class PhonePopupController : BasePopUp
{
    /// <summary>
    /// 小游戏完成（预制体按钮调用）
    /// </summary>
    public void OnFinish()
    {
        if (!enabled) return;
        DinnerManager.Instance.viewController.OnFinishPhonePopup();
        Close();
    }
}
