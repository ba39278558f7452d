/*
 * A UI bus event of type SetInputBarVisibility that carries one visible flag.
 */
namespace Sellaren.UIEvent
{
	public class InputBarVisibilityEvent : UIEventBase
	{
		public bool visible;

		public InputBarVisibilityEvent(bool visible) : base(UIEventType.SetInputBarVisibility)
		{
			this.visible = visible;
		}
	}
}
