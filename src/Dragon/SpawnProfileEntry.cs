using System;

namespace Sellaren.Dragon
{
    /// <summary>
    /// How one spawned AI is set up: its patrol path, whether dialogue drives it, and which loot it
    /// drops instead of its own.
    /// </summary>
    [Serializable]
    public class SpawnProfileEntry
    {
        public WaypointPath path;
        public int waypointID;

        /// <summary>
        /// Spawned for a dialogue, so the AI starts in the Dialog state.
        /// </summary>
        public bool IsdialogueSpawned;

        /// <summary>
        /// Registers the AI as the dialogue participant named below.
        /// </summary>
        public bool dialogueRegistration;
        public string participant;

        public bool overrideLootLibrary;
        public LootSystem.AILootLibrary overrideLibrary;
    }
}
