namespace Sellaren.Dragon
{
    /// <summary>
    /// Combat states that matter to the dragon's airstrikes, as CombatState values.
    /// </summary>
    public static class DragonCombatState
    {
        public const CombatState WeakenedCombat = CombatState.WeakenedCombat;
    }
}
