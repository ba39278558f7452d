using System;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// The two halves of a boss room door. Each half is enabled or disabled on its own, and a half
	/// shows its blocking object only while enabled.
	/// </summary>
	public class BossDoor : MonoBehaviour
	{
		[Flags]
		public enum DoorState
		{
			None = 0,
			Left = 1 << 0,
			Right = 1 << 1
		}

		[SerializeField] private GameObject m_leftDoor;
		[SerializeField] private GameObject m_rightDoor;
		[SerializeField] private DoorState m_state = DoorState.None;

		private void Awake()
		{
			ApplyState();
		}

		public void SetState(DoorState door, bool enabled)
		{
			m_state = enabled ? (m_state | door) : (m_state & ~door);
			ApplyState();
		}

		private void ApplyState()
		{
			if (m_leftDoor != null)
			{
				m_leftDoor.SetActive((m_state & DoorState.Left) == DoorState.Left);
			}

			if (m_rightDoor != null)
			{
				m_rightDoor.SetActive((m_state & DoorState.Right) == DoorState.Right);
			}
		}
	}
}
