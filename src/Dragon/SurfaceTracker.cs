using UnityEngine;
using UnityEngine.AI;

namespace Sellaren.Dragon
{
	/// <summary>
	/// SurfaceTracker performs a raycast or capsulecast from the bottom of the player
	/// The top hit surface will return the surface object type for that collider, and/or its normal
	/// This makes no changes to our player controller's rigidbody - in theory we can add a similar tracker object to any object in the scene that hypothetically interacts with surfaces
	/// </summary>
	public class SurfaceTracker : MonoBehaviour
	{
		private Surface m_currentSurface;
		private Collider m_currentSurfaceCollider;
		private Vector3 m_surfaceNormal;
		private float m_agentBaseOffset = 0;

		[SerializeField]
		private LayerMask m_groundLayers = ~0;
		[SerializeField]
		private bool m_useCapsuleCast = false;
		private CapsuleCollider m_capsuleCollider;
		private float m_rayDistance = 0.25f;
		[SerializeField]
		private float m_radiusOffset = 0.1f;			// Raycasts start/end inside the collider to avoid initial overlap problems, so the ray is slightly longer (and the radius smaller) to compensate.

		public Surface CurrentSurface => m_currentSurface;
		public Vector3 CurrentSurfaceNormal => m_surfaceNormal;
		public LayerMask GroundLayers => m_groundLayers;
		public bool HasGround => m_currentSurfaceCollider != null;

		private void Awake()
		{
			NavMeshAgent navAgent = GetComponent<NavMeshAgent>();
			if (navAgent != null)
			{
				// A NavMeshAgent's baseOffset raises the visual model; negating it moves the ray
				// origin down to match, and the ray is lengthened by the same amount.
				m_agentBaseOffset = -navAgent.baseOffset;
				m_rayDistance += Mathf.Abs(m_agentBaseOffset);
			}

			m_capsuleCollider = GetComponent<CapsuleCollider>();
		}

		public void SetGroundLayers(LayerMask groundLayers)
		{
			m_groundLayers = groundLayers;
		}

		private void Update()
		{
			// Cast a ray from our position
			Vector3 origin = transform.position;
			// Example with no agent: the origin is 0.1 above the root and the ray is 0.25 long, so
			// it reaches 0.15 below the root.
			origin.y += m_agentBaseOffset + 0.1f;			// The root (sometimes) sits on the ground, so lift the origin a bit, but lift it the same amount that the agent is lifted from the ground

			RaycastHit hit;

			// Defaults to a raycast, but can use a capsule cast that is the same diameter as the collider
			if(m_useCapsuleCast)
			{
				// This is the distance from the centre to each hemisphere centre; for height 2 and
				// radius 0.5 it is 0.5.
				float capsuleHalfLength = (m_capsuleCollider.height * 0.5f) - m_capsuleCollider.radius;

				Vector3 start = origin + m_capsuleCollider.center + (Vector3.up * capsuleHalfLength);
				Vector3 end = origin + m_capsuleCollider.center - (Vector3.up * capsuleHalfLength);
				// The shrunken radius keeps the cast from starting inside nearby geometry, and the
				// cast distance grows by the same offset to make up for it.
				float radius = m_capsuleCollider.radius - m_radiusOffset;

				if(Physics.CapsuleCast(start, end, radius, Vector3.down, out hit, m_rayDistance + m_radiusOffset, m_groundLayers, QueryTriggerInteraction.Ignore))
				{
					HitSurface(hit);
				}
				else
				{
					DidNotHitSurface();
				}
			}
			else if (Physics.Raycast(origin, Vector3.down, out hit, m_rayDistance, m_groundLayers, QueryTriggerInteraction.Ignore))
			{
				HitSurface(hit);
			}
			else
			{
				DidNotHitSurface();
			}
		}

		private void HitSurface(RaycastHit hit)
		{
			// Always update the ground normal based on the last hit
			m_surfaceNormal = hit.normal;

			// Don't update our surface unless it changes
			if (m_currentSurfaceCollider != hit.collider)
			{
				// Update the surface
				Surface surface = hit.collider.GetComponentInParent<Surface>();
				// A collider with no Surface keeps the previous Surface in place, while the
				// collider itself is still tracked.
				if (surface != null)
				{
					m_currentSurface = surface;
				}

				m_currentSurfaceCollider = hit.collider;
			}
		}

		private void DidNotHitSurface()
		{
			m_currentSurface = null;
			m_currentSurfaceCollider = null;
		}
	}
}
