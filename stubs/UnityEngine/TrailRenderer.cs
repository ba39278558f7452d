// Stand-in for the Unity engine: UnityEngine.TrailRenderer.
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        public float widthMultiplier { get; set; } = 1f;
    }
}
