// Stand-in for the Unity engine: UnityEngine.Camera (a perspective projection onto the screen).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public DepthTextureMode depthTextureMode { get; set; }

        // The first enabled camera in an active hierarchy tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.LiveGameObjects)
                {
                    if (!go.activeInHierarchy || !go.CompareTag("MainCamera"))
                    {
                        continue;
                    }
                    foreach (Camera camera in go.GetComponents<Camera>())
                    {
                        if (camera != null && camera.enabled)
                        {
                            return camera;
                        }
                    }
                }
                return null;
            }
        }

        // Screen pixels from the bottom left, z the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float width = Screen.width;
            float height = Screen.height;
            float tanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float depth = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            float x = local.x / (depth * tanHalf * (width / height));
            float y = local.y / (depth * tanHalf);
            return new Vector3((x + 1f) * 0.5f * width, (y + 1f) * 0.5f * height, local.z);
        }
    }
}
