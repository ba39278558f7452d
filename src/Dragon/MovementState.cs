namespace Sellaren.Dragon
{
    /// <summary>
    /// Movement mode of a character; the movement code picks speeds and turning from it.
    /// </summary>
    public enum MovementState
    {
        Idle,
        Run,
        Sprint,
        Strafe,
        Dodge,
        Rush,
        PlayerAttack,
        AnimationControlled
    }
}
