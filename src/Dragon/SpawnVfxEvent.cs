/*
 * Takes a VFX instance from the shared pool, moves it to a spawn transform and plays it,
 * optionally parenting it so it follows that transform. Trigger uses the configured transform;
 * subclasses can call Spawn with another one.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Spawns a VFX upon activation.
    /// </summary>
    public class SpawnVfxEvent : TriggerEvent
    {
        [SerializeField]
        protected VFXObject m_vfxPrefab;

        [SerializeField]
        private Transform m_spawnTransform;

        [SerializeField]
        private bool m_attach;

        public override void Trigger(Collider collider, GameObject sender)
        {
            Spawn(m_spawnTransform);
        }

        protected void Spawn(Transform spawnTransform)
        {
            if (m_vfxPrefab != null && spawnTransform != null)
            {
                // Spawn from the pool instead.
                VFXObject spawnedVfx = VFXPool.Instance.GetFromPool(m_vfxPrefab, true);
                if (spawnedVfx != null)
                {
                    // Only the position is copied, so rotation stays as the pool left it. Nothing
                    // spawns if the prefab or the transform is null.
                    spawnedVfx.transform.position = spawnTransform.position;

                    if (m_attach)
                    {
                        spawnedVfx.transform.parent = spawnTransform;
                    }

                    spawnedVfx.Play();
                }
            }
        }
    }
}
