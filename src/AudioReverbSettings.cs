/*
 * Holds eleven reverb parameters as plain float fields in a ScriptableObject asset, created from
 * the Sellaren/Audio menu. The class has no logic, so whatever reads the asset decides how the
 * values are used.
 */
using UnityEngine;

namespace Sellaren
{
    [CreateAssetMenu(menuName = "Sellaren/Audio/Audio Reverb Settings")]
    public class AudioReverbSettings : ScriptableObject
    {
        public float                room;
        public float                roomHF;
        public float                decayTime;
        public float                decayHF;
        public float                reflections;
        public float                reflectDelay;
        public float                reverb;
        public float                reverbDelay;
        public float                HFRef;
        public float                roomLF;
        public float                LFRef;
    }
}
