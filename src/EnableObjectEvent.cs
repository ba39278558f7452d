using System;
using UnityEngine;

namespace Sellaren
{
	[Obsolete("Use ActivateEventHandler instead.")]
	/// <summary>
	/// Enable an object in the level.
	/// </summary>
	public class EnableObjectEvent : TriggerEvent
	{
		/// <summary>
		/// Activates its own GameObject, so it can only work when called from another object while
		/// this one is inactive.
		/// </summary>
		public override void Trigger( Collider collider, GameObject sender )
		{
			gameObject.SetActive( true );
		}
	}
}
