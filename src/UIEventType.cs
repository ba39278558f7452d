/*
 * The kinds that each UI event carries as eventType, for handlers to switch on.
 */
namespace Sellaren
{
	public enum UIEventType
	{
		SetInputBarVisibility,
		NotifyCurrentInputActions,
		ShowPopupDialog
	}
}
