// Stand-in for the Unity engine: UnityEngine.KeyCode (a key of a keyboard or mouse; Rewired keyboard element ids are cast to it).
namespace UnityEngine
{
    public enum KeyCode
    {
    }
}
