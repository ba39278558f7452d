namespace Sellaren.Dragon
{
    /// <summary>
    /// Kind of footstep an animation event asks for; the value indexes a character's footstep table.
    /// </summary>
    public enum FootstepEventType
    {
        Walk,
        Run,
        Land
    }
}
