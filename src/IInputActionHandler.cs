/*
 * An IEventSystemHandler, so ExecuteEvents can deliver input action data to it.
 */
using UnityEngine.EventSystems;

namespace Sellaren
{
	public interface IInputActionHandler : IEventSystemHandler
	{
		void OnInputAction(InputActionEventData inputEvent);
	}
}
