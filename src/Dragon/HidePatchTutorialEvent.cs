using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Event that tells the dragon game to hide the patch target indicator
	/// </summary>
	public class HidePatchTutorialEvent : TriggerEvent
	{
		public override void Trigger(Collider collider, GameObject sender)
		{
			// Only hides the indicator; any dialog state entered when showing is left unchanged.
			DragonGlobalAccessor.DragonGame.HidePatch();
		}
	}
}
