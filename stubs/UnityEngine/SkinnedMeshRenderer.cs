// Stand-in for the Unity engine: UnityEngine.SkinnedMeshRenderer (keeps its mesh; nothing is drawn, so blend shape weights are not kept).
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        public void SetBlendShapeWeight(int index, float value)
        {
        }
    }
}
