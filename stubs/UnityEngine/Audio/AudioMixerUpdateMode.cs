// Stand-in for the Unity engine: UnityEngine.Audio.AudioMixerUpdateMode.
namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode
    {
        UnscaledTime = 1
    }
}
