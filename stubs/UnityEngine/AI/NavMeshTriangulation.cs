// Stand-in for the Unity engine: UnityEngine.AI.NavMeshTriangulation.
namespace UnityEngine.AI
{
    public struct NavMeshTriangulation
    {
        public Vector3[] vertices;
        public int[] indices;
    }
}
