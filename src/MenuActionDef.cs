using System;

namespace Sellaren
{
	/// <summary>
	/// Designer-set description of one input action of a menu or menu option.
	/// </summary>
	[Serializable]
	public class MenuActionDef
	{
		public string inputActionTagName;
		public InputActionTagIndex inputActionTagIndex;
		public MenuActionType menuAction;
		public bool showOnInputBar = true;
		public bool active = true;
	}
}
