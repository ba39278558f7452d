// Stand-in for the Unity engine: UnityEngine.Playables.PlayableGraph (holds the table that resolves scene references).
namespace UnityEngine.Playables
{
    public struct PlayableGraph
    {
        private readonly IExposedPropertyTable m_Resolver;

        private PlayableGraph(IExposedPropertyTable resolver)
        {
            m_Resolver = resolver;
        }

        public static PlayableGraph Create()
        {
            return new PlayableGraph(null);
        }

        // For a host or test: a graph whose exposed references resolve through the given table (a director's role).
        public static PlayableGraph Create(IExposedPropertyTable resolver)
        {
            return new PlayableGraph(resolver);
        }

        public IExposedPropertyTable GetResolver()
        {
            return m_Resolver;
        }
    }
}
