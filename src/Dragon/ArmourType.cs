namespace Sellaren.Dragon
{
    /// <summary>
    /// Order of the armour loot items; the value indexes the armour stats.
    /// </summary>
    public enum ArmourType
    {
        ScholarTunic = 0,
        LeatherCuirass = 1,
        MetalCuirass = 2,
        PatchScaleCuirass = 3,
        None = 4
    }
}
