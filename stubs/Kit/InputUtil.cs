// Stands in for the helper library's InputUtil: whether the pointer is over a UGUI element.
// Headless there is no UI raycast, so the host says it with the pointer (Input.SetMouse); by default it is not.
public static class InputUtil
{
    public static bool CheckMouseOnUI() => UnityEngine.Input.s_overUI;
}
