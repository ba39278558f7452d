namespace Sellaren.Dragon
{
    /// <summary>
    /// A state behaviour that moves the body itself; the enemy body hands it its movement system.
    /// </summary>
    public interface UsesAIMovement
    {
        void SetAiMovement(AIMovement aiMovement);
    }
}
