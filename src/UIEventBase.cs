namespace Sellaren
{
	/// <summary>
	/// A message sent through the UI event bus; handlers switch on eventType.
	/// </summary>
	public abstract class UIEventBase
	{
		public readonly UIEventType eventType;

		protected UIEventBase(UIEventType eventType)
		{
			this.eventType = eventType;
		}
	}
}
