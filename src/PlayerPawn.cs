namespace Sellaren
{
    /// <summary>
    /// The pawn the player controls; the game spawns it at a player spawner and the AI spawners
    /// measure against it.
    /// </summary>
    public class PlayerPawn : Pawn
    {
    }
}
