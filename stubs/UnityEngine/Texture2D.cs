// Stand-in for the Unity engine: UnityEngine.Texture2D.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
    }
}
