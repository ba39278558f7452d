using System.Collections.Generic;
using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// An event that passes its trigger on to a list of handlers, optionally after a delay and a
	/// limited number of times.
	/// </summary>
	public class EventTriggerBase : TriggerEvent
	{
		public List<TriggerEvent> handlers = new List<TriggerEvent>();

		[SerializeField]
		protected float m_handlersCallDelay = 0.0f;

		[SerializeField]
		private bool m_ignorePause = false;

		/// <summary>
		/// Triggers left; a negative count never runs out.
		/// </summary>
		[SerializeField]
		private int m_triggerCount = -1;

		private int m_initialTriggerCount;

		/// <summary>
		/// The colliders whose triggers went through, oldest first.
		/// </summary>
		private List<Collider> m_triggerHistory = new List<Collider>();

		protected override void Awake()
		{
			base.Awake();
			m_initialTriggerCount = m_triggerCount;
		}

		public void SetTriggerCount(int count)
		{
			m_triggerCount = count;
		}

		/// <summary>
		/// Gives back the count set in the inspector.
		/// </summary>
		public void ResetTriggerCount()
		{
			m_triggerCount = m_initialTriggerCount;
		}

		public void ResetTriggerHistory()
		{
			m_triggerHistory.Clear();
		}

		/// <summary>
		/// True while the component is enabled and triggers are left; each successful check uses
		/// one trigger.
		/// </summary>
		protected bool CanTrigger(Collider collider)
		{
			if (!enabled || m_triggerCount == 0)
			{
				return false;
			}

			if (m_triggerCount > 0)
			{
				m_triggerCount--;
			}

			m_triggerHistory.Add(collider);
			return true;
		}

		protected void CallTriggers(float delay, List<TriggerEvent> eventHandlers, Collider collider)
		{
			if (eventHandlers == null || eventHandlers.Count == 0)
			{
				return;
			}

			Singleton<EventManager>.Instance.CallTriggers(delay, eventHandlers, collider, gameObject, m_ignorePause);
		}

		public override void Trigger(Collider collider, GameObject sender)
		{
			if (CanTrigger(collider))
			{
				CallTriggers(m_handlersCallDelay, handlers, collider);
			}
		}
	}
}
