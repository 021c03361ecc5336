namespace GalneTor
{
    // What a MenuKit item does. Serialized (MenuItem.menuType): keep the order.
    public enum MenuType
    {
        MENU,
        HOME,
        MAP,
        CAMERA,
        SHOP,
        RATEUS,
        RESET,
        PRIVACY,
        FACEBOOK,
        MOREGAME
    }
}
