using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// Base of every event handler. Senders call Trigger with the collider that caused the event
	/// (if any) and the sending object.
	/// </summary>
	public class TriggerEvent : BaseObject
	{
		public virtual void Trigger(Collider collider, GameObject sender)
		{
		}

		/// <summary>
		/// Called by a sender that wants to be known to this handler, such as a logic gate
		/// counting its inputs. Plain handlers need no registration.
		/// </summary>
		public virtual void RegisterEventTrigger(GameObject eventTrigger)
		{
		}
	}
}
