/*
 * Lists the top-level modes the game can be in, starting from None.
 */
namespace Sellaren.Dragon
{
	public enum GameState
	{
		None,
		Intro,
		Loading,
		Frontend,
		Exploration,
		ExplorationDungeon,
		Flying,
		Credits
	}
}
