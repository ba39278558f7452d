/*
 * Signature for handlers that take a Pawn and return nothing.
 */
namespace Sellaren
{
	public delegate void DeSpawnHandler(Pawn pawn);
}
