/*
 * Pooled particle effect. Awake caches components, reads looping and duration from the particle
 * system, and hides the object unless it is set to play on wake. Play activates and starts the
 * effect with a timeout for non-looping effects; Update stops it once that time passes. Stop hands
 * the object back to VFXPool and deactivates it if the pool refuses. StopParticleSystem only halts
 * emission and leaves the object active and out of the pool.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class VFXObject : MonoBehaviour
	{
		public bool IsInPool
		{
			get { return m_inPool; }
			set { m_inPool = value; }
		}
		
		/// <summary>
		/// Cached copies that hide the inherited properties, filled in Awake.
		/// </summary>
		[System.NonSerialized]
		public Transform transform;
		[System.NonSerialized]
		public GameObject gameObject;
		
		[SerializeField]
		private bool m_activateOnAwake = false;
		
		private VFXObject m_prefabRef = null;
		private bool m_inPool = true;
		
		/// <summary>
		/// Used if you want to manually handle when the instance returns
		/// to its pool instead of waiting for the duration to expire.
		/// </summary>
		public bool autoReturnToPool = true;
		
		protected ParticleSystem m_particleSystem;
		[SerializeField]
		private bool m_loop = false;
		protected float m_duration = 1.0f;
		protected float m_timeout;
		protected bool m_isStopping;

		protected virtual void Awake()
		{
			gameObject = base.gameObject;
			transform = base.GetComponent<Transform>();
			m_particleSystem = base.GetComponent<ParticleSystem>();

			if( m_particleSystem )
			{
				// A looping particle system forces looping on. Non-looping effects take their
				// lifetime from the system's duration, and keep 1 second when there is no particle
				// system.
				m_loop = m_loop || m_particleSystem.main.loop;
				
				if(!m_loop)
				{
					m_duration = m_particleSystem.main.duration;
				}
			}
			
			if(!m_activateOnAwake)
			{
				gameObject.SetActive(false);
			}
			else if(m_particleSystem)
			{
				m_particleSystem.Play();
			}
		}
		
		protected virtual void OnDisable()
		{
			// Only instances with a prefab reference are stopped on disable. m_isStopping prevents
			// re-entry when ReturnToPool deactivates the object.
			if(m_prefabRef != null && !m_isStopping)
				Stop();
		}
		
		public void SetPrefabRef(VFXObject prefabRef)
		{
			m_prefabRef = prefabRef;
		}
		
		public virtual void Play()
		{
			if(!gameObject.activeSelf)
				gameObject.SetActive(true);
			if(m_particleSystem) m_particleSystem.Play();
			
			// 0 means no timeout. For example, a 3 second effect played at time 10 times out at
			// 13.
			m_timeout = m_loop ? 0.0f : (Time.time + m_duration);
			m_isStopping = false;
		}

		public virtual void Stop()
		{
			m_isStopping = true;
			
			if(m_particleSystem) m_particleSystem.Stop();
			
			ReturnToPool();
		}
		
		public virtual void StopParticleSystem()
		{
			if(m_particleSystem) m_particleSystem.Stop();
		}
		
		protected virtual void Update()
		{
			if(!m_isStopping)
			{
				VFXUpdate();
			}
		}
		
		protected virtual void VFXUpdate()
		{
			if(!m_loop && m_timeout > 0.0f && Time.time >= m_timeout)
			{
				Stop();
			}
		}

		protected void ReturnToPool()
		{
			// Does nothing if the object is already in the pool or auto return is off. Deactivates
			// the object if VFXPool does not take it back.
			if(!m_inPool && autoReturnToPool && !VFXPool.Instance.ReturnToPool(m_prefabRef, this))
				gameObject.SetActive(false);
		}
	}
}
