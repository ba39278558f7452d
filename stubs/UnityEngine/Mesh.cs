// Stand-in for the Unity engine: UnityEngine.Mesh (no vertex or blend shape data is imported).
namespace UnityEngine
{
    public class Mesh : Object
    {
        public int GetBlendShapeIndex(string blendShapeName)
        {
            return -1;
        }
    }
}
