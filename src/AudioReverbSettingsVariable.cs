/*
 * Declares an inspector-creatable shared AudioReverbSettings variable asset and a serializable
 * reference that picks between it and a constant.
 */
using UnityEngine;

namespace Sellaren
{
    [CreateAssetMenu(menuName = "Sellaren/Scriptable Variables/Audio/Audio Reverb Settings")]
    public class AudioReverbSettingsVariable : ScriptableVariable<AudioReverbSettings> { }

    [System.Serializable]
    public class AudioReverbSettingsReference : ScriptableReference<AudioReverbSettings, AudioReverbSettingsVariable> { }
}
