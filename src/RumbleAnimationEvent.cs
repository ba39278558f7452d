/*
 * Starts controller rumble from a profile found by its string id, and stops it, through the global
 * input manager.
 */
using UnityEngine;

namespace Sellaren
{
    public class RumbleAnimationEvent : BaseObject
    {
        public RumbleAnimationEvent()
        {

        }
        public void StartRumble(string rumbleProfileID)
        {
            // A null or empty id does nothing; an id that is not in the library is logged together
            // with this object's full name, and no rumble starts.
            if (!string.IsNullOrEmpty(rumbleProfileID))
            {
                var profile = RumbleLibrary.GetProfileFromIdentifier(rumbleProfileID);
                if (profile != null)
                    GlobalAccessor.InputManager.StartRumbleWithProfile(profile);
                else
                {
                    Debug.LogError("RumbleAnimationEvent Vibration profile with name: " + rumbleProfileID + ". NOT IN THE RumbleLibrary. " + fullName);
                }
            }
        }

        public void StopRumble()
        {
            GlobalAccessor.InputManager.StopRumble();
        }
    }
}
