/*
 * Holds a two-state switch, untriggered or triggered, that subclasses react to through virtual
 * hooks. SetState is the public entry and is refused while Locked. SetStateInternal does the
 * change, and only a real change fires the matching serialized timed-trigger list through the
 * EventManager singleton, followed by OnTriggered or OnUntriggered.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class BinaryGatedAction : BaseObject
	{
		public enum BinaryState
		{
			Untriggered,
			Triggered
		}

		[SerializeField]
		private BinaryState m_state;

		[SerializeField]
		private bool m_locked;

		[SerializeField]
		[HideInInspector]
		protected System.Collections.Generic.List<TimedEvent.TimedTrigger> m_onTriggeredEvents = new System.Collections.Generic.List<TimedEvent.TimedTrigger>();

		[SerializeField]
		[HideInInspector]
		protected System.Collections.Generic.List<TimedEvent.TimedTrigger> m_onUntriggeredEvents = new System.Collections.Generic.List<TimedEvent.TimedTrigger>();

		public BinaryState CurrentState
		{
			get
			{
				return m_state;
			}
		}

		public virtual bool Locked
		{
			get
			{
				return m_locked;
			}
			set
			{
				m_locked = value;
			}
		}

		/// <summary>
		/// Returns false when locked or when the state is unchanged, and true only when the state
		/// actually changed.
		/// </summary>
		public bool SetState(BinaryState state, bool dontFire = false)
		{
			if (!Locked)
			{
				return SetStateInternal(state, dontFire);
			}
			return false;
		}

		/// <summary>
		/// Bypasses the lock. Setting the current state again changes nothing and returns false.
		/// dontFire stores a new state without firing events or hooks.
		/// </summary>
		protected bool SetStateInternal(BinaryState state, bool dontFire = false)
		{
			BinaryState binaryState = m_state;
			m_state = state;
			if (state != binaryState)
			{
				if (!dontFire)
				{
					RaiseEvents(state);
				}
				return true;
			}
			return false;
		}

		protected virtual void OnTriggered()
		{
		}

		protected virtual void OnTriggeredSilently()
		{
		}

		protected virtual void OnUntriggered()
		{
		}

		private void RaiseEvents(BinaryState state)
		{
			switch (state)
			{
			case BinaryState.Untriggered:
				RaiseEvents(ref m_onUntriggeredEvents);
				OnUntriggered();
				break;
			case BinaryState.Triggered:
				RaiseEvents(ref m_onTriggeredEvents);
				OnTriggered();
				break;
			}
		}

		private void RaiseEvents(ref System.Collections.Generic.List<TimedEvent.TimedTrigger> events)
		{
			Singleton<EventManager>.Instance.CallTimedTriggers(events, base.gameObject, null);
		}
	}
}
