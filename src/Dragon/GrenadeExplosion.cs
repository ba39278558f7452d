/*
 * Expanding damage sphere for a grenade. Explode plays a pooled explosion VFX and starts a
 * coroutine that grows a trigger sphere from radius 0 to explosionSize over explosionTime, and
 * throws m_spawner's trap at the start if one is set. Each IDamageable that enters is hit with the
 * base damage and with DamageInfo carrying the owner, unless its tag is ignored. Afterwards the
 * collider is switched off and the linked grenade is despawned.
 */
using System.Collections;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class GrenadeExplosion : BaseObject
	{
		[SerializeField]
		private ExplosionStats m_stats;
		public ExplosionStats Stats
		{
			get { return m_stats; }
		}

		[SerializeField]
		private SphereCollider m_explosionCollider = null;

		[SerializeField]
		private Grenade m_grenade = null;

		[SerializeField]
		private TrapSpawner m_spawner = null;

		private Transform m_currentOwner;

		public void SetOwner(Transform Owner)
		{
			m_currentOwner = Owner;
		}

		public Transform GetOwner()
		{
			return m_currentOwner;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// The collider stays off until Explode, so a freshly enabled explosion deals no
			// damage.
			m_explosionCollider.enabled = false;
		}

		private void OnTriggerEnter(Collider other)
		{
			int dmg = 0;
			IDamageable characterToDealDamage = other.GetComponent<IDamageable>();
			if (characterToDealDamage != null)
			{
				for (int i = 0; i < Stats.ignoredCharactersTags.Length; i++)
				{
					if (Stats.ignoredCharactersTags[i] == other.tag)
					{
						return;
					}
				}
				DamageInfo info = new DamageInfo();
				info = Stats.GetDamageInfo();
				info.ownerOfAttack = m_currentOwner;
				dmg = Stats.baseDamage;
				characterToDealDamage.OnHit(transform, dmg, info);
			}
		}

		public void Explode()
		{
			ShowVFX(Stats.VFXExplotion);

			StartCoroutine(Explosion());
		}

		protected virtual IEnumerator Explosion()
		{
			m_explosionCollider.radius = 0;
			m_explosionCollider.enabled = true;
			float elapsedTime = 0;
			if (m_spawner != null)
			{
				m_spawner.ThrowTrap();
			}

			while (elapsedTime < Stats.explosionTime)
			{
				// The radius is set before time advances, so the first frame uses 0; with
				// explosionTime 0.5 and explosionSize 4, the radius is 2 at 0.25 s.
				m_explosionCollider.radius = Mathf.Lerp(0, Stats.explosionSize, (elapsedTime / Stats.explosionTime));
				elapsedTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}

			// The loop can stop short of full size, so the radius is set to explosionSize and held
			// for one more frame before the collider is disabled.
			m_explosionCollider.radius = Stats.explosionSize;
			yield return new WaitForEndOfFrame();
			m_explosionCollider.enabled = false;

			if (m_grenade != null)
			{
				m_grenade.Despawn();
			}
		}

		protected void ShowVFX(VFXObject prefab)
		{
			if (!VFXPool.HasInstance || prefab == null)
			{
				Debug.LogError("VFX ERROR| VFXPool.HasInstance: " + VFXPool.HasInstance + "| prefab == null : " + (prefab == null));
				return;
			}
			VFXObject vfx = VFXPool.Instance.GetFromPool(prefab, true);

			if (vfx != null)
			{
				vfx.transform.position = transform.position;
				vfx.transform.localRotation = Quaternion.identity;
				vfx.Play();
			}
			else
			{
				Debug.LogError("VFX ERROR");
			}
		}
	}
}
