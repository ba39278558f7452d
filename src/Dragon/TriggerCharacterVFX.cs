/*
 * Spawns a pooled VFX at a character spawn point once per visit to this state. It fires on the
 * first update at or after m_startTime in normalised time. On exit it can stop the effect and it
 * re-arms for the next visit. With lock-on, the effect is parented to the spawn point and follows
 * it. Without lock-on, it is only placed at the spawn point's position.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class TriggerCharacterVFX : CombatStateBehaviour
	{
		[SerializeField]
		private VFXObject m_VFXType;
		[SerializeField]
		private CombatHandler.VFXSpawnPoints m_VFXSpawnPoint;
		[SerializeField]
		private bool m_shouldTurnOffVFXOnEnd;
		[SerializeField]
		private bool m_lockOnToTransform;
		[SerializeField, Tooltip("When during this animation should the VFX trigger"), Range(0.0f, 1.0f)]
		private float m_startTime;

		/// <summary>
		/// Stays true until exit. A looping state, whose normalised time keeps rising past 1,
		/// therefore fires only once.
		/// </summary>
		private bool m_hasPlayed;
		private VFXObject m_playedVFX;

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateUpdate(animator, stateInfo, layerIndex);

			if(!m_hasPlayed && stateInfo.normalizedTime >= m_startTime)
			{
				if (combatHandler != null)
				{
					ShowVFX(m_VFXType);
				}
				else
				{
					Debug.LogError("VFX ERROR From Animator TriggerCharacterVFX: " + animator.name);
				}

				// Set even when spawning failed, so the error is logged once per visit rather than
				// every frame.
				m_hasPlayed = true;
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);

			if(m_shouldTurnOffVFXOnEnd && m_playedVFX != null)
			{
				m_playedVFX.Stop();
			}

			// Re-arms the trigger so the next entry into the state plays the effect again.
			m_hasPlayed = false;
		}

		private void ShowVFX(VFXObject prefab)
		{
			if (!VFXPool.HasInstance || prefab == null)
			{
				Debug.LogError("SHOW VFX ERROR From Animator TriggerCharacterVFX: " + combatHandler.name);
				return;
			}
			m_playedVFX = VFXPool.Instance.GetFromPool(prefab, true);
			if (m_playedVFX != null)
			{
				// Falls back to the handler's own transform when the chosen spawn point is
				// missing.
				Transform parent = combatHandler.GetVFXSpawnPoint(m_VFXSpawnPoint);

				if (parent == null)
				{
					parent = combatHandler.transform;
				}

				if (m_lockOnToTransform)
				{
					m_playedVFX.transform.SetParent(parent);
					// Zero local position and rotation put the effect exactly on the spawn point
					// and let it follow that transform.
					m_playedVFX.transform.localPosition = Vector3.zero;
					m_playedVFX.transform.localRotation = Quaternion.identity;
				}
				else
				{
					// Only the position is copied. The effect does not follow the spawn point
					// afterwards.
					m_playedVFX.transform.position = parent.position;
					m_playedVFX.transform.localRotation = Quaternion.identity;
				}
				m_playedVFX.Play();
			}
			else if (prefab != null)
			{
				Debug.LogError("VFX IS NULL" + prefab.name);
			}
			else
			{
				Debug.LogError("Prefab IS NULL");
			}
		}
	}
}
