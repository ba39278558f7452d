// Stand-in for the Unity engine: UnityEngine.Canvas.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
    }
}
