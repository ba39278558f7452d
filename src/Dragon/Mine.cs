/*
 * Pooled mine that becomes harmful 0.4 s after being enabled. If m_disappearAfterTime is set, it
 * fades out after TTL seconds and then despawns. Despawn hands the mine back through the
 * ISpawnable OnCanRespawn event, and MineReaction also calls it when the mine is triggered or hit.
 * The region passed to Affiliate is watched through RegionManager, and the mine despawns when that
 * region is deactivated.
 */
using System.Collections;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class Mine : BaseObject, ISpawnable
	{
		[SerializeField]
		private bool m_disappearAfterTime = true;

		[SerializeField]
		private float TTL = 2f;
		private float m_currentTL = 0f;

		[SerializeField]
		private float m_fadeOff = 2f;

		[Header("Pool Type")]
		[SerializeField]
		private AIPool.SpawnableType m_spawnType;
		private AISpawner.OnCanRespawnHandler OnCanRespawn;

		[SerializeField]
		private MineReaction m_reaction = null;

		[SerializeField]
		private Collider dmgCollider = null;

		[SerializeField]
		private Renderer m_fadeRenderer = null;
		private int m_shaderFadeStatePropertyID = Shader.PropertyToID("_Fade");

		[SerializeField]
		private PostFabricEvent m_SndSpawn;

		private Region m_region;

		protected override void OnEnable()
		{
			base.OnEnable();
			RegionManager.Instance.OnRegionDeactivated += OnRegionDeactivated;

			// Lifetime and the _Fade value are reset so each enable starts fully visible with a
			// fresh lifetime.
			m_currentTL = 0f;
			if (m_fadeRenderer != null)
			{
				m_fadeRenderer.material.SetFloat(m_shaderFadeStatePropertyID, 1f);
			}
			if (m_SndSpawn != null)
			{
				StartCoroutine(SpawnSound());
			}
			StartCoroutine(ActivateDmgCollider());
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			if (RegionManager.Instance != null)
			{
				RegionManager.Instance.OnRegionDeactivated -= OnRegionDeactivated;
			}
			// Turning the damage collider off here means every enable starts harmless until
			// ActivateDmgCollider runs.
			dmgCollider.enabled = false;
			if (m_SndSpawn != null)
			{
				m_SndSpawn.StopEvent();
			}
		}

		private void Update()
		{
			m_currentTL += Time.deltaTime;

			if (m_disappearAfterTime && m_currentTL > TTL)
			{
				StartCoroutine(FadeOf());
			}
		}

		private IEnumerator FadeOf()
		{
			float time = 0f;
			while (m_fadeOff > time)
			{
				time += Time.deltaTime;
				if (m_fadeRenderer != null)
				{
					// Fade goes from 1 down to 0; with m_fadeOff 2, a time of 0.5 s gives 0.75.
					m_fadeRenderer.material.SetFloat(m_shaderFadeStatePropertyID, (m_fadeOff - time) / m_fadeOff);
				}
				yield return null;
			}
			Despawn();
		}

		private IEnumerator ActivateDmgCollider()
		{
			yield return new WaitForSeconds(.4f);
			dmgCollider.enabled = true;
		}

		private IEnumerator SpawnSound()
		{
			yield return null;
			m_SndSpawn.PlayEvent();
		}

		private void OnRegionDeactivated(Region region)
		{
			if (region == m_region)
			{
				Despawn();

				// Unsubscribes right after despawning, so a later deactivation of the same region
				// does not call Despawn again.
				RegionManager.Instance.OnRegionDeactivated -= OnRegionDeactivated;
			}
		}

		public void Despawn()
		{
			if (OnCanRespawn != null)
			{
				OnCanRespawn(this, m_spawnType);
			}
		}

		#region ISpawnable

		public virtual void OnBeforeSpawn(SpawnProfileEntry profileEntry) { }

		public virtual void OnSpawn(SpawnProfileEntry profileEntry) { }
		public virtual void OnDespawn() { }
		public BaseObject GetBaseObject()
		{
			return this;
		}

		public AIPool.SpawnableType GetAIType
		{
			get { return m_spawnType; }
		}

		event AISpawner.OnCanRespawnHandler ISpawnable.OnCanRespawn
		{
			add { OnCanRespawn += value; }
			remove { OnCanRespawn -= value; }
		}

		public void Affiliate(Region region)
		{
			m_region = region;
		}
		#endregion
	}
}
