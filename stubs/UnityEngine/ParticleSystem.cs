// Stand-in for the Unity engine: UnityEngine.ParticleSystem (plays for its duration; nothing is emitted).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool m_Loop = true;
        private float m_Duration = 5f;
        private bool m_IsPlaying;
        private float m_Time;

        public bool isPlaying
        {
            get { return m_IsPlaying; }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public void Play()
        {
            if (!m_IsPlaying)
            {
                m_Time = 0f;
            }
            m_IsPlaying = true;
        }

        public void Stop()
        {
            m_IsPlaying = false;
        }

        internal static void AdvanceAll(float deltaTime)
        {
            foreach (GameObject go in GameObject.LiveGameObjects)
            {
                foreach (ParticleSystem system in go.GetComponents<ParticleSystem>())
                {
                    if (system != null && system.m_IsPlaying && go.activeInHierarchy)
                    {
                        system.m_Time += deltaTime;
                        if (!system.m_Loop && system.m_Time >= system.m_Duration)
                        {
                            system.m_IsPlaying = false;
                        }
                    }
                }
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool loop
            {
                get { return m_System.m_Loop; }
                set { m_System.m_Loop = value; }
            }

            public float duration
            {
                get { return m_System.m_Duration; }
                set { m_System.m_Duration = value; }
            }
        }
    }
}
