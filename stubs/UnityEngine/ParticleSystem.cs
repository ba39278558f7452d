// Stand-in for the Unity engine: UnityEngine.ParticleSystem (a looping system of Unity's default 5 s that plays until stopped; nothing is emitted).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool m_IsPlaying;

        public bool isPlaying
        {
            get { return m_IsPlaying; }
        }

        public MainModule main
        {
            get { return new MainModule(); }
        }

        public void Play()
        {
            m_IsPlaying = true;
        }

        public void Stop()
        {
            m_IsPlaying = false;
        }

        public struct MainModule
        {
            public bool loop
            {
                get { return true; }
            }

            public float duration
            {
                get { return 5f; }
            }
        }
    }
}
