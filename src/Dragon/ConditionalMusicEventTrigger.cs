/*
 * Lets music play only once the player's progress shows a given dialogue has been seen. Optionally
 * it also stops allowing music after a second dialogue has been seen.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class ConditionalMusicEventTrigger : MusicEventTrigger
    {
        [SerializeField, HideInInspector]
        private bool m_onlyPlayBetweenDialogues;

        [SerializeField, HideInInspector]
        private string m_playAfterDialogueID = string.Empty;

        [SerializeField, HideInInspector]
        private string m_stopAfterDialogueID = string.Empty;

        /// <summary>
        /// Example with the between flag set: A seen and B unseen gives true, both seen gives
        /// false, and A unseen gives false. A missing PlayerProgress also gives false.
        /// </summary>
        public override bool CanPlayMusic()
        {
            PlayerProgress player = Dragon.DragonGlobalAccessor.PlayerProgress;
            if (player == null)
            {
                return false;
            }

            bool canPlay = player.HaveSeenDialogue(m_playAfterDialogueID);
            if (m_onlyPlayBetweenDialogues && canPlay)
            {
                canPlay = !player.HaveSeenDialogue(m_stopAfterDialogueID);
            }
            return canPlay;
        }
    }
}
