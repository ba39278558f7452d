// Stand-in for the Unity engine: UnityEngine.PropertyName.
namespace UnityEngine
{
    public struct PropertyName
    {
    }
}
