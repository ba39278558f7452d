/*
 * Maps a footstep kind and a surface kind to a numeric footstep event ID. The outer array is
 * indexed by the footstep kind's integer value. Each entry in it then searches its own list of
 * surfaces in order for the ID.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    [CreateAssetMenu(menuName = "Sellaren/Audio/Character Footstep Sounds")]
    public class CharacterFootstepSounds : ScriptableObject
    {
        [System.Serializable]
        private class FootstepData
        {
            public SurfaceType surfaceType;
            public string footstepEvent = string.Empty;
            /// <summary>
            /// The lookup returns only this ID; the event name string beside it is not read here.
            /// </summary>
            public int footstepEventID;
        }

        [System.Serializable]
        private class FootstepSoundWrapper
        {
            [SerializeField]
            private FootstepData[] m_footstepEvents;

            public int GetID(SurfaceType surfaceType)
            {
                // A linear search, so if two entries share a surface type the first one in the
                // array wins.
                for (int i = 0; i < m_footstepEvents.Length; i++)
                {
                    if (m_footstepEvents[i].surfaceType == surfaceType)
                    {
                        return m_footstepEvents[i].footstepEventID;
                    }
                }
                // A surface with no entry yields 0 rather than an error, so callers receive event
                // ID 0.
                return 0;
            }
        }

        [SerializeField]
        private FootstepSoundWrapper[] m_footstepSoundEvents;

        /// <summary>
        /// The enum value is used directly as an array index, so m_footstepSoundEvents needs one
        /// entry per footstep kind in enum order; a value past the end throws
        /// IndexOutOfRangeException.
        /// </summary>
        public int GetFootstepEventID(FootstepEventType footstepType, SurfaceType surfaceType)
        {
            return m_footstepSoundEvents[(int)footstepType].GetID(surfaceType);
        }
    }
}
