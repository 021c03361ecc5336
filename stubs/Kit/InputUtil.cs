// Stands in for the helper library's InputUtil: whether the pointer is over a UGUI element.
// Headless there is no UI raycast and no host sets one, so the pointer is never over UI.
public static class InputUtil
{
    public static bool CheckMouseOnUI() => false;
}
