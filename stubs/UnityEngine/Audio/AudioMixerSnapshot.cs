// Stand-in for the Unity engine: UnityEngine.Audio.AudioMixerSnapshot.
namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        private readonly AudioMixer m_Mixer;

        internal AudioMixerSnapshot(AudioMixer mixer)
        {
            m_Mixer = mixer;
        }

        // Makes this the mixer's current snapshot; the fade itself is not heard.
        public void TransitionTo(float timeToReach)
        {
            if (m_Mixer != null)
            {
                m_Mixer.CurrentSnapshot = this;
            }
        }
    }
}
