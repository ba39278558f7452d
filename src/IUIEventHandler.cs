/*
 * Declares one method that receives a UI event object.
 */
namespace Sellaren
{
	public interface IUIEventHandler
	{
		void HandleEvent(UIEventBase uiEvent);
	}
}
