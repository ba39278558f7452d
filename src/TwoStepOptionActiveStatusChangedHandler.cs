/*
 * Declares a callback that takes a two-step option's new bool status.
 */
namespace Sellaren
{
	public delegate void TwoStepOptionActiveStatusChangedHandler(bool newStatus);
}
