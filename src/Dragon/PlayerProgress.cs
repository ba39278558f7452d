/*
 * Holds one save slot's player progress, from spawn checkpoint, inventory and resources to terror
 * mail, story objective, chests, regions, dialogues and freed dragons, and persists it through the
 * DragonStorable base. Mutators update fields and raise matching events; some call Save and others
 * leave saving to the caller. Items used since the last checkpoint are tallied in a buffer that
 * SetCheckpoint and SaveSkyHubEnter clear after saving and that GameOver adds back to the items.
 * Several setters report achievements through DragonGlobalAccessor when counts reach thresholds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	[System.Serializable]
	public class PlayerProgress : DragonStorable<PlayerProgress> {
		/// <summary>
		/// Listeners receive the resource's new total and the signed change that produced it;
		/// spending passes a negative change.
		/// </summary>
		public delegate void ResourcesChanged(LootSystem.ResourceType type, int resourceTotal, int resourceChange);
		public delegate void AcquiredSpecialWeaponCraftable(PlayerWeaponType type);
		public delegate void AirstrikeAquired(AirstrikeType type);
		public delegate void DragonStageChanged(DragonStage stage);
		public delegate void UnlockedHearts(int quantity);
		public delegate void ItemAdded(ItemType itemType, int quantity);
		public delegate void OnPlayerProgressReloadedHandler();
		public delegate void WeaponLevelChanged(PlayerWeaponType weaponType, int level);
		public delegate void EquipedWeaponChanged(PlayerWeaponType weaponType);
		public delegate void ObjectiveCompletedDelegate(ObjectiveCompleted objective);

		/// <summary>
		/// Values are ordered by story progress and compared with &lt; and &gt;=, and are also cast
		/// to int to index m_skyHubObjectiveScene and to build objective text IDs, so new entries
		/// must go in story order and that array must stay in step.
		/// </summary>
		public enum ObjectiveCompleted {
			None,
			Tutorial,
			HavenholmeExploration,
			HavenholmeDungeon,
			HavenholmeDungeonAndBoss,
			HavenholmeCampsiteFirstReturn,
			ValkasMountainFlight,
			ValkasMountainExploration,
			ValkasMountainDungeon,
			ValkasMountainDungeonAndBoss,
			HavenholmeCampsiteSecondReturn,
			BloodBriarFlight,
			BloodBriarExploration,
			BloodBriarDungeon,
			BloodBriarDungeonBoss1,
			BloodBriarDungeonAndBosses,
			HavenholmeCampsiteFinalDialogue
		}

		/// <summary>
		/// Text IDs that the constructor copies into the base dialog parameters for the
		/// load-corrupted, save-corrupted and out-of-space messages.
		/// </summary>
		private const string LOAD_CORRUPTED_TEXT_ID = "TID_CorruptData_SaveDelete";
        private const string SAVE_CORRUPTED_TEXT_ID = "TID_CorruptData_Progress";
        private const string SAVE_NO_SPACE_TEXT_ID 	= "TID_SaveSpace_Progress";

		/// <summary>
		/// Whole minutes accumulated by Save from m_startTime; the leftover seconds stay in
		/// m_startTime for the next save.
		/// </summary>
		[SerializeField] public int minutesPlayed;

		/// <summary>
		/// Raised by GameOver after the used items have been restored and saved.
		/// </summary>
		public event OnPlayerProgressReloadedHandler OnPlayerProgressReloaded;

		// Spawn Info
		[Header("Spawn Info")]
		[SerializeField] private SceneLoader.Scene playerLastCheckpointScene;
		/// <summary>
		/// SetCheckpoint copies the checkpoint scene into this field, but SaveSkyHubEnter leaves it
		/// alone, so it keeps the last land scene while the player is in the SkyHub.
		/// </summary>
		[SerializeField] private SceneLoader.Scene playerLastLandCheckpointScene;
		[SerializeField] private string playerLastCheckpointID;
		[SerializeField] private bool playerLastCheckpointSet;
		/// <summary>
		/// InitValues and ResetOnlyLastCheckpoint set this to -1 and isRegionLinkAnchorA to false.
		/// </summary>
		public int regionLinkIndex;
		public bool isRegionLinkAnchorA;

		[Space] public const int NUMBER_OF_WEAPONS 	= 3;
		public const int MAX_WEAPON_LEVEL 			= 3;
		public const int NUMBER_OF_SHIELDS 			= 3;
		public const int NUMBER_OF_ARMOURS 			= 4;
		public const int NUMBER_OF_AIRSTRIKES 		= 6;
		public const int NUMBER_OF_ITEMS 			= 6;
		public const int NUMBER_OF_RESOURCES 		= 6;

		// Inventory
		[Header("Inventory")]
		[SerializeField] private int axeLevel;
		[SerializeField] private int hammerLevel;
		[SerializeField] private int swordLevel;
		/// <summary>
		/// Counts of each item used since the last checkpoint or game over; UseItem fills it and
		/// TransferBuffer adds it back. It is not marked for serialization, and RefreshBuffers
		/// replaces it with zeros.
		/// </summary>
		private int[] itemsBuffer = new int[NUMBER_OF_ITEMS];
		/// <summary>
		/// Indexed by the weapon type cast to int, so those values must stay below
		/// NUMBER_OF_WEAPONS.
		/// </summary>
		[SerializeField] private bool[] acquiredSpecialItem = new bool[NUMBER_OF_WEAPONS];
		[SerializeField] [HideInInspector] private bool[] shieldsUnlocked = new bool[NUMBER_OF_SHIELDS];
		[SerializeField] [HideInInspector] private bool[] armoursUnlocked = new bool[NUMBER_OF_ARMOURS];
		/// <summary>
		/// Sized by NUMBER_OF_ARMOURS like armoursUnlocked; InitInventory unlocks index 0 of both.
		/// </summary>
		[SerializeField] [HideInInspector] private bool[] headgearsUnlocked = new bool[NUMBER_OF_ARMOURS];
		[SerializeField] private bool[] airstrikesUnlocked = new bool[NUMBER_OF_AIRSTRIKES];
		/// <summary>
		/// Three airstrike slots, read by GetEquippedAirstrike and written by EquipAirstrike, all
		/// empty by default.
		/// </summary>
		[SerializeField] private AirstrikeType[] equippedAirstrikes = new AirstrikeType[NUMBER_OF_WEAPONS]{AirstrikeType.None, AirstrikeType.None, AirstrikeType.None};
		/// <summary>
		/// Per-item counts where -1 marks an item never acquired and 0 one acquired but used up;
		/// InitInventory fills every entry with -1.
		/// </summary>
		[SerializeField] private int[] items = new int[NUMBER_OF_ITEMS];
		/// <summary>
		/// Extra hearts, kept between 0 and PlayerHeartsDisplay.MAX_NUMBER_OF_HEARTS by
		/// UnlockHearts.
		/// </summary>
		[SerializeField] private int additionalHearts = 0;
		[SerializeField] public InventoryLoadout savedLoadout;

		/// <summary>
		/// The equipment selection remembered in the slot; InitInventory replaces it with these
		/// defaults, and each SetCurrent method writes a single field.
		/// </summary>
		[Serializable] public class InventoryLoadout {
			public ArmourType armour;
            public HeadgearType headgear;
            public PlayerWeaponType weapon = PlayerWeaponType.NoWeapon;
            public ShieldType shield = ShieldType.NoShield;
            public DragonElementType dragonAttackStats = DragonElementType.Ice;
		}

		// Terror Mail
		private const int NUMBER_OF_TERROR_MAILS = 12;
		[Header("TerrorMail")]
		[SerializeField] private bool[] terrorMailsFound = new bool[NUMBER_OF_TERROR_MAILS];
		[SerializeField] private bool[] terrorMailsOpened = new bool[NUMBER_OF_TERROR_MAILS];

		/// <summary>
		/// Not serialized, so it starts false on each run and is never written to the slot.
		/// </summary>
		[System.NonSerialized]
		public bool debugShowAllMap;

		/// <summary>
		/// Save format version given to the base; ManagerUpdateFromOldSavedVersion forwards an
		/// older version number to UpdateFromOldSavedVersion.
		/// </summary>
		protected override int version { get { return 1; } }

		[Space]
		// Progress
		[Header("Progress")]
		[SerializeField] private DragonStage m_currentDragonStage = DragonStage.Baby;
		/// <summary>
		/// Only moves forward through SetLastObjectiveCompleted; once it reaches
		/// BloodBriarDungeonAndBosses, Save stops writing.
		/// </summary>
		[SerializeField] private ObjectiveCompleted m_lastObjectiveCompleted = ObjectiveCompleted.None;

		/// <summary>
		/// Time.time at which unsaved play time began, or -1 while nothing is being counted.
		/// StartPlayTime sets it, and Save advances it by the minutes it banks.
		/// </summary>
		private float m_startTime;

		// Resources
		[Space]
		[Header("Resources")]
		[SerializeField] private int[] resources = new int[NUMBER_OF_RESOURCES];

		/// <summary>
		/// The text IDs are set before InitValues, which resets the fields so a new instance starts
		/// as an empty new game.
		/// </summary>
		public PlayerProgress(string slotName, StorageManager storageManager, bool corruptedDataDeletionEnabled, SystemDialogManager systemDialogManager = null, DialogParam dialogParam = null) : base(slotName, storageManager, corruptedDataDeletionEnabled, systemDialogManager, dialogParam) {
			m_dialogParam.loadCorruptedTextId = LOAD_CORRUPTED_TEXT_ID;
            m_dialogParam.saveCorruptedTextId = SAVE_CORRUPTED_TEXT_ID;
            m_dialogParam.saveNoSpaceTextId = SAVE_NO_SPACE_TEXT_ID;
			InitValues();
		}

		/// <summary>
		/// Replaces the buffer rather than zeroing it, which discards any uses not yet transferred.
		/// </summary>
		public void RefreshBuffers() {
			itemsBuffer = new int[NUMBER_OF_ITEMS];
		}
		/// <summary>
		/// Adds each buffered use back into items and saves, undoing item use since the buffer was
		/// last cleared. It does not clear the buffer, so calling it twice without RefreshBuffers
		/// restores the uses twice.
		/// </summary>
		public void TransferBuffer()
		{
			for (int i = 0; i < items.Length; i++) {
				items[i] += itemsBuffer[i];
			} Save();
		}
		/// <summary>
		/// Restores items used since the last checkpoint, saves, clears the buffer and only then
		/// raises OnPlayerProgressReloaded, so listeners see the restored counts.
		/// </summary>
		public void GameOver()
		{
			TransferBuffer();
			RefreshBuffers();
			if (OnPlayerProgressReloaded != null) {
				OnPlayerProgressReloaded();
			}
		}

		/// <summary>
		/// True until SetCheckpoint or SaveSkyHubEnter sets the checkpoint flag, and true again
		/// after InitValues or ResetOnlyLastCheckpoint.
		/// </summary>
		public bool newGame {
			get {return !playerLastCheckpointSet;}
		}

		public event ResourcesChanged OnResourcesChanged;
		public event UnlockedHearts OnUnlockedHearts;
		public event DragonStageChanged OnDragonStageChanged;
		public event ItemAdded OnItemAdded;
		public event AcquiredSpecialWeaponCraftable OnAcquiredSpecialWeaponCraftable;
		public event AirstrikeAquired OnAirstrikeAquired;
		public event WeaponLevelChanged OnWeaponLevelChanged;
		public event EquipedWeaponChanged OnEquippedWeaponChanged;
		public event ObjectiveCompletedDelegate OnObjectiveCompleted;

		// Dialogues
		[Header("Dialogues")]
		[SerializeField] private List<string> m_dialoguesSeen = new List<string>();
		[SerializeField] private bool[] m_weaponUpgradeDialogueTriggered = new bool[6];

		// Chests
		[Space]
		[Header("Chests Opened")]
		[SerializeField] private List<ChestStorage> openedChests = new List<ChestStorage>();

		// MapRegion
		[Space]
		[Header("Regions Visited")]
		[SerializeField] private List<MapRegionStorage> visitedRegions = new List<MapRegionStorage>();

		/// <summary>
		/// Objective marker scenes indexed by the last completed objective, with one entry for each
		/// of the 17 ObjectiveCompleted values. For example, HavenholmeCampsiteFirstReturn (5)
		/// points to ValkasMountain_Exploration.
		/// </summary>
		[System.NonSerialized]
		public SceneLoader.Scene[] m_skyHubObjectiveScene = {
			SceneLoader.Scene.Havenholm_Exploration,
			SceneLoader.Scene.Havenholm_Exploration,
			SceneLoader.Scene.Havenholm_Exploration,
			SceneLoader.Scene.Havenholm_Exploration,
			SceneLoader.Scene.Havenholm_Exploration,
			SceneLoader.Scene.ValkasMountain_Exploration,
			SceneLoader.Scene.ValkasMountain_Exploration,
			SceneLoader.Scene.ValkasMountain_Exploration,
			SceneLoader.Scene.ValkasMountain_Exploration,
			SceneLoader.Scene.Havenholm_Exploration,
			SceneLoader.Scene.BloodBriar_Exploration,
			SceneLoader.Scene.BloodBriar_Exploration,
			SceneLoader.Scene.BloodBriar_Exploration,
			SceneLoader.Scene.BloodBriar_Exploration,
			SceneLoader.Scene.BloodBriar_Exploration,
			SceneLoader.Scene.Havenholm_Exploration,
			SceneLoader.Scene.Havenholm_Exploration

		};

		// Freed Dragons
		[Header("Freed Dragons")]
		[SerializeField] private List<FreedDragons> freedDragons = new List<FreedDragons>();

		public override void Load(Storable<PlayerProgress>.LoadComplete onLoadCompleteCallback = null)
		{
			base.Load (onLoadCompleteCallback);
		}

		public override void Save(Storable<PlayerProgress>.SaveComplete onSaveComplete = null)
		{
			// Once the last objective is BloodBriarDungeonAndBosses or later, including the final
			// value, nothing is saved, no play time is banked and the autosave animation is
			// skipped.
			if(m_lastObjectiveCompleted >= PlayerProgress.ObjectiveCompleted.BloodBriarDungeonAndBosses)
			{
				return;
			}
			// Banks whole minutes only. With m_startTime 10 and Time.time 160, 150 seconds gives
			// 2.5, so minutesPlayed grows by 2 and m_startTime moves to 130, carrying the 30
			// seconds over.
			if(m_startTime != -1)
			{
				float timeInMinutes = (Time.time - m_startTime) / 60f;
				minutesPlayed += (int)timeInMinutes;
				m_startTime += (int)timeInMinutes * 60f;
			}

			base.Save(onSaveComplete);

            //INFORM THE AUTOSAVE TO START THE SPINNING THING ANIMATION
            if (Singleton<AutosaveUIManager>.HasInstance)
            {
                Singleton<AutosaveUIManager>.Instance.ActivateAutosaveAnim();
            }
		}

		/// <summary>
		/// Until this runs after InitValues, m_startTime is -1 and Save adds no play time.
		/// </summary>
		public void StartPlayTime()
		{
			m_startTime = Time.time;
		}

		public int GetHumanExtraHearts()
		{
			return additionalHearts;
		}

		public void ManagerUpdateFromOldSavedVersion(int oldSavedVersion) {
			UpdateFromOldSavedVersion(oldSavedVersion);
		}
		
		/// <summary>
		/// Puts the progress back into a new-game state without saving; Reset saves afterwards. The
		/// region link index returns to -1, and play-time counting stops until StartPlayTime is
		/// called.
		/// </summary>
		public void InitValues() {
			playerLastCheckpointScene = SceneLoader.Scene.Frontend;
			playerLastLandCheckpointScene = SceneLoader.Scene.Havenholm_Exploration;
			playerLastCheckpointID = string.Empty;
			playerLastCheckpointSet = false;
			resources = new int[NUMBER_OF_RESOURCES];
			terrorMailsFound = new bool[NUMBER_OF_TERROR_MAILS];
			terrorMailsOpened = new bool[NUMBER_OF_TERROR_MAILS];
			m_currentDragonStage = DragonStage.Baby;
			m_lastObjectiveCompleted = ObjectiveCompleted.None;
			isRegionLinkAnchorA = false;
			regionLinkIndex = -1;
			InitInventory();
			openedChests.Clear();
			visitedRegions.Clear();
			m_dialoguesSeen.Clear();
			freedDragons.Clear();
			additionalHearts = 0;
			minutesPlayed = 0;
			m_startTime = -1;
			m_weaponUpgradeDialogueTriggered = new bool[6];
			RefreshBuffers();
		}

		/// <summary>
		/// Items start at -1 (never acquired) rather than 0. The first armour and headgear are the
		/// only equipment unlocked at the start.
		/// </summary>
		private void InitInventory()
		{
			axeLevel = 0;
			hammerLevel = 0;
			swordLevel = 0;

			shieldsUnlocked = new bool[NUMBER_OF_SHIELDS];
            armoursUnlocked = new bool[NUMBER_OF_ARMOURS];
            headgearsUnlocked = new bool[NUMBER_OF_ARMOURS];
            airstrikesUnlocked = new bool[NUMBER_OF_AIRSTRIKES];
            items = new int[NUMBER_OF_ITEMS];
            for (int i = 0; i < NUMBER_OF_ITEMS; i++)
            {
                items[i] = -1;
            }
            equippedAirstrikes = new AirstrikeType[NUMBER_OF_WEAPONS] { AirstrikeType.None, AirstrikeType.None, AirstrikeType.None };
			acquiredSpecialItem = new bool[NUMBER_OF_WEAPONS];
			savedLoadout = new InventoryLoadout();

			armoursUnlocked[0] = true;
			headgearsUnlocked[0] = true;
		}

		/// <summary>
		/// Unlike InitValues alone, this also writes the blank state to the slot.
		/// </summary>
		public void Reset(Storable<PlayerProgress>.SaveComplete onSaveComplete = null) {
			InitValues();
			Save(onSaveComplete);
		}

		/// <summary>
		/// Resets the fields first so the base default load works from a blank state.
		/// </summary>
		public override void LoadDefault(Storable<PlayerProgress>.LoadComplete onLoadCompleteCallback = null)
		{
			InitValues();
			base.LoadDefault(onLoadCompleteCallback);
		}

		/// <summary>
		/// InitSlot and InitStorage both reset the fields and differ only in the inherited isLoaded
		/// flag they set.
		/// </summary>
		public void InitSlot()
		{
			isLoaded = false;
			InitValues();
		}

		public void InitStorage()
		{
			isLoaded = true;
			InitValues();
		}

		/// <summary>
		/// Clears only spawn information, keeping inventory and story progress, and does not save.
		/// </summary>
		public void ResetOnlyLastCheckpoint()
		{
			playerLastCheckpointSet = false;
			playerLastCheckpointID = string.Empty;
			playerLastCheckpointScene = SceneLoader.Scene.Frontend;
			playerLastLandCheckpointScene = SceneLoader.Scene.Havenholm_Exploration;
			regionLinkIndex = -1;
			isRegionLinkAnchorA = false;
		}

		public bool IsCheckpointSet() {
			return playerLastCheckpointSet;
		}

		/// <summary>
		/// Records the checkpoint, mirrors its scene into the land checkpoint and saves. It then
		/// clears the item-use buffer, so GameOver no longer restores items used before this point.
		/// </summary>
		public void SetCheckpoint(SceneLoader.Scene scene, string checkpoinID) {
			playerLastCheckpointSet = true;
			playerLastCheckpointScene = scene;
			playerLastCheckpointID = checkpoinID;
			playerLastLandCheckpointScene = playerLastCheckpointScene;
			Save();
			RefreshBuffers();
		}

		/// <summary>
		/// Makes the SkyHub the checkpoint scene but keeps the checkpoint ID and land scene from
		/// the last SetCheckpoint, then saves and clears the item-use buffer.
		/// </summary>
		public void SaveSkyHubEnter()
		{
			playerLastCheckpointSet = true;
			playerLastCheckpointScene = SceneLoader.Scene.SkyHub;
			Save();	
			RefreshBuffers();		
		}

		public string GetLastCheckpointID() {
			return playerLastCheckpointID;
		}

		public SceneLoader.Scene GetLastCheckpointScene()
		{
			return playerLastCheckpointScene;
		}
		
		public SceneLoader.Scene GetLastLandCheckpointScene()
		{
			return playerLastLandCheckpointScene;
		}

		/// <summary>
		/// Turns a group and index into a resource type and adds the amount, which may be negative,
		/// with no floor. The event reports the new total and the amount as passed.
		/// </summary>
		public void AddResource(LootSystem.ResourceGroupType groupType, int groupIndex, int ammount) {
			LootSystem.ResourceType resource = ResourceTypeFromGroupIndex(groupType, groupIndex);
			resources[(int)resource] += ammount;
			if (OnResourcesChanged != null) {
				OnResourcesChanged(resource, resources[(int)resource], ammount);
			}
		}

		public int GetResource(LootSystem.ResourceType type) {
			return resources[(int)type];
		}

		/// <summary>
		/// Ore resources sit at indices 0, 2 and 3 of resources and herbs at 1, 4 and 5; any group
		/// other than OreType returns the herb set.
		/// </summary>
		public int[] GetResourcesInGroup(LootSystem.ResourceGroupType groupType) {
			return (groupType == LootSystem.ResourceGroupType.OreType) ? new int[3]{resources[0], resources[2], resources[3]} : new int[3]{resources[1], resources[4], resources[5]};
		}

		/// <summary>
		/// Uses the same layout as GetResourcesInGroup: itemCost[0] is checked against resources[0]
		/// or [1], itemCost[1] against [2] or [4], and itemCost[2] against [3] or [5]. itemCost
		/// needs at least three entries.
		/// </summary>
		public bool CanBuyItem(int[] itemCost, bool isOreType = true) {
			return (isOreType) ? (itemCost[0] <= resources[0] && itemCost[1] <= resources[2] && itemCost[2] <= resources[3]) :
									(itemCost[0] <= resources[1] && itemCost[1] <= resources[4] && itemCost[2] <= resources[5]);
		}

		/// <summary>
		/// Spends the first three costs with one AddResource call each, negating the amount, so
		/// OnResourcesChanged fires once per resource. Affordability is not checked here;
		/// CanBuyItem does that.
		/// </summary>
		public void SpendResources(int[] itemCost, bool isOreType = true, bool forceSave = false) {
			for (int i = 0; i < NUMBER_OF_WEAPONS; ++i) {
				AddResource((isOreType) ? LootSystem.ResourceGroupType.OreType : LootSystem.ResourceGroupType.HerbType, i, -itemCost[i]);
			}
			if (forceSave) {
				Save();
			}
		}

		///// T MAIL /////

		public void ResetTerrorMail() {
			// Clears both the found and the opened flags without saving.
			ResetTerrorMailFound();
			ResetTerrorMailOpened();
		}

		/// <summary>
		/// Marks the lowest-numbered unfound mail as found; when all 12 are already found it
		/// changes nothing.
		/// </summary>
		public void GotNextTerrorMail() {
			for (int i = 0; i < NUMBER_OF_TERROR_MAILS; ++i) {
				if (!terrorMailsFound[i]) {
					terrorMailsFound[i] = true;
					break;
				}
			}
		}

		public void GotNewTerrorMail(int index) {
			terrorMailsFound[index] = true;
		}

		/// <summary>
		/// Searches forward from the slot after index, wrapping past the end, for the next found
		/// mail; from 11 it checks 0, then 1, and so on. If no other mail is found it returns index
		/// itself, whether or not that mail is found.
		/// </summary>
		public int GetNextTerrorMail(int index) {
			for (int i = 1; i < NUMBER_OF_TERROR_MAILS; ++i) {
				int arIndex = (index + i)%NUMBER_OF_TERROR_MAILS;
				if (terrorMailsFound[arIndex]) {
					return arIndex;
				}
			}

			return index;
		}

		/// <summary>
		/// Searches backwards in the same way as GetNextTerrorMail; adding NUMBER_OF_TERROR_MAILS -
		/// i keeps the sum non-negative, so from index 0 the first slot checked is 11.
		/// </summary>
		public int GetPreviousTerrorMail(int index) {
			for (int i = 1; i < NUMBER_OF_TERROR_MAILS; ++i) {
				int arIndex = (index  + (NUMBER_OF_TERROR_MAILS - i))%NUMBER_OF_TERROR_MAILS;
				if (terrorMailsFound[arIndex]) {
					return arIndex;
				}
			}

			return index;
		}

		/// <summary>
		/// An out-of-range index returns false here, whereas the other index-taking mail methods do
		/// no range check.
		/// </summary>
		public bool HasPlayerGotTerrorMail(int index) {
			if (index < 0 || index >= terrorMailsOpened.Length) {
				return false;
			}
			return terrorMailsFound[index];
		}

		public void ResetTerrorMailFound() {
			if (terrorMailsFound != null) {
				for (int i = 0; i < NUMBER_OF_TERROR_MAILS; ++i) {
					terrorMailsFound[i] = false;
				}
			}
		}

		public bool HasFoundAnyTerrorMail() {
			bool hasFoundAnyTerrorMail = false;
			if (terrorMailsFound != null) {
				for (int i = 0; i < NUMBER_OF_TERROR_MAILS; ++i) {
					if (terrorMailsFound[i]){
						hasFoundAnyTerrorMail = true;
						break;
					}
				}
			}
			return hasFoundAnyTerrorMail;
		}

		public bool HasOpenedAnyTerrorMail() {
			bool hasOpenedAnyTerrorMail = false;
			if (terrorMailsOpened != null) {
				for (int i = 0; i < NUMBER_OF_TERROR_MAILS; ++i) {
					if (terrorMailsOpened[i]) {
						hasOpenedAnyTerrorMail = true;
						break;
					}
				}
			}
			return hasOpenedAnyTerrorMail;
		}

		public int NumTerrorMailsFound() {
			int numTerrorMailsFound = 0;
			if (terrorMailsFound != null) {
				for (int i = 0; i < NUMBER_OF_TERROR_MAILS; ++i) {
					if (terrorMailsFound[i]) {
						numTerrorMailsFound++;
					}
				}
			}
			return numTerrorMailsFound;
		}

		public int NumTerrorMailsOpened() {
			int numTerrorMailsOpened = 0;
			if (terrorMailsOpened != null) {
				for (int i = 0; i < NUMBER_OF_TERROR_MAILS; ++i) {
					if (terrorMailsOpened[i]) {
						numTerrorMailsOpened++;
					}
				}
			}
			return numTerrorMailsOpened;
		}

		/// <summary>
		/// Marks the mail as read without checking or setting its found flag.
		/// </summary>
		public void TerrorMailRead(int index) {
			terrorMailsOpened[index] = true;
		}

		public bool HasPlayerReadTerrorMail(int index) {
			return terrorMailsOpened[index];
		}

		public void ResetTerrorMailOpened() {
			if (terrorMailsOpened != null) {
				for (int i = 0; i < NUMBER_OF_TERROR_MAILS; ++i) {
					terrorMailsOpened[i] = false;
				}
			}
		}

		/// <summary>
		/// Maps group slot 0, 1 or 2 to a herb or ore type; any group other than HerbType gives the
		/// ore type, and any other index gives ResourceType.NULL.
		/// </summary>
		public LootSystem.ResourceType ResourceTypeFromGroupIndex(LootSystem.ResourceGroupType groupType, int index) {
			switch (index) {
				case 0:
					return (groupType == LootSystem.ResourceGroupType.HerbType) ? LootSystem.ResourceType.Herb_Grey : LootSystem.ResourceType.Ore_Cyan;
				case 1:
					return (groupType == LootSystem.ResourceGroupType.HerbType) ? LootSystem.ResourceType.Herb_Green : LootSystem.ResourceType.Ore_Copper;
				case 2:
					return (groupType == LootSystem.ResourceGroupType.HerbType) ? LootSystem.ResourceType.Herb_Purple : LootSystem.ResourceType.Ore_Rainbow;
				default:
				break;
			}
			return LootSystem.ResourceType.NULL;
		}

		public ObjectiveCompleted GetLastObjectiveCompleted() {
			return m_lastObjectiveCompleted;
		}

		/// <summary>
		/// Sets the objective directly, so it can move backwards, and raises no event. Save still
		/// writes nothing if the value is BloodBriarDungeonAndBosses or later.
		/// </summary>
		public void CheatSetLastObjectiveCompleted(PlayerProgress.ObjectiveCompleted dungeon) 
		{
			m_lastObjectiveCompleted = dungeon;
			Save();
		}

		/// <summary>
		/// Ignores any objective not beyond the current one, so objectives never go back or repeat
		/// their event. When it does advance, listeners run before Save, which writes nothing for
		/// BloodBriarDungeonAndBosses or later.
		/// </summary>
		public void SetLastObjectiveCompleted(PlayerProgress.ObjectiveCompleted dungeon) {
			if (m_lastObjectiveCompleted < dungeon) {
				m_lastObjectiveCompleted = dungeon;
				if (OnObjectiveCompleted != null) {
					OnObjectiveCompleted(m_lastObjectiveCompleted);
				}
				Save();
			}
		}

		public DragonStage GetCurrentDragonStage() {
			return m_currentDragonStage;
		}

		/// <summary>
		/// True only when the last objective is exactly BloodBriarDungeonAndBosses, the one value
		/// between that and the final dialogue.
		/// </summary>
		public bool GetDragonFlightWeakState()
		{
			return m_lastObjectiveCompleted >= ObjectiveCompleted.BloodBriarDungeonAndBosses && m_lastObjectiveCompleted < ObjectiveCompleted.HavenholmeCampsiteFinalDialogue;
		}

		/// <summary>
		/// Reports HighVoltage for a change from Baby to BroadWing and LightUp for a change from
		/// BroadWing to TitanWing; other changes report nothing. The stage is stored and
		/// OnDragonStageChanged raised only inside the achievement manager null check, and nothing
		/// is saved here.
		/// </summary>
		public void SetCurrentDragonStage(DragonStage stage) {
			if (m_currentDragonStage != stage) {
				AchievementManager achievementManager = DragonGlobalAccessor.AchievementManager;
				if (achievementManager != null) {
					switch (m_currentDragonStage) {
						case DragonStage.Baby:
							if (stage == DragonStage.BroadWing) {
								achievementManager.AchievementUpdate(DragonAchievementType.HighVoltage);
							}
						break;
						case DragonStage.BroadWing:
							if (stage == DragonStage.TitanWing) {
								achievementManager.AchievementUpdate(DragonAchievementType.LightUp);
							}
						break;
					}
					m_currentDragonStage = stage;
					if (OnDragonStageChanged != null) {
						OnDragonStageChanged(stage);
					}
				}
			}
		}

		/// <summary>
		/// Adds a chest with a non-empty ID once and saves. It then counts stored chests flagged
		/// CountForAchievement and reports Collector at 100 or more, so the report repeats for each
		/// later chest. A chest already stored is skipped silently; only an empty ID reaches the
		/// error log.
		/// </summary>
		public void SetChestOpened(ChestStorage chest) {
			if (!string.IsNullOrEmpty(chest.ID)) {
				if (!openedChests.Contains(chest)) {
					openedChests.Add(chest);
					Save();
					int numChests = 0;
					for (int i = 0; i < openedChests.Count; ++i) {
						if (openedChests[i].CountForAchievement) {
							numChests++;
						}
					}
					if (numChests >= 100) {
						DragonGlobalAccessor.AchievementManager.AchievementUpdate(DragonAchievementType.Collector);
					}
				}
			} else {
				Debug.LogError("PlayerProgress: Tried to open a chest with no ID or more than one time, ID: " + chest);
			}
		}

		/// <summary>
		/// A chest with an empty ID never counts as opened.
		/// </summary>
		public bool CheckChestOpened(ChestStorage chest) {
			if (String.IsNullOrEmpty(chest.ID)) {
				return false;
			} else {
				return openedChests.Contains(chest);
			}
		}

		public void ResetOpenChests()
		{
			openedChests.Clear();
			Save();
		}

		/// <summary>
		/// Boss scenes are folded into their dungeon scene, so asking about a boss scene counts
		/// chests stored under its dungeon. Only chests with an ID and CountForMaps are counted.
		/// </summary>
		public int GetOpenedChestCount(SceneLoader.Scene scene)
		{
			switch(scene)
			{
				case SceneLoader.Scene.BloodBriar_Boss:
				{
					scene = SceneLoader.Scene.BloodBriar_Dungeon;
					break;
				}
				case SceneLoader.Scene.Havenholm_Boss:
				{
					scene = SceneLoader.Scene.Havenholm_Dungeon;
					break;
				}		
				case SceneLoader.Scene.ValkasMountain_Boss:
				{
					scene = SceneLoader.Scene.ValkasMountain_Dungeon;
					break;
				}		
			}

			int openedChestCount = 0;
			for(int i = 0; i < openedChests.Count; ++i)
			{
				ChestStorage check = openedChests[i];
				if(!String.IsNullOrEmpty(check.ID) && check.scene == scene && check.CountForMaps)
				{
					openedChestCount++;
				}
			}
			return openedChestCount;
		}

		///// Regions Visited /////

		public void SetRegionVisited(MapRegionStorage mapRegion) {
			// Adds a named region once, without saving. NoStoneLeftUnturned is reported when the
			// new region is on a side island and the distinct visited side-island scenes number
			// six, which is every scene IsSideIsland accepts.
			if (!string.IsNullOrEmpty(mapRegion.regionName) && !visitedRegions.Contains(mapRegion)) {
				visitedRegions.Add(mapRegion);
				List<SceneLoader.Scene> visitedScenes = FilterSideIslands(GetVisitedScenes());
				if(IsSideIsland(mapRegion.scene) && visitedScenes.Count == 6)
				{
					DragonGlobalAccessor.DragonGame.m_AchievementManager.AchievementUpdate(DragonAchievementType.NoStoneLeftUnturned);
				}
			}
		}

		/// <summary>
		/// Returns a new list holding only the side-island scenes of the input.
		/// </summary>
		private List<SceneLoader.Scene> FilterSideIslands(List<SceneLoader.Scene> visitedScenes)
		{
			List<SceneLoader.Scene> sideIslands = new List<SceneLoader.Scene>();
			for(int i = 0; i < visitedScenes.Count; ++i) 
			{
				if(IsSideIsland(visitedScenes[i]))
				{
					sideIslands.Add(visitedScenes[i]);
				}
			}
			return sideIslands;
		}

		private bool IsSideIsland(SceneLoader.Scene scene)
		{
			return scene == SceneLoader.Scene.Havenholme_SideIsland_1 || scene == SceneLoader.Scene.Havenholme_SideIsland_2 
			|| scene == SceneLoader.Scene.Valkas_SideIsland_1 || scene == SceneLoader.Scene.Valkas_SideIsland_2
			|| scene == SceneLoader.Scene.BloodBriar_SideIsland_1 || scene == SceneLoader.Scene.BloodBriar_SideIsland_2;
		}

		/// <summary>
		/// Lists each scene that has at least one visited region, with no duplicates.
		/// </summary>
		private List<SceneLoader.Scene> GetVisitedScenes()
		{
			List<SceneLoader.Scene> visitedScenes = new List<SceneLoader.Scene>();
			for(int i = 0; i < visitedRegions.Count; ++i) 
			{
				if(!visitedScenes.Contains(visitedRegions[i].scene))
				{
					visitedScenes.Add(visitedRegions[i].scene);
				}
			}
			return visitedScenes;
		}

		public bool CheckRegionVisited(MapRegionStorage mapRegion) {
			if (String.IsNullOrEmpty(mapRegion.regionName)) {
				return false;
			}
			return visitedRegions.Contains(mapRegion);
		}

		public bool CheckIfAnyRegionVisited(SceneLoader.Scene scene) {
			for (int i = 0; i < visitedRegions.Count; i++) { 
				if (visitedRegions[i].scene == scene) {
					return true; 
				}
			}
			return false; 
		}

		public void ResetRegionsVisited()
		{
			visitedRegions.Clear();
			Save();
		}

		/// <summary>
		/// Any other weapon type, such as NoWeapon, reads as level 0.
		/// </summary>
		public int GetWeaponLevel(PlayerWeaponType weaponType) {
			switch (weaponType) {
				case PlayerWeaponType.Axe:		return axeLevel;
				case PlayerWeaponType.Hammer:	return hammerLevel;
				case PlayerWeaponType.Sword:	return swordLevel;
			}
			return 0;
		}

		/// <summary>
		/// Stores the level for the three named weapons; other types change nothing but still raise
		/// OnWeaponLevelChanged. When the weapon reaches MAX_WEAPON_LEVEL, it reads the levels of
		/// weapons 0 to 2 through DragonGlobalAccessor.PlayerProgress and reports AllTheBestToys
		/// when all three are at maximum. Nothing is saved here.
		/// </summary>
		public void SetWeaponLevel(PlayerWeaponType weaponType, int level) {
			switch (weaponType) {
				case PlayerWeaponType.Axe:		axeLevel = level; 		break;
				case PlayerWeaponType.Hammer:	hammerLevel = level; 	break;
				case PlayerWeaponType.Sword:	swordLevel = level; 	break;
			}
			if (DragonGlobalAccessor.PlayerProgress.GetWeaponLevel(weaponType) == MAX_WEAPON_LEVEL) {
				int maxWeapons = 0;
				for (int i = 0; i < NUMBER_OF_WEAPONS; ++i) {
					if (DragonGlobalAccessor.PlayerProgress.GetWeaponLevel((PlayerWeaponType)i) == MAX_WEAPON_LEVEL) {
						maxWeapons++;
					}
				}
				if (maxWeapons == NUMBER_OF_WEAPONS) {
					DragonGlobalAccessor.AchievementManager.AchievementUpdate(DragonAchievementType.AllTheBestToys);
				}
			}
			if (OnWeaponLevelChanged != null) {
				OnWeaponLevelChanged(weaponType, level);
			}
		}

		/// <summary>
		/// Indexed by the weapon value cast to int; nothing is saved here.
		/// </summary>
		public void AcquireSpecialWeaponCraftable(PlayerWeaponType weaponType) {
			acquiredSpecialItem[(int)weaponType] = true;
			if (OnAcquiredSpecialWeaponCraftable != null) {
				OnAcquiredSpecialWeaponCraftable(weaponType);
			}
		}

		public bool HasSpecialWeaponCraftable(PlayerWeaponType weaponType) {
			return acquiredSpecialItem[(int)weaponType];
		}

		#region EQUIPMENT_STORAGE
		/// <summary>
		/// Indices go straight into the arrays: shields 0 to 2, armour and headgear 0 to 3,
		/// airstrikes 0 to 5. Nothing is saved here.
		/// </summary>
		public void UnlockEquipment(EquipmentType equipmentType, int index) {
			switch (equipmentType) { 
				case EquipmentType.Shield:		shieldsUnlocked[index] = true;		break;
				case EquipmentType.Armour:		armoursUnlocked[index] = true;		break;
                case EquipmentType.Headgear:	headgearsUnlocked[index] = true;	break;
				case EquipmentType.Airstrike:	airstrikesUnlocked[index] = true;	break;
			}
			CheckForAchievements(equipmentType);
		}

		/// <summary>
		/// Airstrike unlocks report SupportFromAbove once all six are unlocked. For other equipment
		/// it counts armour and headgear indices 2 and 3 and shield indices 1 and 2, leaving out
		/// the starting pieces and index 1 of armour and headgear, and reports MasterCrafter when
		/// all six counted pieces are unlocked.
		/// </summary>
		private void CheckForAchievements(EquipmentType equipmentType)
		{
			if (equipmentType == EquipmentType.Airstrike) {
				int totalAvaliableAirstrikes = 0;
				for (int i = 0; i < airstrikesUnlocked.Length; ++i) {
					totalAvaliableAirstrikes += (airstrikesUnlocked[i]) ? 1 : 0;
				}
				if (totalAvaliableAirstrikes == NUMBER_OF_AIRSTRIKES) {
					DragonGlobalAccessor.AchievementManager.AchievementUpdate(DragonAchievementType.SupportFromAbove);
				}
			} else if (equipmentType == EquipmentType.Armour || equipmentType == EquipmentType.Shield || equipmentType == EquipmentType.Headgear) {
				int totalAvaliable = 0;
				for (int i = 2; i < NUMBER_OF_ARMOURS;++i) {
					totalAvaliable += (armoursUnlocked[i]) ? 1 : 0;
					totalAvaliable += (headgearsUnlocked[i]) ? 1 : 0;
				}
				for (int i = 1; i < NUMBER_OF_SHIELDS; ++i) {
					totalAvaliable += (shieldsUnlocked[i]) ? 1 : 0;
				}
				if (totalAvaliable == 6) {
					DragonGlobalAccessor.AchievementManager.AchievementUpdate(DragonAchievementType.MasterCrafter);
				}
			}
		}

		/// <summary>
		/// The event receives the requested quantity, not the change after clamping. With hearts
		/// already at the maximum, adding 1 leaves the count unchanged but still reports 1.
		/// </summary>
		public void UnlockHearts(int quantity) {
            additionalHearts = Mathf.Clamp(additionalHearts + quantity, 0, PlayerHeartsDisplay.MAX_NUMBER_OF_HEARTS);
			if (OnUnlockedHearts != null) {
				OnUnlockedHearts(quantity);
			}
		}

		public bool IsEquipmentUnlocked(EquipmentType equipmentType, int index) {
			switch (equipmentType) {
				case EquipmentType.Shield:		return shieldsUnlocked[index];
				case EquipmentType.Armour:		return armoursUnlocked[index];
				case EquipmentType.Headgear:	return headgearsUnlocked[index];
				case EquipmentType.Airstrike:	return airstrikesUnlocked[index];
			}
			return false;
		}

		/// <summary>
		/// A count of 0 still reads as found; only -1 means never acquired.
		/// </summary>
		public bool IsItemFound(ItemType type)
		{
			return (items[(int)type] > -1);
		}

		public AirstrikeType GetEquippedAirstrike(int index) {
			return equippedAirstrikes[index];
		}

		public void EquipAirstrike(AirstrikeType airstrikeType, int index) {
			equippedAirstrikes[index] = airstrikeType;
		}

		/// <summary>
		/// None is ignored. Unlocking goes through UnlockEquipment, so airstrike achievements are
		/// checked, and three types also record their freed dragon; none of this is saved here.
		/// </summary>
		public void UnlockAirstrike(AirstrikeType airstrikeType) {
			if (airstrikeType != AirstrikeType.None) {
				UnlockEquipment(EquipmentType.Airstrike, (int)airstrikeType);

				switch(airstrikeType) {
					case AirstrikeType.Hotburple:
						SaveFreedDragon(FreedDragons.Hotburple);
					break;
					case AirstrikeType.Stormcutter:
						SaveFreedDragon(FreedDragons.Stormcutter);
					break;
					case AirstrikeType.Goregutter:
						SaveFreedDragon(FreedDragons.CrimsonGoregutter);
					break;
				}

				if (OnAirstrikeAquired != null) {
					OnAirstrikeAquired(airstrikeType);
				}
			}
		}

		public bool IsAirstrikeUnlocked(AirstrikeType airstrikeType) {
			if (airstrikeType == AirstrikeType.None) {
				return false;
			}
			return airstrikesUnlocked[(int)airstrikeType];
		}

		public bool IsAnyAirstrikeUnlocked() {
			for (int i = 0; i < NUMBER_OF_AIRSTRIKES; ++i) {
				if (airstrikesUnlocked[i]) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Decrements only a positive count and records the use in itemsBuffer so GameOver can
		/// restore it. OnItemAdded fires with -1 even when nothing was used, including for items
		/// never acquired.
		/// </summary>
		public void UseItem(ItemType itemType)
		{
			int intType = (int)itemType;
			if(items[intType] > 0) // -1 means the player never got the item
			{
				// The compound subtraction already updates the slot; Max then keeps the stored
				// value at least 0.
				items[intType] = Mathf.Max(0, items[intType] -= 1);
                itemsBuffer[intType] += 1;
			}

			if (OnItemAdded != null) {
				OnItemAdded(itemType, -1);
			}
		}

        /// <summary>
        /// Reports a never-acquired item as 0.
        /// </summary>
        public int GetNumberOfItems(ItemType itemType)
        {
            return (items[(int)itemType] == -1)? 0 : items[(int)itemType];
		}

		/// <summary>
		/// The first add turns -1 into 0 before the capacity test, and that change stays even if
		/// the add is refused. The cap is tested against the count before adding: with MaxCapacity
		/// 5, a count of 4 and quantity 3 succeeds and leaves 7, while a count of 5 returns false
		/// with no save or event.
		/// </summary>
		public bool AddItem(ItemType itemType, int quantity, bool skipSave = false) {
			if (items[(int)itemType] == -1){
				items[(int)itemType] += 1;
			}
			if (items[(int)itemType] >= DragonGlobalAccessor.DragonGame.ItemLibrary.GetItem(itemType).MaxCapacity) {
				return false;
			}
			items[(int)itemType] += quantity;
			if (!skipSave) {
				Save();
			}
			if (OnItemAdded != null) {
				OnItemAdded(itemType, quantity);
			}
			return true;
		}

		/// <summary>
		/// True once any item has left the -1 state, even if its count is now 0.
		/// </summary>
		public bool IsAnyItemAquired() {
			for (int i = 0; i < NUMBER_OF_ITEMS; ++i) {
				if (items[i] > -1) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Only the weapon change raises an event; the other SetCurrent methods just store the
		/// value, and none of them save.
		/// </summary>
		public void SetCurrentWeapon(PlayerWeaponType weaponType) {
			savedLoadout.weapon = weaponType;
			if (OnEquippedWeaponChanged != null) {
				OnEquippedWeaponChanged(weaponType);
			}
		}

		public void SetCurrentShield(ShieldType shieldType) {
			savedLoadout.shield = shieldType;
		}

		public void SetCurrentArmour(ArmourType armourType) {
			savedLoadout.armour = armourType;
		}

		public void SetCurrentHeadgear(HeadgearType headgearType) {
            savedLoadout.headgear = headgearType;
		}

		public void SetCurrentDragonAttackStats(DragonElementType dragonAttackStatsType) {
			savedLoadout.dragonAttackStats = dragonAttackStatsType;
		}

		#endregion // EQUIPMENT_STORAGE

		////// DIALOGUE ////

		public bool HaveSeenDialogue(string dialogueID) {
			return m_dialoguesSeen.Contains(dialogueID);
		}

		/// <summary>
		/// Saves only when the ID is new, so repeated calls cost no write.
		/// </summary>
		public void SaveDialogueSeen(string dialogueID) {
			if (!m_dialoguesSeen.Contains(dialogueID)) {
				m_dialoguesSeen.Add(dialogueID);
				Save();
			}
		}

		public void ResetDialoguesSeen() {
			m_dialoguesSeen.Clear();
			Save();
		}

		/// <summary>
		/// Takes indices 0 to 5. SaveWeaponUpgradeDialougeSeen marks one as seen without saving.
		/// </summary>
		public bool HaveSeenWeaponUpgradeDialogue(int index){
			return m_weaponUpgradeDialogueTriggered[index];
		}

		public void SaveWeaponUpgradeDialougeSeen(int index) {
			m_weaponUpgradeDialogueTriggered[index] = true;
		}

		////// FREE DRAGONS /////

		public bool IsDragonFreed(FreedDragons dragonType) {
			return freedDragons.Contains(dragonType);
		}

		/// <summary>
		/// Ignores duplicates and does not save; SaveFreedDragons saves once after a whole batch.
		/// </summary>
		public void SaveFreedDragon(FreedDragons dragonType) {
			if (!freedDragons.Contains(dragonType)) {
				freedDragons.Add(dragonType);
			}
		}

		/// <summary>
		/// A null or empty list changes nothing and skips the save.
		/// </summary>
		public void SaveFreedDragons(List<FreedDragons> dragonTypes) {
			if (dragonTypes != null && dragonTypes.Count > 0) {
				for (int i = 0; i < dragonTypes.Count; ++i) {
					SaveFreedDragon(dragonTypes[i]);
				}
				Save();
			}
		}

		public void DebugRemoveFreedDragon(FreedDragons dragonType) {
			if (freedDragons.Contains(dragonType)) {
				freedDragons.Remove(dragonType);
			}
		}

		public void ResetFreedDragons() {
			freedDragons.Clear();
			Save();
		}

		/// <summary>
		/// Builds the text ID of the objective after the last completed one as a two-digit number.
		/// From None (0) it gives TID_OBJECTIVE_01; at HavenholmeCampsiteFinalDialogue (16) it
		/// stays at 16 instead of going to 17.
		/// </summary>
		public string GetStringIDFromNextObjective() {
			int nextObjective = (int)m_lastObjectiveCompleted + 1;
			if (nextObjective > (int)PlayerProgress.ObjectiveCompleted.HavenholmeCampsiteFinalDialogue) {
				nextObjective = (int)m_lastObjectiveCompleted;
			}
			return "TID_OBJECTIVE_" + nextObjective.ToString("00");
		}

		/// <summary>
		/// Indexes m_skyHubObjectiveScene by the last completed objective. If the array is shorter
		/// than that value, it logs an error and falls back to Havenholm_Exploration.
		/// </summary>
		public SceneLoader.Scene GetCurrentObjectiveMarkerScene() {
			int currentObjectiveIndex = (int)m_lastObjectiveCompleted;
			if(currentObjectiveIndex < m_skyHubObjectiveScene.Length)
			{
				return m_skyHubObjectiveScene[currentObjectiveIndex];
			}
			else
			{
				Debug.LogError("GetCurrentObjectiveMarkerScene Failed, bad objective index");
			}
			return SceneLoader.Scene.Havenholm_Exploration;
		}


		/// <summary>
		/// A side island counts as completed once its reward is held: a special weapon craftable
		/// for a region's first island and an unlocked airstrike for its second. Other scenes log
		/// an error and return false.
		/// </summary>
		public bool IsIslandCompleted(SceneLoader.Scene islandScene) 
		{
			switch(islandScene)
			{
				case SceneLoader.Scene.Havenholme_SideIsland_1:
					return HasSpecialWeaponCraftable(PlayerWeaponType.Axe);
				case SceneLoader.Scene.Havenholme_SideIsland_2:
					return IsAirstrikeUnlocked(AirstrikeType.DeadlyNadder);
				case SceneLoader.Scene.Valkas_SideIsland_1:
					return HasSpecialWeaponCraftable(PlayerWeaponType.Sword);
				case SceneLoader.Scene.Valkas_SideIsland_2:
					return IsAirstrikeUnlocked(AirstrikeType.Skrill);
				case SceneLoader.Scene.BloodBriar_SideIsland_1:
					return HasSpecialWeaponCraftable(PlayerWeaponType.Hammer);
				case SceneLoader.Scene.BloodBriar_SideIsland_2:
					return IsAirstrikeUnlocked(AirstrikeType.Hobgobbler);
				default: 
					Debug.LogError("IsIslandCompleted: wrong scene parameter");
					return false;
			}
		}

		/// <summary>
		/// True before HavenholmeCampsiteFirstReturn and again from BloodBriarDungeonAndBosses
		/// onward.
		/// </summary>
		public bool CanOnlyLandInHavenholmeCampground() 
		{
			return (m_lastObjectiveCompleted < ObjectiveCompleted.HavenholmeCampsiteFirstReturn) || (m_lastObjectiveCompleted >= ObjectiveCompleted.BloodBriarDungeonAndBosses);
		}
	}
}
