/*
 * Layer widget whose enter and exit hooks are both empty, adding no behaviour.
 */
using GalneTor;

/// <summary>
/// 主界面上功能菜单的切换控制
/// </summary>
public class ZeroUIController : BaseLayerWidget
{
    #region INITIALIZATION 初始化相关

    public override void OnEnter() {

    }
    #endregion

    public override void OnExit()
    {
    }
}
