namespace Sellaren.Dragon
{
    /// <summary>
    /// The three weapons come first, in the order of the weapon loot items, since the value
    /// indexes the weapon tables.
    /// </summary>
    public enum PlayerWeaponType
    {
        Axe = 0,
        Hammer = 1,
        Sword = 2,
        NoWeapon = 3
    }
}
