namespace Sellaren.UIEvent
{
	public interface IUIEventHandler
	{
		void HandleEvent(UIEventBase uiEvent);
	}
}
