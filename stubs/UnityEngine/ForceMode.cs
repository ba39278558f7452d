// Stand-in for the Unity engine: UnityEngine.ForceMode.
namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse = 1
    }
}
