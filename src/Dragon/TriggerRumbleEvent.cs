/*
 * Conditional event that starts a profile-based rumble, starts a simple rumble with fixed
 * intensity and time, or stops rumbling, as chosen by m_type; the profile is looked up by ID once
 * in Start.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class TriggerRumbleEvent : ConditionalEvent
    {
        [SerializeField]
        private RumbleProfileTriggerType m_type;

        [Header("Profile Rumble")]
		[SerializeField]
        [RumbleProfileID]
        private string m_profileID;

        [Header("Simple Rumble")]
		[SerializeField]
        private float m_intensity;

        [SerializeField]
        private float m_time;

        private RumbleProfile m_profile;

        protected override void Start()
        {
            base.Start();

            // An empty ID leaves m_profile null, and the Profile case then reports an error
            // instead of rumbling.
            if (!string.IsNullOrEmpty(m_profileID))
            {
                m_profile = RumbleLibrary.GetProfileFromIdentifier(m_profileID);
            }
        }

        public override void TriggerEvent(Collider collider, GameObject sender)
        {
            base.TriggerEvent(collider, sender);

            switch(m_type)
            {
                case RumbleProfileTriggerType.Profile:
                {
                    if(m_profile != null)
                    {
                        GlobalAccessor.InputManager.StartRumbleWithProfile(m_profile);
                    }
                    else
                    {
                        // The log includes the configured ID and fullName to locate the
                        // misconfigured object.
                        Debug.LogError("Tried to Trigger a Rumble Event with no profile: " +
                            m_profileID + ". gameobject name: " + fullName);
                    }

                    break;
                }
                case RumbleProfileTriggerType.Simple:
                {
                    // Intensity and time are passed unchanged to the input manager.
                    GlobalAccessor.InputManager.StartSimpleRumble(m_intensity, m_time);
                    break;
                }
                case RumbleProfileTriggerType.Stop:
                {
                    GlobalAccessor.InputManager.StopRumble();
                    break;
                }
            }
        }
    }
}
