/*
 * A UI bus event of type NotifyCurrentInputActions. It keeps the caller's tag list by reference,
 * so later changes to that list show through.
 */
using System.Collections.Generic;

namespace Sellaren.UIEvent
{
	public class NotifyCurrentInputActionsEvent : UIEventBase
	{
		public List<InputActionTagIndex> buttonTags;

		public NotifyCurrentInputActionsEvent(List<InputActionTagIndex> buttonTags) : base(UIEventType.NotifyCurrentInputActions)
		{
			this.buttonTags = buttonTags;
		}
	}
}
