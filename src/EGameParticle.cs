// The page particles GamePageManager.PlayParticle picks from (LEVELFINISH, QUANPING, QUANPINGSMALL, TOGETHER).
public enum EGameParticle
{
    /// <summary>
    /// Values run 0 to 3 in this order, so inserting a member shifts the later ones.
    /// </summary>
    LEVELFINISH,
    QUANPING,
    QUANPINGSMALL,
    TOGETHER
}
