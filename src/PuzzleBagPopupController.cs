/// <summary>
/// A popup whose OnFinish, ignored while enabled is false, tells MakeupManager's view that the tool
/// bag is finished and then closes.
/// </summary>
public class PuzzleBagPopupController : BasePopUp
{
    /// <summary>
    /// 小游戏完成（预制体按钮调用）
    /// </summary>
    public void OnFinish()
    {
        if (!enabled) return;
        MakeupManager.Instance.viewController.OnFinishToolBag();
        Close();
    }
}
