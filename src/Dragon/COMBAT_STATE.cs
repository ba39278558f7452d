namespace Sellaren.Dragon
{
    /// <summary>
    /// Old constant names of the combat states, kept as CombatState values.
    /// </summary>
    public static class COMBAT_STATE
    {
        public const CombatState NOT_IN_COMBAT = CombatState.NotInCombat;
    }
}
