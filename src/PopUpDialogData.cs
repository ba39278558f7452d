using System;

namespace Sellaren
{
	/// <summary>
	/// What a pop-up dialog shows and whom it tells the player's answer.
	/// </summary>
	[Serializable]
	public class PopUpDialogData
	{
		public string titleTextId;
		public string bodyTextId;
		public PopUpDialogType dialogType;

		[NonSerialized]
		public Action<PopUpDialogResult> resultHandler;

		public PopUpDialogData(string titleTextId, string bodyTextId, PopUpDialogType dialogType, Action<PopUpDialogResult> resultHandler = null)
		{
			this.titleTextId = titleTextId;
			this.bodyTextId = bodyTextId;
			this.dialogType = dialogType;
			this.resultHandler = resultHandler;
		}

		public void SendResult(PopUpDialogResult result)
		{
			if (resultHandler != null)
			{
				resultHandler(result);
			}
		}
	}
}
