// Stands in for the publisher SDK's enums: ad kinds (PluginManager's ad events) and product kinds (PurchaseById).
public enum AdType
{
    Popup,
    Video
}

public enum SkuType
{
    NonConsumable
}
