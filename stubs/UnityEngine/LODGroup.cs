// Stand-in for the Unity engine: UnityEngine.LODGroup.
namespace UnityEngine
{
    public class LODGroup : Component
    {
        public bool enabled { get; set; } = true;
    }
}
