// Stand-in for the Unity engine: UnityEngine.UI.LayoutRebuilder (nothing is laid out, so nothing is rebuilt).
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
