/*
 * Passes music control requests to subscribers. Triggers call these methods with a Fabric event
 * ID, and whatever music system subscribes performs the play, stop, reset or component switch.
 * Each method checks for subscribers first, so a request made when none are listening has no
 * effect.
 */
namespace Sellaren
{
    public static class MusicEvents
    {
        #region events

        public static event System.Action<int> OnPlayMusic;

        public static event System.Action<int> OnStopMusic;

        public static event System.Action OnResetMusic;

        /// <summary>
        /// Carries the event ID together with the name of the component to switch to.
        /// </summary>
        public static event System.Action<int, string> OnSwitchMusicComponent;

        #endregion

        #region methods

        public static void PlayMusicEvent(int eventID)
        {
            if (null != OnPlayMusic)
            {
                OnPlayMusic(eventID);
            }
        }

        public static void StopMusicEvent(int eventID)
        {
            if (null != OnStopMusic)
            {
                OnStopMusic(eventID);
            }
        }

        /// <summary>
        /// Takes no ID; it only signals subscribers to reset.
        /// </summary>
        public static void ResetMusicSystem()
        {
            if (null != OnResetMusic)
            {
                OnResetMusic();
            }
        }

        public static void SwitchMusicComponent(int eventID, string  musicComponent)
        {
            if (null != OnSwitchMusicComponent)
            {
                OnSwitchMusicComponent(eventID, musicComponent);
            }
        }
        #endregion
    }
}
