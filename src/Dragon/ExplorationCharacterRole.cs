namespace Sellaren.Dragon
{
    /// <summary>
    /// Role of an exploration character: the one the player controls leads, the other follows.
    /// </summary>
    public enum ExplorationCharacterRole
    {
        Leader,
        Follower
    }
}
