using System;
using System.Collections.Generic;

namespace Sellaren
{
	/// <summary>
	/// One entry of a menu's option list: the text shown and the actions the option runs.
	/// </summary>
	[Serializable]
	public class MenuOptionDef
	{
		public string textId;
		public List<MenuActionDef> actions = new List<MenuActionDef>();
	}
}
