/*
 * A TriggerEvent that forces, clears or flips the state of a referenced BinaryGatedAction. It goes
 * through SetState, so a locked target ignores it.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class SetBinaryGatedActionStateEvent : TriggerEvent
	{
		private enum StateChange
		{
			Triggered,
			Untriggered,
			Toggle
		}

		[SerializeField]
		private BinaryGatedAction m_binaryGatedAction;

		[SerializeField]
		private StateChange m_stateChange;

		/// <summary>
		/// Parameterless entry for callers that have no collider or sender.
		/// </summary>
		public void Trigger()
		{
			Trigger(null, null);
		}

		public override void Trigger(Collider collider, GameObject sender)
		{
			BinaryGatedAction.BinaryState state = m_binaryGatedAction.CurrentState;
			switch (m_stateChange)
			{
			case StateChange.Triggered:
				state = BinaryGatedAction.BinaryState.Triggered;
				break;
			case StateChange.Untriggered:
				state = BinaryGatedAction.BinaryState.Untriggered;
				break;
			case StateChange.Toggle:
				// XOR with Triggered, whose value is 1, flips 0 to 1 and 1 to 0.
				state ^= BinaryGatedAction.BinaryState.Triggered;
				break;
			}
			m_binaryGatedAction.SetState(state);
		}
	}
}
