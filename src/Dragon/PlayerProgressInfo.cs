using UnityEngine;

namespace Sellaren.Dragon
{
    // Various info about a player progress save slot
    // Currently, used to show information in the select_file screen
    public class PlayerProgressInfo
    {
        /// <summary>
        /// Filled by PlayerProgressManager.GetSlotInfo, which builds a new instance on every call
        /// rather than reusing one.
        /// </summary>
        public bool isNew; // Is the save slot completely new (not containing any information and not being a valid save file)
        public SceneLoader.Scene currentScene; // Last scene reached by player in save slot
        public int humanExtraHearts; // Player extra heart added by the Dragonstone in the human form, 0 if none
        public DragonStage dragonStage; // Dragon stages reached in the save slot
        public int minutesPlayed; // Number of minutes played in the save slot
    }
}
