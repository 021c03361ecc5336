/*
 * Groups the resource paths of common interface sound effects as static string fields of the
 * nested COMMON struct, read as GameSound.COMMON.NAME without an instance. The fields are static
 * but not readonly, so any code can reassign a path at runtime. Some names share one path: the
 * tool bar and side bar icon sounds both use the select sound, and showing either bar uses the
 * same toolbar open sound, so changing one asset changes both.
 */
using UnityEngine;

namespace GalneTor
{
    public class GameSound
    {
        // 通用音效
        public struct COMMON
        {
            // 按钮点击
            public static string BUTTON                 = "menu/button";
            //打开菜单
            public static string MENUOPEN               = "menu/2_menu_toggle_click";
            // 悬挂道具--荡
            public static string SWING                  = "UI/RopeSwing";
            //工具栏icon
            public static string BENCHICON              = "UI/select";
            //侧边栏icon
            public static string SIDEBARICON              = "UI/select";
            //显示侧边栏
            public static string SIDEBARIN              = "UI/toolbar_open";
            //显示工具栏
            public static string BENCHIN                = "UI/toolbar_open";
            //展示拍摄
            public static string CAMERA                 = "menu/8_camera";
            //关闭
            public static string CLOSE                  = "menu/9_close";
            //选择道具
            public static string TOOL                   = "UI/tool";
            //道具out(侧边栏没有选中道具)
            public static string TOOLIN                 = "UI/tool_in";
            //道具back(侧边栏已经有选中道具)
            public static string TOOLBACK               = "UI/tool_back";
            //弹窗出现
            public static string POPUPOPEN              = "UI/pop_up_open";
            //弹窗关闭
            public static string POPUPCLOSE             = "UI/pop_up_close";
            //跳过动画
            public static string SKIP                   = "UI/skip";
            //拍照成就弹出
            public static string UNLOCK                 = "UI/unlock";
        }
    }
}
