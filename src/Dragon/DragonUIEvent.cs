namespace Sellaren.Dragon
{
	/// <summary>
	/// The dragon game's UI events and the input actions its UI holds on.
	/// </summary>
	public static class DragonUIEvent
	{
		/// <summary>
		/// Shop purchases are confirmed by holding the confirm action.
		/// </summary>
		public const int ShopBuyButtonHeld = RewiredConsts.Action.Confirm;

		public class ShowPopupDialogEvent : UIEventBase
		{
			public PopUpDialogData dialogData;

			public ShowPopupDialogEvent(PopUpDialogData dialogData) : base(UIEventType.ShowPopupDialog)
			{
				this.dialogData = dialogData;
			}
		}
	}
}
