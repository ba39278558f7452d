/*
 * Dragon spit projectile that grows from m_startScale to m_endScale over the attack duration, and
 * uses a small impact VFX while it is still below a size threshold. The scale vectors and the
 * squared threshold are cached in Awake; Setup resets the scale and timer for each launch.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class ScalingDragonSpit : DragonSpit
	{
		[SerializeField]
		private VFXObject m_impactVFXPrefabSmall;

		[SerializeField]
		private float m_bigImpactThreshold = 0.75f;

		private float m_bigImpactThresholdSqr;
		private Vector3 m_startScaleVector;
		[SerializeField]
		private float m_startScale = 0.25f;

		private Vector3 m_endScaleVector;
		[SerializeField]
		private float m_endScale = 1f;

		private float m_timer;

		protected override void Awake()
		{
			base.Awake();

			m_startScaleVector = new Vector3(m_startScale, m_startScale, m_startScale);
			m_endScaleVector = new Vector3(m_endScale, m_endScale, m_endScale);
			m_bigImpactThresholdSqr = m_bigImpactThreshold * m_bigImpactThreshold;
		}

		public override void Setup(Transform spawnPoint, Transform owner, Vector3 offsetAngle, Transform target = null, bool useOwnerForward = false)
		{
			base.Setup(spawnPoint, owner, offsetAngle, target, useOwnerForward);
			transform.localScale = m_startScaleVector;
			m_timer = 0f;
		}

		protected override VFXObject SelectImpactPrefab()
		{
			if (m_impactVFXPrefabSmall != null)
			{
				// Compares squared lengths: a uniform scale s has an sqrMagnitude of 3s², so with
				// the 0.75 default the small VFX is used while s is below about 0.43.
				if (transform.localScale.sqrMagnitude < m_bigImpactThresholdSqr)
				{
					return m_impactVFXPrefabSmall;
				}

			}
			return m_impactVFXPrefab;
		}

		protected override void VFXUpdate()
		{
			base.VFXUpdate();

			m_timer += Time.deltaTime;
			transform.localScale = Vector3.Lerp(m_startScaleVector, m_endScaleVector, m_timer / m_attackDuration);

		}
	}
}
