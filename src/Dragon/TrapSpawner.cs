/*
 * Takes traps of the current SpawnType from the AIPool singleton and places them, or throws them
 * from a start point. Every spawned object gets this spawner's handler on its OnCanRespawn event.
 * When that event fires, the spawner unsubscribes, despawns the object, returns it to the pool
 * and, one frame later, raises its own OnCanRespawn. ThrowTrap changes m_startPos's rotation and
 * keeps it. SwapToNextTrap and SwapToRandomTrap choose spawnType from SpawnTypes by index.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class TrapSpawner : BaseObject
	{
		public delegate void OnCanRespawnHandler(ISpawnable spawnable, AIPool.SpawnableType spawnableType);

		[Header("Position Setting")]
		[SerializeField]
		protected Transform m_startPos;

		[SerializeField]
		protected Transform m_endPos;

		[Header("Fault Factor")]
		[SerializeField]
		protected bool m_shouldBeFaulty;

		[SerializeField]
		protected float m_maxOffsetFaultX;

		[SerializeField]
		protected float m_maxOffsetFaultZ;

		[Header("Pool Settings")]
		[SerializeField]
		private AIPool.SpawnableType spawnType;

		[SerializeField]
		private AIPool.SpawnableType[] spawnTypes;

		/// <summary>
		/// Index into SpawnTypes; it starts at 0 apart from the serialized spawnType, so the first
		/// SwapToNextTrap selects index 1.
		/// </summary>
		private int spawnTypeCurrentNr;

		/// <summary>
		/// When set, pooled objects take the spawn transform's rotation; in ThrowTrap that is the
		/// rotation from before this throw's aim is applied.
		/// </summary>
		[SerializeField]
		private bool m_applyRotationsFromSpawner;

		public OnCanRespawnHandler OnCanRespawn;

		public Region m_region;

		[Header("Throw Setting")]
		[SerializeField]
		protected float m_startForce = 10f;

		[SerializeField]
		protected float m_powerAddapter = 1f;

		[SerializeField]
		protected float AngleOfThrow = 30f;

		public Transform StartPos => m_startPos;

		public Transform EndPos
		{
			get
			{
				return m_endPos;
			}
			set
			{
				m_endPos = value;
			}
		}

		public float StartForce => m_startForce;

		public AIPool.SpawnableType SpawnType
		{
			get
			{
				return spawnType;
			}
			set
			{
				spawnType = value;
			}
		}

		public AIPool.SpawnableType[] SpawnTypes
		{
			get
			{
				return spawnTypes;
			}
			set
			{
				spawnTypes = value;
			}
		}

		public virtual void ThrowTrap(bool homing = false, Transform target = null)
		{
			// If no pool exists or it hands back nothing this is null, and nothing is thrown.
			ISpawnable spawnable = SpawnTrap(m_startPos, base.transform);
			if (spawnable == null)
			{
				return;
			}
			// With faults on, each offset is drawn between minus and plus its maximum and shifts
			// both the aim and the homing distance.
			float offsetX = 0f;
			float offsetZ = 0f;
			if (m_shouldBeFaulty)
			{
				offsetX = UnityEngine.Random.Range(-m_maxOffsetFaultX, m_maxOffsetFaultX);
				offsetZ = UnityEngine.Random.Range(-m_maxOffsetFaultZ, m_maxOffsetFaultZ);
			}
			if (target != null)
			{
				Vector3 eulerAngles = Quaternion.LookRotation(target.position - m_startPos.position + new Vector3(offsetX, 0f, offsetZ)).eulerAngles;
				// Pitch is -AngleOfThrow, which tips the forward axis upward, and yaw faces the
				// offset target, with roll cleared.
				m_startPos.rotation = Quaternion.Euler(-AngleOfThrow, eulerAngles.y, 0f);
			}
			else
			{
				Vector3 startAngles = m_startPos.eulerAngles;
				m_startPos.rotation = Quaternion.Euler(-AngleOfThrow, startAngles.y, startAngles.z);
			}
			// A throw without homing is a fixed-strength impulse along the tilted forward axis,
			// whether or not a target is given.
			if (!homing)
			{
				((BaseObject)spawnable).GetComponent<Rigidbody>().AddForce(m_startPos.forward * m_startForce, ForceMode.Impulse);
				return;
			}
			// With homing but no target, the trap stays spawned and gets no force.
			if (target != null)
			{
				float distanceX = target.position.x - m_startPos.position.x;
				float distanceZ = target.position.z - m_startPos.position.z;
				distanceX += offsetX;
				distanceZ += offsetZ;
				Vector2 flatDistance = new Vector2(distanceX, distanceZ);
				float range = flatDistance.magnitude;
				// The level-ground range formula R = v² sin(2θ) / g, solved for v. For a range of
				// 10, g of 9.81 and 30°, sin 60° ≈ 0.866 gives v ≈ 10.6. At 0° or 90° the sine is
				// zero and the speed is not finite. Impulse divides by the body's mass, so the
				// launch speed equals throwSpeed × m_powerAddapter only for a mass of 1.
				float sinOfDoubleAngle = Mathf.Sin(2f * AngleOfThrow * Mathf.Deg2Rad);
				float throwSpeed = Mathf.Sqrt(range * Physics.gravity.magnitude / sinOfDoubleAngle);
				((BaseObject)spawnable).GetComponent<Rigidbody>().AddForce(m_startPos.forward * throwSpeed * m_powerAddapter, ForceMode.Impulse);
			}
		}

		public virtual void SpawnTrap(Transform owner = null)
		{
			// Places a trap at m_endPos without throwing it.
			SpawnTrap(m_endPos, owner);
		}

		public void SwapToNextTrap()
		{
			// Wraps around: with three types the index goes 0, 1, 2, 0. An empty SpawnTypes fails
			// on indexing.
			if (spawnTypeCurrentNr + 1 < SpawnTypes.Length)
			{
				spawnTypeCurrentNr++;
				spawnType = SpawnTypes[spawnTypeCurrentNr];
			}
			else
			{
				spawnTypeCurrentNr = 0;
				spawnType = SpawnTypes[spawnTypeCurrentNr];
			}
		}

		public void SwapToRandomTrap()
		{
			// The integer Random.Range excludes its maximum, so every valid index can be picked.
			spawnTypeCurrentNr = UnityEngine.Random.Range(0, SpawnTypes.Length);
			spawnType = SpawnTypes[spawnTypeCurrentNr];
		}

		public void Affiliate(Region region)
		{
			m_region = region;
		}

		protected ISpawnable SpawnTrap(Transform spawnTransform, Transform owner = null)
		{
			if (Singleton<AIPool>.HasInstance)
			{
				ISpawnable spawnable = SpawnSpawnable(SpawnType, spawnTransform);
				if (spawnable != null)
				{
					// Only grenade traps record the owner; other spawnables ignore it.
					Grenade component = ((BaseObject)spawnable).GetComponent<Grenade>();
					if (component != null)
					{
						component.SetOwner(owner);
					}
				}
				return spawnable;
			}
			return null;
		}

		private ISpawnable SpawnSpawnable(AIPool.SpawnableType type, Transform spawnTransform)
		{
			if (Singleton<AIPool>.Instance == null)
			{
				return null;
			}
			BaseObject fromPool = Singleton<AIPool>.Instance.GetFromPool(type, spawnTransform.position, true);
			if (fromPool == null)
			{
				return null;
			}
			if (m_applyRotationsFromSpawner)
			{
				fromPool.transform.rotation = spawnTransform.rotation;
			}
			ISpawnable component = fromPool.GetComponent<ISpawnable>();
			// The handler is attached before OnSpawn, so a can-respawn raised during spawning
			// still reaches this spawner.
			component.OnCanRespawn += OnSpawnableCanRespawn;
			component.OnSpawn(null);
			component.Affiliate(m_region);
			return component;
		}

		private void Despawn(ISpawnable spawnable, AIPool.SpawnableType spawnableType)
		{
			// Unsubscribing first keeps a pooled object that is later spawned again from calling
			// this handler twice.
			spawnable.OnCanRespawn -= OnSpawnableCanRespawn;
			spawnable.OnDespawn();
			Singleton<AIPool>.Instance.ReturnToPool(spawnableType, spawnable.GetBaseObject());
		}

		private void OnSpawnableCanRespawn(ISpawnable spawnable, AIPool.SpawnableType spawnableType)
		{
			Despawn(spawnable, spawnableType);
			// The coroutine runs on the game object, so it keeps going even if this spawner is
			// disabled.
			DragonGlobalAccessor.DragonGame.StartCoroutine(DelayedOnCanRespawn(spawnable, spawnableType));
		}

		private IEnumerator DelayedOnCanRespawn(ISpawnable spawnable, AIPool.SpawnableType spawnableType)
		{
			// Waiting one frame means listeners hear about the respawn only after the object is
			// back in the pool.
			yield return null;
			if (OnCanRespawn != null)
			{
				OnCanRespawn(spawnable, spawnableType);
			}
		}
	}
}
