using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// An event that others can wait on: it reports through OnEventCompleted when its work is
	/// done. The plain event has no work and completes at once.
	/// </summary>
	public class YieldableEvent : TriggerEvent
	{
		public delegate void OnEventCompletedHandler(YieldableEvent instance);

		public event OnEventCompletedHandler OnEventCompleted;

		public override void Trigger(Collider collider, GameObject sender)
		{
			Complete(this);
		}

		protected void Complete(YieldableEvent instance)
		{
			if (OnEventCompleted != null)
			{
				OnEventCompleted(instance);
			}
		}
	}
}
