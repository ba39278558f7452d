namespace Sellaren.Dragon
{
    /// <summary>
    /// Growth stages of the dragon. Baby, BroadWing and TitanWing index the per-stage stats.
    /// </summary>
    public enum DragonStage
    {
        Egg = -1,
        Baby = 0,
        BroadWing = 1,
        TitanWing = 2,

        DragonWhelp = Baby
    }
}
