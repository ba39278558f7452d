// Stand-in for the Unity engine: UnityEngine.Audio.AudioMixer (exposed parameters and snapshots; nothing is heard).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();
        private readonly Dictionary<string, AudioMixerSnapshot> m_Snapshots = new Dictionary<string, AudioMixerSnapshot>();

        public AudioMixerUpdateMode updateMode { get; set; }

        public bool SetFloat(string name, float value)
        {
            m_Parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Parameters.TryGetValue(name, out value);
        }

        // The mixer's snapshot of that name (made on first request, as the asset would hold it).
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            AudioMixerSnapshot snapshot;
            if (!m_Snapshots.TryGetValue(name, out snapshot))
            {
                snapshot = new AudioMixerSnapshot();
                snapshot.name = name;
                m_Snapshots.Add(name, snapshot);
            }
            return snapshot;
        }
    }
}
