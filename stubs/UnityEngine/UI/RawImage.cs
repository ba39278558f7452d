// Stand-in for the Unity engine: UnityEngine.UI.RawImage.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
    }
}
