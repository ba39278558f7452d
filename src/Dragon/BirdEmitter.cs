/*
 * Spawns a pooled VFX at this object when the exploration player enters its trigger, subject to a
 * random chance and two cooldowns. After a delay it passes the trigger on to nearby emitters with
 * a lower chance. Each hop lowers the probability multiplier by 1/m_maxChain, so a chain dies out
 * after about m_maxChain hops.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Sellaren.Dragon
{
	public class BirdEmitter : MonoBehaviour
	{
		[SerializeField]
		[Range(0f, 1f)]
		private float m_probability;

		[FormerlySerializedAs("m_cooldown")]
		[SerializeField]
		private float m_emissionCooldown;

		[SerializeField]
		private float m_queryCooldown;

		[SerializeField]
		private VFXObject m_vfx;

		[SerializeField]
		private float m_chainRadius;

		[SerializeField]
		[Range(1f, 10f)]
		private int m_maxChain;

		[SerializeField]
		private float m_chainDelay;

		private float m_probabilityDegradation;

		private GenericTimer m_chainTimer;

		private float m_lastQueriedTick = -1f;

		private float m_lastEmittedTick = -1f;

		private void Start()
		{
			m_chainTimer = new GenericTimer();
			// Example: m_maxChain 4 gives 0.25, so the chained multipliers run 1, 0.75, 0.5, 0.25,
			// 0, and below zero no roll can pass.
			m_probabilityDegradation = 1f / (float)m_maxChain;
		}

		public void Trigger(float m_probabilityMultiplier)
		{
			if (ShouldEmit(m_probabilityMultiplier))
			{
				VFXObject fromPool = VFXPool.Instance.GetFromPool(m_vfx, true);
				fromPool.transform.position = base.transform.position;
				m_lastEmittedTick = Time.fixedTime;
				m_chainTimer.Start(m_chainDelay, new System.Action(delegate
				{
					Chain(m_probabilityMultiplier);
				}), new object[0]);
			}
			// Every query restarts the query cooldown, whether or not it emitted, so calls made
			// within the cooldown are ignored.
			m_lastQueriedTick = Time.fixedTime;
		}

		private void OnTriggerEnter(Collider other)
		{
			if (DragonGlobalAccessor.DragonGame.IsCurrentExplorationPlayer(other.gameObject))
			{
				Trigger(1f);
			}
		}

		private bool ShouldEmit(float m_probabilityMultiplier)
		{
			return m_lastQueriedTick + m_queryCooldown < Time.fixedTime && m_lastEmittedTick + m_emissionCooldown < Time.fixedTime && Random.Range(0f, 1f) <= m_probability * m_probabilityMultiplier;
		}

		private void Chain(float m_probabilityMultiplier)
		{
			// The sphere can include this emitter's own collider. Its own call is then blocked by
			// the query cooldown when that cooldown is longer than the chain delay.
			Collider[] array = Physics.OverlapSphere(base.transform.position, m_chainRadius);
			for (int i = 0; i < array.Length; i++)
			{
				BirdEmitter component = array[i].GetComponent<BirdEmitter>();
				if (component != null)
				{
					component.Trigger(m_probabilityMultiplier - m_probabilityDegradation);
				}
			}
		}
	}
}
