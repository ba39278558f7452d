/*
 * When triggered, deactivates this handler's own GameObject, whatever the collider or sender.
 */
using UnityEngine;

namespace Sellaren
{
	public class DisableObjectEvent : TriggerEvent
	{
		public override void Trigger( Collider collider, GameObject sender )
		{
			gameObject.SetActive( false );
		}
	}
}
