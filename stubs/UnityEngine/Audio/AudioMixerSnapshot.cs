// Stand-in for the Unity engine: UnityEngine.Audio.AudioMixerSnapshot.
namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        // Nothing is heard, so the transition changes nothing.
        public void TransitionTo(float timeToReach)
        {
        }
    }
}
