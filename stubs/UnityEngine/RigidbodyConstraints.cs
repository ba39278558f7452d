// Stand-in for the Unity engine: UnityEngine.RigidbodyConstraints.
namespace UnityEngine
{
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotation = 112,
        FreezeAll = 126
    }
}
