/*
 * One entry in the activator's list. It sets its target active or inactive depending on whether
 * the objective falls inside an inclusive range.
 */
using System;
using UnityEngine;

namespace Sellaren.Dragon
{
	[Serializable]
	public class ProgressGatedActivatorTarget
	{
		[SerializeField]
		private string m_description;

		[SerializeField]
		private Vector2 m_progressValue;

		[SerializeField]
		private GameObject m_target;

		[SerializeField]
		private ActiveState m_state;

		public void Validate(GameObject sender, int objective)
		{
			if (m_target != null)
			{
				// Inclusive on both ends: with (3, 5), objectives 3 through 5 apply m_state and
				// objective 6 applies the opposite.
				bool flag = (float)objective >= m_progressValue.x && (float)objective <= m_progressValue.y;
				if (flag)
				{
					m_target.SetActive(m_state == ActiveState.Active);
				}
				else
				{
					m_target.SetActive(!(m_state == ActiveState.Active));
				}
			}
			else
			{
				Debug.LogError("ProgressGatedActivatorTarget was null. Fix please.", sender);
			}
		}
	}
}
