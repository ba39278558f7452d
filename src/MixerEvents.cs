/*
 * Passes mixer requests from callers to whatever owns the mixer. Callers raise push, pop and
 * volume requests through these methods, and subscribers to the matching events carry them out.
 * With no subscriber, a request is dropped silently.
 */
using UnityEngine.Audio;

namespace Sellaren
{
    public static class MixerEvents
    {
        /// --------------------------------------------------------------------
        /// general mixer events
        /// --------------------------------------------------------------------
        #region events

        public static event System.Action<AudioMixerSnapshot, float> OnPushSnapshot;

        /// <summary>
        /// Carries only the transition time; the subscriber decides which state to return to.
        /// </summary>
        public static event System.Action<float> OnPopSnapshot;

        public static event System.Action<VolumeTypes, float> OnSetVolume;
        #endregion

        #region methods

        public static void PushMixerSnapshot(AudioMixerSnapshot mixSnapShot, float transTime)
        {
            // Invoking an event that has no handlers would throw NullReferenceException, so each
            // method checks for subscribers first.
            if (null != OnPushSnapshot)
            {
                OnPushSnapshot(mixSnapShot, transTime);
            }
        }

        // pop to original mixer setting
        public static void PopMixerSnapshot(float transTime)
        {
            if (null != OnPopSnapshot)
            {
                OnPopSnapshot(transTime);
            }
        }

        /// <summary>
        /// normalisedValue is forwarded unchanged, with no range check here.
        /// </summary>
        public static void SetVolume(VolumeTypes volumeType, float normalisedValue)
        {
            if (null != OnSetVolume)
            {
                OnSetVolume(volumeType, normalisedValue);
            }
        }

        #endregion
    }
}
