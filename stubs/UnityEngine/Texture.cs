// Stand-in for the Unity engine: UnityEngine.Texture.
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
