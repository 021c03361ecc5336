// Stands in for the helper library's InputUtil: whether the pointer is over a UGUI element.
// Headless there is no UI raycast, so the host says so: it sets InputUtil.pointerOverUI (false by default and after Host.Reset).
using UnityEngine;

public static class InputUtil
{
    /// <summary>Host side: true while the pointer is over a UGUI element.</summary>
    public static bool pointerOverUI;

    static InputUtil() { Host.OnReset += () => pointerOverUI = false; }

    public static bool CheckMouseOnUI() => pointerOverUI;
}
