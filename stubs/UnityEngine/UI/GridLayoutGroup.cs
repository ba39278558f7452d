// Stand-in for the Unity engine: UnityEngine.UI.GridLayoutGroup.
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
    }
}
