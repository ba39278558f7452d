/*
 * Manages three player save slots, plus its own stored record holding a first-time flag and
 * achievement progress. The constructor creates one PlayerProgress per slot, each under its own
 * data name, and subscribes to each slot's load event. InitManager passes one user to the manager
 * and to all three slots. LoadAllSlots reads this manager's record first, then slots 0, 1 and 2
 * one after another through nested callbacks, resetting any slot that is missing. A current-slot
 * index decides which slot GetCurrentPlayerProgress returns and which slot the load-event handler
 * inspects.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

namespace Sellaren.Dragon
{
    // Class that manage all the player progress during the game
    [System.Serializable]
    public class PlayerProgressManager : DragonStorable<PlayerProgressManager>
    {
        /// <summary>
        /// Name of this manager's own stored record; the slots are stored separately as
        /// "storageslot0" to "storageslot2".
        /// </summary>
        private const string DATA_NAME = "progressmanager";
        
        /// <summary>
        /// Kept out of the manager's serialized record because each slot saves and loads under its
        /// own data name.
        /// </summary>
        [System.NonSerialized]
        private PlayerProgress[] m_playerProgressSlots; // All the player progress save slots
        private int m_currentPlayerProgressSlot; // Current player progress save slot (-1 if none)

        [UnityEngine.SerializeField]
        public bool isFirstTime = true;

        /// <summary>
        /// Indexed by casting DragonAchievementType to int, so every achievement value must fall in
        /// 0 to MaxAchievements - 1.
        /// </summary>
        [UnityEngine.SerializeField]
        private AchievementData[] m_Achievements = new AchievementData[MaxAchievements];

        /// <summary>
        /// Static initializers run before any instance exists, so this is already 10 when the array
        /// initializer above runs, even though it is declared later.
        /// </summary>
        private static int MaxAchievements = 10;



        // Delegate called when the current save slot has been loaded
        public delegate void LoadSlotCompleteHandler();
        /// <summary>
        /// Raised only when the current slot turns out to be loaded after one of the slots finishes
        /// loading.
        /// </summary>
        public event LoadSlotCompleteHandler OnLoadSlotComplete;

        // Error strings
        private const string LOAD_CORRUPTED_TEXT_ID = "TID_CorruptData_SaveDelete";
        private const string SAVE_CORRUPTED_TEXT_ID = "TID_CorruptData_Progress";
        private const string SAVE_NO_SPACE_TEXT_ID = "TID_SaveSpace_Progress";

        public PlayerProgressManager(StorageManager storageManager, bool corruptedDataDeletionEnabled, SystemDialogManager systemDialogManager = null, DragonStorable<PlayerProgressManager>.DialogParam dialogParam = null) :
            base(DATA_NAME, storageManager, corruptedDataDeletionEnabled, systemDialogManager, dialogParam)
        {
            // The manager's own dialogs get these text ids, while each slot is built with a null
            // dialog param.
            m_dialogParam.loadCorruptedTextId = LOAD_CORRUPTED_TEXT_ID;
            m_dialogParam.saveCorruptedTextId = SAVE_CORRUPTED_TEXT_ID;
            m_dialogParam.saveNoSpaceTextId = SAVE_NO_SPACE_TEXT_ID;
            InitValues();

            // -1 makes GetCurrentPlayerProgress return null until SelectSlot, LoadSlot,
            // LoadAllSlots or InitStorage sets an index.
            m_currentPlayerProgressSlot = -1;
            m_playerProgressSlots = new PlayerProgress[3];

            for (int i = 0; i < 3; ++i)
            {
                string dataName = "storageslot" + i;
                PlayerProgress slot = new PlayerProgress(dataName, storageManager, corruptedDataDeletionEnabled, systemDialogManager, null); // Use default dialog param for player progress
                // All three slots report to one handler, which looks at the current slot rather
                // than at the slot that fired.
                slot.OnLoadComplete += InternalOnLoadSlotComplete;
                m_playerProgressSlots[i] = slot;
            }
        }

        protected override int version
        {
            get {
                return 1;
                }
        }

        public override void Load(Storable<PlayerProgressManager>.LoadComplete onLoadCompleteCallback = null)
        {
            base.Load(onLoadCompleteCallback);
        }

        public void InitStorage()
        {
            // Marks the manager loaded and points at slot 0 without reading anything from storage.
            isLoaded = true;
            m_currentPlayerProgressSlot = 0;

            InitValues();

            for (int i = 0; i < 3; ++i)
            {
                m_playerProgressSlots[i].InitStorage();
            }
        }

        public void SelectSlot(int slotIndex)
        {
            Debug.Log("PlayerProgressManager - Set current slot to " + slotIndex);

            // The index is stored before the array lookup, so an out-of-range value is kept and
            // the next line throws IndexOutOfRangeException.
            m_currentPlayerProgressSlot = slotIndex;

            PlayerProgress playerProgress = m_playerProgressSlots[m_currentPlayerProgressSlot];
            // An unloaded slot stays selected; only an error is logged, and
            // GetCurrentPlayerProgress will return null for it.
            if (!playerProgress.isLoaded)
            {
                Debug.LogError("PlayerProgressManager SelectSlot with not a loaded progress: " + slotIndex);
            }
        }

        public void LoadSlot(int slotIndex, Storable<PlayerProgress>.LoadComplete onLoadCompleteCallback = null)
        {
            UnityEngine.Debug.Log("PlayerProgressManager - Load slot " + slotIndex);

            // Set before Load starts so that InternalOnLoadSlotComplete, which checks the current
            // slot, sees this slot when its load event fires.
            m_currentPlayerProgressSlot = slotIndex;
            PlayerProgress playerProgress = m_playerProgressSlots[m_currentPlayerProgressSlot];
            playerProgress.Load(onLoadCompleteCallback);
        }

        public void LoadAllSlots(Storable<PlayerProgress>.LoadComplete onLoadCompleteCallback = null)
        {
            // The whole chain below runs with slot 0 as current, so load events from slots 1 and 2
            // are checked against slot 0.
            m_currentPlayerProgressSlot = 0;
            Load((resultProgressManager) => 
            {
                // Only LoadError, LoadNotFound and Loaded are handled; for any other result type
                // the caller's callback is never invoked.
                if (resultProgressManager.type == StorageResult.Type.LoadError)
                {
                    // A corrupt manager record is deleted first, then every slot is reset, and the
                    // caller still receives LoadError.
                    m_storageManager.Delete (m_user, m_dataName, (deleteRes) => {
                        Debug.LogError ("LoadAllSlots PlayerProgressManager load failed with result: " + resultProgressManager.type + " " + resultProgressManager.info);
                        ResetAllSlots ((result) => {
                            if (onLoadCompleteCallback != null)
                            {
                                onLoadCompleteCallback(new StorageResult (StorageResult.Type.LoadError, "Load error on manager all slots"));
                            }

                        });
                    });					
                }
                else if(resultProgressManager.type == StorageResult.Type.LoadNotFound)
                {
							// Save file doesn't exist, create one to avoid the warning at start-up and set new game to true...
							ResetAllSlots((result) => 
		      {
                            // Runs after ResetAllSlots finishes; a missing manager record counts
                            // as a successful first start and is reported as Loaded.
                            UnityEngine.Debug.Log("LoadAllSlots PlayerProgressManager load no file with result: " + resultProgressManager.type + " " + resultProgressManager.info);
                            if (onLoadCompleteCallback != null)
                            {
                                onLoadCompleteCallback(new StorageResult (StorageResult.Type.Loaded, "Loaded all slots, no save file"));
                            }

                        });			
				}
                else if (resultProgressManager.type == StorageResult.Type.Loaded)
                {
                    // Slot 0 is read only after the manager record loaded successfully; a slot
                    // that is not found is reset so it starts as an empty slot.
                    m_playerProgressSlots[0].Load((resultProgress) => 
                    {
                        if (resultProgress.type == StorageResult.Type.LoadError)
                        {
                            m_storageManager.Delete (m_user, m_playerProgressSlots[0].DataName, (deleteRes) => {
                                m_playerProgressSlots[0].Reset (null);
                                Debug.LogError ("LoadAllSlots PlayerProgress 0 load failed with result: " + resultProgress.type + " " + resultProgress.info);
                            });
                        }
                        else if(resultProgress.type == StorageResult.Type.LoadNotFound)
                        {
                            m_playerProgressSlots[0].Reset (null);
                            UnityEngine.Debug.Log("LoadAllSlots PlayerProgress 0 load not found with result: " + resultProgress.type + " " + resultProgress.info);
                        }

                        // Slot 1 starts loading only inside slot 0's callback, so the three slot
                        // loads never overlap.
                        m_playerProgressSlots[1].Load((resultProgress1) =>
                        {
                            if (resultProgress1.type == StorageResult.Type.LoadError)
                            {
                                m_storageManager.Delete (m_user, m_playerProgressSlots[1].DataName, (deleteRes) => {
                                    m_playerProgressSlots[1].Reset (null);
                                    Debug.LogError ("LoadAllSlots PlayerProgress 1 load failed with result: " + resultProgress1.type + " " + resultProgress1.info);

                                });
                            }
                            else if(resultProgress1.type == StorageResult.Type.LoadNotFound)
                            {
                                m_playerProgressSlots[1].Reset (null);
                                Debug.Log ("LoadAllSlots PlayerProgress 1 load not found with result: " + resultProgress1.type + " " + resultProgress1.info);
                            }

                            m_playerProgressSlots[2].Load((resultProgress2) =>
                            {
                                if (resultProgress2.type == StorageResult.Type.LoadError)
                                {
                                    m_storageManager.Delete (m_user, m_playerProgressSlots[2].DataName, (deleteRes) => {
                                        m_playerProgressSlots[2].Reset (null);
                                        Debug.LogError ("LoadAllSlots PlayerProgress 2 load failed with result: " + resultProgress2.type + " " + resultProgress2.info);
                                    });
                                }
                                else if (resultProgress2.type == StorageResult.Type.LoadNotFound)
                                {
                                    m_playerProgressSlots[2].Reset (null);
                                    Debug.Log ("LoadAllSlots PlayerProgress 2 Not found failed with result: " + resultProgress2.type + " " + resultProgress2.info);
                                }


                                // Reports Loaded whatever each slot's own outcome was, so callers
                                // must check each slot's state themselves.
                                if (onLoadCompleteCallback != null)
                                {
                                    onLoadCompleteCallback(new StorageResult (StorageResult.Type.Loaded, "Loaded all slots"));
                                }

                            });
                        });
                    });
                }
            }
            );
        }

        public override void LoadDefault(Storable<PlayerProgressManager>.LoadComplete onLoadCompleteCallback = null)
        {
            InitValues();
            base.LoadDefault(onLoadCompleteCallback);
        }

        public override void Save(Storable<PlayerProgressManager>.SaveComplete onSaveComplete = null)
        {
            // Every save made through this override clears the first-time flag before the record
            // is written.
            isFirstTime = false;
            base.Save(onSaveComplete);
        }

        public void SaveAll(Storable<PlayerProgressManager>.SaveComplete onSaveComplete = null)
        {
            // Saves slot 0, then 1, then 2, ignoring each result, and writes the manager last
            // through the overriding Save so isFirstTime is stored as false.
            m_playerProgressSlots[0].Save((result) =>
            {                
                m_playerProgressSlots[1].Save((result1) =>
                {
                    m_playerProgressSlots[2].Save((result2) =>
                    {

                        Save(onSaveComplete);
                    });
                });
            });
        }

        public void DeleteSlot(int slotIndex, Storable<PlayerProgress>.SaveComplete onSaveComplete = null)
        {
            // The index is not range-checked; the callback is handed straight to the slot's Reset.
            m_playerProgressSlots[slotIndex].Reset(onSaveComplete);
        }

        public PlayerProgress GetCurrentPlayerProgress()
        {
            // Returns null when no slot is chosen, when the index is outside the array, or when
            // the chosen slot has not loaded.
            if (m_currentPlayerProgressSlot >= 0 && m_currentPlayerProgressSlot < m_playerProgressSlots.Length && m_playerProgressSlots[m_currentPlayerProgressSlot].isLoaded)
            {
                return m_playerProgressSlots[m_currentPlayerProgressSlot];
            }

            return null;
        }

        public int GetCurrentPlayerSlot()
        {
            return m_currentPlayerProgressSlot;
        }
        
        public PlayerProgressInfo GetSlotInfo(int slotIndex)
        {
			// Reads the slot without checking isLoaded, so the select screen can show it whatever
			// state the slot is in.
			PlayerProgressInfo info =
                new PlayerProgressInfo()
                {
                    currentScene = m_playerProgressSlots[slotIndex].GetLastCheckpointScene(),
                    isNew = m_playerProgressSlots[slotIndex].newGame,
                    humanExtraHearts =  m_playerProgressSlots[slotIndex].GetHumanExtraHearts(),
				    dragonStage = m_playerProgressSlots[slotIndex].GetCurrentDragonStage(),
				    minutesPlayed = m_playerProgressSlots[slotIndex].minutesPlayed,
                };

            return info;
        }

    public PlayerProgress[] EditorGetAllPlayerProgress()
        {
            // Returns the manager's own array, not a copy, so replacing an element changes the
            // manager's slots.
            return m_playerProgressSlots;
        }
        
        public bool IsLoadedAndReady()
        {
            PlayerProgress playerProgress = DragonGlobalAccessor.PlayerProgress;
            // True only when the global accessor yields a loaded progress and this manager's
            // record is loaded too.
            return playerProgress != null && playerProgress.isLoaded && isLoaded;
        }

        public PlayerProgress GetFirstSlot()
        {
            return m_playerProgressSlots[0];
        }

        public void ResetAllSlots(Storable<PlayerProgress>.SaveComplete onSaveComplete = null)
        {
            // InitValues sets isFirstTime to true, and base.Save skips this class's Save override,
            // so the stored record keeps true; the slots are reset in order, and only the last one
            // receives the caller's callback.
            InitValues();
            base.Save((resultManager) =>
            {            
                m_playerProgressSlots[0].Reset((result) =>
                {
                    m_playerProgressSlots[1].Reset((result1) =>
                    {
                        m_playerProgressSlots[2].Reset(onSaveComplete);
                    });
                });
            });            
        }

        public void ResetAndUnloadAllSlots()
        {
            // Clears the in-memory state only; nothing is written to storage.
            isLoaded = false;
            InitValues();

            for (int i = 0; i < 3; ++i)
            {
                m_playerProgressSlots[i].InitSlot();
            }
        }

        public override void Dispose()
        {
            for (int i = 0; i < 3; ++i)
            {
                // The handler is detached before each slot is disposed so that no load event can
                // reach it during teardown.
                m_playerProgressSlots[i].OnLoadComplete -= InternalOnLoadSlotComplete;
                m_playerProgressSlots[i].Dispose();
            }

            base.Dispose();
        }

        private void InternalOnLoadSlotComplete()
        {
            // Uses the current index instead of the sender, so the result depends on which slot
            // was selected when the load began.
            PlayerProgress playerProgress = GetCurrentPlayerProgress();
            if (playerProgress != null)
            {
                if (playerProgress.isLoaded)
                {
                    if (OnLoadSlotComplete != null)
                    {
                        OnLoadSlotComplete();
                    }
                }
                else
                {
                    Debug.LogError("Slot loading failed, not loaded");
                }
            }
            else
            {
                Debug.LogError("Slot loading failed, no player progress");
            }
        }

        private void InitValues()
        {
            
            // Runs on construction, InitStorage, LoadDefault, ResetAllSlots and
            // ResetAndUnloadAllSlots, each time reinitializing all achievements by index.
            isFirstTime = true;
            InitAchievements();
        }

        public void InitManager(User user)
        {
            // Initializes the manager and all three slots with the same user.
            Init(user);
            for (int i = 0; i < 3; ++i)
            {
                m_playerProgressSlots[i].Init(user);
            }
        }

        private void InitAchievements()
        {
            
            for (int i = 0; i < MaxAchievements; i++)
            {
                m_Achievements[i].Init(i);                
            }
        }

        internal AchievementData GetAchievementData(DragonAchievementType achievement)
        {

            return m_Achievements[(int)achievement];
        }

        internal void AchievementAddAmount(DragonAchievementType achievement, int amount)
        {
            if (m_Achievements[(int) achievement].Status != AchievementStatus.Complete)
            {
                // Example: a current value of 8 plus 5 gives 13, and with a complete value of 10
                // the next line clamps it to 10.
                m_Achievements[(int)achievement].CurrentValue += amount;
                int completeValue = DragonGlobalAccessor.AchievementManager.GetCompleteValue(achievement);
                m_Achievements[(int)achievement].CurrentValue = Math.Min(m_Achievements[(int)achievement].CurrentValue, completeValue);
                // The status becomes PartialCompletion even when the clamp reaches the complete
                // value; only SetAchievementComplete sets Complete, after which further amounts
                // are ignored.
                m_Achievements[(int)achievement].Status = AchievementStatus.PartialCompletion;
                // Each accepted increment triggers a full save of the manager record.
                Save(null);
            }
        }

        internal static int GetMaxAchievements()
        {
            return MaxAchievements;
        }

        internal void SetAchievementComplete(DragonAchievementType achievement)
        {
            // Changes only the status and leaves CurrentValue as it is.
            m_Achievements[(int)achievement].Status = AchievementStatus.Complete;
            Save(null);
        }

        protected override void UpdateFromOldSavedVersion(int oldSavedVersion)
        {
            base.UpdateFromOldSavedVersion(oldSavedVersion);

            for (int i = 0; i < 3; ++i)
            {
                // Each slot receives the manager's old saved version, so the slots are upgraded
                // together with the manager record.
                m_playerProgressSlots[i].ManagerUpdateFromOldSavedVersion(oldSavedVersion);
            }
        }

    }
}
