// Stand-in for the Unity engine: UnityEngine.Playables.PlayableGraph (holds the table that resolves scene references).
namespace UnityEngine.Playables
{
    public struct PlayableGraph
    {
        private readonly IExposedPropertyTable m_Resolver;

        public IExposedPropertyTable GetResolver()
        {
            return m_Resolver;
        }
    }
}
