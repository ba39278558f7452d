/*
 * Pooled thrown grenade: the first collision after a spawn hides its renderer and VFX objects,
 * stops its rigidbody and triggers the linked GrenadeExplosion, which despawns the grenade
 * afterward. Loaded blocks repeat explosions until OnSpawn calls Reload. While enabled, the
 * grenade records the region that was active at that moment and despawns if that region is
 * deactivated. Despawn only notifies the subscribers of the ISpawnable OnCanRespawn event and
 * passes them the pool type.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class Grenade : BaseObject, ISpawnable
	{
		private Collider m_impactTrigger = null;

		[SerializeField]
		private Renderer m_renderer = null;

		[SerializeField]
		private GrenadeExplosion m_explosion = null;

		[SerializeField]
		private GameObject[] m_vfxs = null;

		[Header("Pool Type")]
		[SerializeField]
		private AIPool.SpawnableType m_spawnType;
		private AISpawner.OnCanRespawnHandler OnCanRespawn;

		[Header("Physics")]
		[SerializeField]
		private Rigidbody m_rigidbody = null;

		[Header("Status")]
		[ReadOnly]
		private bool Loaded = true;
		private Region m_affiliatedRegion;

		private void OnCollisionEnter(Collision collision)
		{
			// Only the first hit explodes; later collisions are ignored until Reload sets Loaded
			// again.
			if (Loaded)
			{
				m_renderer.enabled = false;
				Loaded = false;

				for (int i = 0; i < m_vfxs.Length; i++)
				{
					m_vfxs[i].SetActive(false);
				}
				m_explosion.Explode();
				if (m_rigidbody != null)
				{
					// Both velocities are zeroed so the grenade stops where it hit.
					m_rigidbody.velocity = Vector3.zero;
					m_rigidbody.angularVelocity = Vector3.zero;
				}
			}
		}

		public void Reload()
		{
			for (int i = 0; i < m_vfxs.Length; i++)
			{
				m_vfxs[i].SetActive(true);
			}

			m_renderer.enabled = true;
			Loaded = true;
		}

		/// <summary>
		/// The owner is stored on the explosion, which writes it into each hit's DamageInfo as
		/// ownerOfAttack.
		/// </summary>
		public void SetOwner(Transform owner)
		{
			m_explosion.SetOwner(owner);
		}

		public Transform GetOwner()
		{
			return m_explosion == null ? null : m_explosion.GetOwner();

		}

		public void Despawn()
		{
			// With no subscriber nothing happens, and the grenade stays active.
			if (OnCanRespawn != null)
			{
				OnCanRespawn(this, m_spawnType);
			}
		}

		#region ISpawnable

		public virtual void OnBeforeSpawn(SpawnProfileEntry profileEntry) { }

		public virtual void OnSpawn(SpawnProfileEntry profileEntry)
		{
			Reload();
		}
		public virtual void OnDespawn()
		{
			m_affiliatedRegion = null;
		}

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

		}
		#endregion

		protected override void OnEnable()
		{
			base.OnEnable();

			m_affiliatedRegion = null;
			if (RegionManager.Instance != null)
			{
				m_affiliatedRegion = RegionManager.Instance.ActiveRegion;
				// Removing the handler before adding it keeps it from being registered twice
				// across repeated enables.
				RegionManager.Instance.OnRegionDeactivated -= OnRegionDeactivated;
				RegionManager.Instance.OnRegionDeactivated += OnRegionDeactivated;
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			if (RegionManager.Instance != null)
			{
				RegionManager.Instance.OnRegionDeactivated -= OnRegionDeactivated;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (RegionManager.Instance != null)
			{
				RegionManager.Instance.OnRegionDeactivated -= OnRegionDeactivated;
			}
		}

		private void OnRegionDeactivated(Region region)
		{
			if (region == m_affiliatedRegion)
			{
				m_affiliatedRegion = null;

				Despawn();
			}
		}
	}
}
