// Stand-in for the Unity engine: UnityEngine.Sprite (a rectangle of a texture).
namespace UnityEngine
{
    public class Sprite : Object
    {
        private Rect m_Rect;

        public Rect rect
        {
            get { return m_Rect; }
        }
    }
}
