namespace Sellaren.Dragon
{
    /// <summary>
    /// Order of the shield loot items; the value indexes the shield prefabs.
    /// </summary>
    public enum ShieldType
    {
        WoodenBuckler = 0,
        IronParma = 1,
        KiteScale = 2,
        NoShield = 3
    }
}
