using System.Collections;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Borrows one pooled effect, parented here, while enabled, and returns it after disabling.
	/// </summary>
	public class GetVFXFromPool : MonoBehaviour
	{
		[SerializeField]
		private VFXObject m_vfxPrefab;

		private VFXObject m_vfxFromPool;

		private void OnEnable()
		{
			// Before the region has spawned, the fetch waits for activation. Removing first avoids
			// a double subscription.
			if (RegionManager.Instanced && !RegionManager.Instance.IsSpawned)
			{
				RegionManager.Instance.OnRegionActivated -= OnRegionActivated;
				RegionManager.Instance.OnRegionActivated += OnRegionActivated;
				return;
			}

			if (m_vfxFromPool == null)
			{
				CheckAndGetFromPool();
			}
		}

		private void CheckAndGetFromPool()
		{
			if (m_vfxFromPool != null)
			{
				Debug.LogError("VFX not null in GetVFXFromPool OnEnable");
			}

			m_vfxFromPool = VFXPool.Instance.GetFromPool(m_vfxPrefab);

			if (m_vfxFromPool)
			{
				m_vfxFromPool.transform.SetParent(this.transform, false);
				m_vfxFromPool.transform.localPosition = Vector3.zero;
				m_vfxFromPool.transform.localRotation = Quaternion.identity;
				m_vfxFromPool.gameObject.SetActive(true);
				// Off while this component holds the effect, so the pool does not reclaim it. It
				// is turned back on when returned.
				m_vfxFromPool.autoReturnToPool = false;
			}
			else
			{
				Debug.LogError("NO VFX in GetVFXFromPool InternalGetVFXFromPool");
			}
		}

		private void OnRegionActivated(Region region)
		{
			// One-shot handler.
			RegionManager.Instance.OnRegionActivated -= OnRegionActivated;

			// By now this may be disabled, or may already hold an effect.
			if (isActiveAndEnabled && m_vfxFromPool == null)
			{
				CheckAndGetFromPool();
			}
		}

		private void OnDisable()
		{
			if (RegionManager.Instanced)
			{
				RegionManager.Instance.OnRegionActivated -= OnRegionActivated;
			}
			
			// If DragonGame is null, the effect stays assigned and is reused on the next enable.
			if (m_vfxFromPool != null && DragonGlobalAccessor.DragonGame != null)
			{
				// Run on DragonGame because Unity cannot start a coroutine on an inactive object.
				DragonGlobalAccessor.DragonGame.StartCoroutine(DelayedReturnToPool());
			}
		}

		/// <summary>
		/// This delay method is so the object can be used in OnDisable on this prefab itself or otherwise other things need to be here but they would be disabled before getting back to the pool - disableing the coroutine beofre it gets back to pool.
		/// </summary>
		private IEnumerator DelayedReturnToPool()
		{
			yield return null;

			if (m_vfxFromPool != null)
			{
				bool returnedSuccessfully = VFXPool.Instance.ReturnToPool(m_vfxPrefab, m_vfxFromPool);

				m_vfxFromPool.autoReturnToPool = true;

				if (!returnedSuccessfully)
				{
					Debug.LogError("Error returning VFX in GetVFXFromPool: " + m_vfxFromPool);
				}
			}
			// Cleared even when the return failed, so the next enable fetches a fresh effect.
			m_vfxFromPool = null;
		}
	}
}
