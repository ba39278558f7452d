/*
 * Declares a delegate type that takes one bool flag and returns nothing.
 */
namespace Sellaren
{
	public delegate void GamePauseHandler(bool changingPauseMenu);
}
