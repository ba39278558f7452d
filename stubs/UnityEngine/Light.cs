// Stand-in for the Unity engine: UnityEngine.Light.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;

        public int cullingMask { get; set; } = -1;
    }
}
