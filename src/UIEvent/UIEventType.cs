namespace Sellaren.UIEvent
{
	public enum UIEventType
	{
		SetInputBarVisibility,
		NotifyCurrentInputActions,
		ShowPopupDialog
	}
}
