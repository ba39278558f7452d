// Stand-in for the Unity engine: UnityEngine.Playables.PlayableGraph (no scene reference table, so nothing resolves).
namespace UnityEngine.Playables
{
    public struct PlayableGraph
    {
        public IExposedPropertyTable GetResolver()
        {
            return null;
        }
    }
}
