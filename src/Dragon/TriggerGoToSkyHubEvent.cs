using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Event for "Going to the sky hub" (ORO transition)
	/// </summary>
	public class TriggerGoToSkyHubEvent : TriggerEvent
	{
		[SerializeField]
		bool m_isFirstTimeTakeOff;

		public override void Trigger(Collider collider, GameObject sender)
		{
			//Disable player input on human first; game screen prompt done via currentplayer change.
			//Dragon should not trigger this - there is an assert in input manager.
			DragonGlobalAccessor.DragonInputManager.DisableInput();

			DragonGlobalAccessor.DragonGame.StartCoroutine(DragonGlobalAccessor.DragonGame.GotToSkyHubWithTransition(m_isFirstTimeTakeOff));
		}
	}
}
