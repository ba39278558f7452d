/*
 * Keeps a snow particle system glued to the exploration camera and plays it while a region is
 * active. Awake starts a polling coroutine on DragonGlobalAccessor.DragonGame rather than on this
 * component, and subscribes to RegionManager's activation events. The coroutine retries every half
 * second until the exploration camera exists. LateUpdate then copies the camera's pose each frame
 * once the transform is known. OnDestroy removes the subscriptions only if the manager still
 * exists.
 */
namespace Sellaren.Dragon
{
    using UnityEngine;

    public class SnowCameraAttacher : MonoBehaviour
    {
        private Transform cameraTransform;

        [SerializeField] private ParticleSystem snow;

        private void Awake()
        {
            DragonGlobalAccessor.DragonGame.StartCoroutine(GetTransform());
            RegionManager.Instance.OnRegionActivated += OnRegionActivated;
            RegionManager.Instance.OnRegionDeactivated += OnRegionDeactivated;
        }

        private void OnDestroy()
        {
            // Some scenes destroy this manager before this object is destroyed and trust me the OnDestroy order is different than one would expect!
            if (RegionManager.Instanced)
            {
                RegionManager.Instance.OnRegionActivated -= OnRegionActivated;
                RegionManager.Instance.OnRegionDeactivated -= OnRegionDeactivated;
            }
        }

        private void LateUpdate()
        {
            if (cameraTransform != null)
            {
                // Copying in LateUpdate picks up any camera movement done in Update this frame.
                transform.position = cameraTransform.position;
                transform.rotation = cameraTransform.rotation;
            }
        }

        private System.Collections.IEnumerator GetTransform()
        {
            // Skips one frame before the first camera lookup.
            yield return null;

            while (cameraTransform == null)
            {
                ExplorationCamera camera = DragonGlobalAccessor.DragonCameraController.GetExplorationCamera();
                if (camera != null)
                {
                    cameraTransform = camera.transform;
                    // Snaps at once so the snow is already in place before the next LateUpdate.
                    transform.position = cameraTransform.position;
                    transform.rotation = cameraTransform.rotation;
                }

                yield return new WaitForSeconds(0.5f);
            }
        }

        private void OnRegionActivated(Region region)
        {
            // Any region activation starts the snow and any deactivation stops it; the region
            // itself is not inspected.
            snow.Play();
        }

        private void OnRegionDeactivated(Region region)
        {
            snow.Stop();
        }
    }
}
