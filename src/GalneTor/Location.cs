namespace GalneTor
{
    // Screen anchor of LocationKit and MenuKit. Serialized: keep the order.
    public enum Location
    {
        CENTER,
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
        TOP_LEFT,
        TOP_RIGHT,
        BOTTOM_LEFT,
        BOTTOM_RIGHT
    }
}
