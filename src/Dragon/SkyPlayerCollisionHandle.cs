/*
 * Trigger handler that reports one blocking or enemy collider at a time to the
 * DragonFlightController as a land collider, together with an estimated contact point. Layers and
 * the sphere-cast mask are resolved in Start, and trigger enter and exit are ignored until then.
 * OnTriggerEnter and OnTriggerStay add a collider when none is tracked, OnTriggerExit removes the
 * tracked one, and each DoUpdate releases it if it was destroyed or disabled without an exit
 * event.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class SkyPlayerCollisionHandle : BaseObject
	{
		[SerializeField]
		private DragonFlightController m_controller = null;
		[SerializeField]
		private CapsuleCollider m_collider = null;
		
		int m_skyHubColliderLayer;
		int m_enemyColliderLayer;
		int m_colliderLayers = 0;
		
		[SerializeField]
		Collider m_currentCollider = null;
		
		private bool m_isReady = false;
		
		protected override void Start ()
		{
			base.Start();
			
			m_skyHubColliderLayer = LayerMask.NameToLayer("SkyHub Blocker");
			m_enemyColliderLayer = LayerMask.NameToLayer("Enemy");
			// Bit mask with one bit per layer index. For example, layers 8 and 9 would give 256 |
			// 512 = 768.
			m_colliderLayers = 1 << m_skyHubColliderLayer | 1 << m_enemyColliderLayer;
			
			m_isReady = true;
		}
		
		public override void Initialize()
		{
			base.Initialize();
		}
		
		void OnTriggerEnter(Collider col)
		{
			if(!m_isReady)
			{
				return;
			}
			if(col != null && col.gameObject != null)
			{
				if(col.gameObject.layer == m_skyHubColliderLayer ||
				   col.gameObject.layer == m_enemyColliderLayer)
				{
					// Only one collider is tracked at a time. Others that enter meanwhile are
					// ignored, then picked up by OnTriggerStay once the current one is released.
					if(m_currentCollider == null)
					{
						AddColliderToTheList(col);
					}
				}
			}
		}
		
		void OnTriggerStay(Collider col)
		{
			if(m_currentCollider == null)
			{
				if(col != null && col.gameObject != null)
				{
					if(col.gameObject.layer == m_skyHubColliderLayer ||
					   col.gameObject.layer == m_enemyColliderLayer)
					{
						AddColliderToTheList(col);
					}
				}
			}
		}
		
		public override void DoUpdate()
		{
			base.DoUpdate();
			ReleaseLostCollider();
		}
		
		// A tracked collider that was destroyed or disabled sends no exit event, so release it here.
		void ReleaseLostCollider()
		{
			// ReferenceEquals checks whether a collider is tracked at all; Unity's overloaded ==
			// null then also catches one that has been destroyed.
			if(!object.ReferenceEquals(m_currentCollider, null) &&
			   (m_currentCollider == null || !m_currentCollider.enabled || !m_currentCollider.gameObject.activeInHierarchy))
			{
				m_controller.RemoveLandCollider(m_currentCollider);
				m_currentCollider = null;
			}
		}
		
		void AddColliderToTheList(Collider col)
		{
			SkyColliderInfo colliderInfo;
			colliderInfo.collider = col;
			// Fallback contact point one unit ahead, used when the sphere cast misses.
			colliderInfo.collisionPoint = transform.position + transform.forward;
			
			RaycastHit info;
			float radius = m_collider.radius * 1.2f;
			float raycastDistance = m_collider.height * 5f;
			// Casts from one unit behind, with a sphere 1.2 times the capsule radius, over 5 times
			// the capsule height. A capsule with radius 0.5 and height 2 casts a 0.6 sphere for 10
			// units. The hit can be any collider on those layers, not necessarily col.
			if(Physics.SphereCast(transform.position - transform.forward, radius, transform.forward, out info, raycastDistance, m_colliderLayers))
			{
				colliderInfo.collisionPoint = info.point;
			}
			else
			{
				Debug.Log("No hit point for " + col.gameObject.name);
			}
			
			m_currentCollider = col;
			m_controller.AddLandCollider(colliderInfo);
		}
		
		void OnTriggerExit(Collider col)
		{
			if(!m_isReady)
			{
				return;
			}
			if(col != null && col.gameObject != null)
			{
				if(col.gameObject.layer == m_skyHubColliderLayer ||
				   col.gameObject.layer == m_enemyColliderLayer)
				{
					if(m_currentCollider == col)
					{
						m_controller.RemoveLandCollider(m_currentCollider);
						m_currentCollider = null;
					}
				}
			}
		}
	}
}
