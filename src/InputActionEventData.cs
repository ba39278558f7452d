/*
 * Carries an input action id through Unity's event system; Execute has the handler-and-event shape
 * of ExecuteEvents.EventFunction and hands the payload to the handler's OnInputAction.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Sellaren
{
	public class InputActionEventData : BaseEventData
	{
		public int actionId;

		public InputActionEventData(EventSystem eventSystem, int actionId) : base(eventSystem)
		{
			this.actionId = actionId;
		}

		public static void Execute(IInputActionHandler handler, BaseEventData eventData)
		{
			// Event data of any other type reaches the handler as null.
			handler.OnInputAction(eventData as InputActionEventData);
		}
	}
}
