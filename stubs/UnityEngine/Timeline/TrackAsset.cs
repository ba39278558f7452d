// Stand-in for the Unity engine: UnityEngine.Timeline.TrackAsset (a list of clips and the mixer that plays them).
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public abstract class TrackAsset : PlayableAsset
    {
        private readonly List<TimelineClip> m_Clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips()
        {
            return m_Clips.ToArray();
        }

        public abstract Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount);
    }
}
