namespace Sellaren.Dragon
{
    /// <summary>
    /// Ordered from calm to fighting, so states can be compared (the higher state wins). Peace,
    /// NotInCombat and Exploration are names of the neutral state.
    /// </summary>
    public enum CombatState
    {
        Neutral = 0,
        EnemyInSights = 1,
        WeakenedCombat = 2,
        InCombat = 3,

        NotInCombat = Neutral,
        Peace = Neutral,
        Exploration = Neutral
    }
}
