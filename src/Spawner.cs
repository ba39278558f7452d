/*
 * Base for spawners fired by trigger events: Awake builds a layer mask for ground rays, caches the
 * transform and game object, and, when snapToGround is set, moves the spawner onto the ground
 * below it plus a small offset. Subclasses read cachedTransform, so it is set only once base.Awake
 * has run.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Sellaren
{
	public abstract class Spawner : TriggerEvent
	{
		[System.NonSerialized]
		public Vector3 groundPosition;

		[SerializeField]
		[FormerlySerializedAs("spawnSndEvnt")]
		private string m_sndSpawnEvent;
		private int m_sndSpawnEventHash;

		[System.NonSerialized]
		public Transform cachedTransform;
		[System.NonSerialized]
		public GameObject cachedGameObject;
		
		public bool snapToGround = true;
		[SerializeField]
		private float offsetFromGround = 0.25f;
		private int m_layerMask;
		
		protected override void Awake()
		{
			base.Awake();

			// Compute layer mask for raycasting ground.
			// This ignores Trigger collision as well as player collider and death box collider colliders.
			m_layerMask = ~(1 << LayerMask.NameToLayer("Trigger") | 1 << LayerMask.NameToLayer("DeathBox") | 1 << LayerMask.NameToLayer("PlayerCollider"));

			cachedTransform = GetComponent<Transform>();
			cachedGameObject = gameObject;

			if (snapToGround)
			{
				cachedTransform.position = GetGroundPosition() + Vector3.up * offsetFromGround;
			}
		}

		protected Vector3 GetGroundPosition()
		{
			RaycastHit hit;
			// The ray starts 1 unit above the spawner and reaches 50 units down; a spawner at y 10
			// over ground at y 2 lands at y 2.25 with the default offset.
			if (Physics.Raycast(cachedTransform.position + Vector3.up, Vector3.down, out hit, 50.0f, m_layerMask))
			{
				return hit.point;
			}
			
			// On a miss the result is the world origin, so Awake then moves the spawner to (0,
			// 0.25, 0) with the default offset.
			return Vector3.zero;
		}

		protected virtual void CreateSpawnBeamVFX(Vector3 spawnPosition)
		{
		}

		internal void ActivateVFX(Vector3 spawnPos)
		{
		}
	}
}
