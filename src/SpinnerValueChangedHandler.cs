/*
 * Declares a callback that receives an int index when a spinner's value changes.
 */
namespace Sellaren
{
	public delegate void SpinnerValueChangedHandler(int index);
}
