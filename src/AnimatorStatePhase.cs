namespace Sellaren
{
    /// <summary>
    /// When an animator state behaviour acts: as its state is entered or as it is exited.
    /// </summary>
    public enum AnimatorStatePhase
    {
        Enter,
        Exit
    }
}
