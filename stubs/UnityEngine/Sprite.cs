// Stand-in for the Unity engine: UnityEngine.Sprite (a rectangle of a texture).
namespace UnityEngine
{
    public class Sprite : Object
    {
        // Settable here so that a host or test can give the imported sprite its rectangle.
        public Rect rect { get; set; }
    }
}
