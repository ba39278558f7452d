using System.Collections.Generic;
using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// An event that runs for a while once triggered and fires each timed handler when its time
	/// is reached, then its plain handlers when the run ends.
	/// </summary>
	public class TimedEvent : EventTriggerBase
	{
		[System.Serializable]
		public class TimedTrigger
		{
			public float time;
			public TriggerEvent handler;
		}

		public List<TimedTrigger> timedHandlers = new List<TimedTrigger>();

		protected bool m_running;

		/// <summary>
		/// Run time reached on the previous update; handlers whose time lies after it and up to
		/// the current time fire. -1 makes handlers at time 0 fire on the next update.
		/// </summary>
		protected float m_previousDeltaTime = -1.0f;

		private bool m_timing;
		private float m_runTime;
		private Collider m_collider;

		public virtual string GetNodeID()
		{
			return "timedEventNode";
		}

		public override void Trigger(Collider collider, GameObject sender)
		{
			if (CanTrigger(collider))
			{
				m_collider = collider;
				m_runTime = 0.0f;
				m_previousDeltaTime = -1.0f;
				m_running = true;
				m_timing = true;
			}
		}

		public new virtual void Update()
		{
			base.Update();

			if (!m_timing)
			{
				return;
			}

			m_runTime += Time.deltaTime;
			UpdateHandlers(m_runTime);

			if (m_runTime >= GetDuration())
			{
				m_timing = false;
				m_running = false;
				CallTriggers(m_handlersCallDelay, handlers, m_collider);
			}
		}

		protected void UpdateHandlers(float time)
		{
			for (int i = 0; i < timedHandlers.Count; i++)
			{
				TimedTrigger timed = timedHandlers[i];
				if (timed != null && timed.handler != null && timed.time > m_previousDeltaTime && timed.time <= time)
				{
					timed.handler.Trigger(m_collider, gameObject);
				}
			}

			m_previousDeltaTime = time;
		}

		private float GetDuration()
		{
			float duration = 0.0f;
			for (int i = 0; i < timedHandlers.Count; i++)
			{
				if (timedHandlers[i] != null && timedHandlers[i].time > duration)
				{
					duration = timedHandlers[i].time;
				}
			}
			return duration;
		}
	}
}
