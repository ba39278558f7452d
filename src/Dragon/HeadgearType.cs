namespace Sellaren.Dragon
{
    /// <summary>
    /// Order of the headgear loot items; the value indexes the headgear stats.
    /// </summary>
    public enum HeadgearType
    {
        ScholarHood = 0,
        VikingHelmet = 1,
        WingedHelmet = 2,
        PatchGreatHelm = 3,
        None = 4
    }
}
