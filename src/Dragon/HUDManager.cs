/*
 * Runs the in-game HUD as a menu on the menu stack. Awake registers it with the UI manager and
 * wires up Init, which subscribes to player-progress events once progress is loaded. Resource
 * changes update the ore and herb counters, and ore gains can prompt a one-time weapon-upgrade
 * dialogue. Each frame, DoUpdate handles the element or weapon switch input and updates the
 * airstrike icon, but only while the canvas is visible. Visibility is controlled through canvas
 * alpha rather than by deactivating the object, so the component keeps running while hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;


namespace Sellaren.Dragon
{
    public class HUDManager : FrontendMenu
    {
        private int m_elementHash = Animator.StringToHash("Element");
        private int m_collectedHash = Animator.StringToHash("Collected");


        [SerializeField]
        private Animator m_iconsDungeonAnimator;

		[SerializeField]
		private Animator m_elementAnimator;
        [SerializeField]
        private GameObject m_elementDisplayObject;

        [SerializeField]
        private Animator m_weaponAnimator;
        [SerializeField]
        private GameObject m_weaponDisplayObject;

        [SerializeField]
        private Animator m_currencyHerbsAnimator;
        [SerializeField]
        private Animator m_currencyOreAnimator;
        [SerializeField]
        private TextMeshProUGUI m_currencyHearbsValue;
        [SerializeField]
        private TextMeshProUGUI m_currencyOreValue;
        [SerializeField]
        private AirstrikeHUDIcon m_airstrikeHUDIcon;

		private DragonInputManager m_inputManager;
        private DragonGame m_gameReference;

        [SerializeField]
        private PlayerInventoryAsset m_playerInventory;
        [SerializeField]
        private ItemLibrary m_itemLibrary;
        [SerializeField]
        private SwapCharicterPortait m_swapCharicterPortait;

        private PlayerProgress playerProgress;

        [SerializeField]
        private CanvasGroup canvasGroup;


        [SerializeField] private GameObject m_cantTransitionDialog;

        [SerializeField]
        private TriggerDialogueEvent m_triggerDialogueEvent;

        [SerializeField]
        private GameObject m_dragonstrikeIcon;

        [SerializeField]
        private GameObject m_swapElementButtonPrompt;
        [SerializeField]
        private HUD_SetWeaponImages m_hudWeaponImages;

        [SerializeField]
        private PostFabricEvent m_sndEleSwap;

        protected override void Awake()
        {
            base.Awake();

            m_inputManager = DragonGlobalAccessor.DragonInputManager;
            m_gameReference = DragonGlobalAccessor.DragonGame;
            // A failed registration means another HUD manager already exists, so this one destroys
            // its own GameObject.
            if(!DragonGlobalAccessor.DragonGameUIManager.RegisterHUDManager(this))
            {
                Debug.LogWarning("Multiple hud managers registered.");
                Destroy(gameObject);
            }

            // Removing each handler before adding it keeps exactly one subscription, even if this
            // runs again.
            m_gameReference.OnSwitchPlayer -= OnPlayerSwitch;
            m_gameReference.OnSwitchPlayer += OnPlayerSwitch;


            m_gameReference.OnPlayerProgressLoadComplete -= Init;
            m_gameReference.OnPlayerProgressLoadComplete += Init;
            // Init runs here if progress is already loaded; otherwise it runs from
            // OnPlayerProgressLoadComplete.
            if(DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady())
            {
                Init();
            }

            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void Init() {
           playerProgress = DragonGlobalAccessor.PlayerProgress;

            // Both resource handlers hang off the same event, and each filters for its own
            // resource types.
            playerProgress.OnResourcesChanged -= OnResourcesHerbsChanged;
            playerProgress.OnResourcesChanged += OnResourcesHerbsChanged;

            playerProgress.OnResourcesChanged -= OnResourcesOreChanged;
            playerProgress.OnResourcesChanged += OnResourcesOreChanged;

            playerProgress.OnAcquiredSpecialWeaponCraftable -= OnAcquiredSpecialWeaponCraftable;
            playerProgress.OnAcquiredSpecialWeaponCraftable += OnAcquiredSpecialWeaponCraftable;

            playerProgress.OnAirstrikeAquired -= OnAirstrikeAquired;
            playerProgress.OnAirstrikeAquired += OnAirstrikeAquired;
			

            m_dragonstrikeIcon.SetActive(DragonGlobalAccessor.PlayerProgress.IsAirstrikeUnlocked(AirstrikeType.Hotburple));

            // Syncs the element and weapon displays with whichever character is active when
            // progress loads.
            OnPlayerSwitch(m_gameReference.CurrentExplorationCharacterType);
        }

        protected override void Start()
        {
            base.Start();

            // Pushes itself only when not already on top, so reloading does not stack duplicate
            // HUDs.
            if(!Singleton<MenuManager>.Instance.IsMenuStackTop(typeof(HUDManager)))
            {
                Singleton<MenuManager>.Instance.PushMenu(typeof(HUDManager));
            }
        }

        private void OnResourcesOreChanged(LootSystem.ResourceType type, int total, int changed)
        {
            if(type == LootSystem.ResourceType.Ore || type == LootSystem.ResourceType.Ore2 || type == LootSystem.ResourceType.Ore3)
            {
                UpdateOre(total);
                // Upgrade prompts are checked only on gains, not when ore is spent.
                if (changed > 0)
                {
                    CheckWeaponUpgrades();
                }
            }
        }

        private void OnResourcesHerbsChanged(LootSystem.ResourceType type, int total, int changed)
        {
            if (type == LootSystem.ResourceType.Herb1 || type == LootSystem.ResourceType.Herb2 || type == LootSystem.ResourceType.Herb3)
            {
               UpdateHerbs(total);
            }
        }

        private void OnAirstrikeAquired(AirstrikeType type)
        {

            if(type == AirstrikeType.Hotburple) {
               m_dragonstrikeIcon.SetActive(true);
            }
        }

        protected override void OnMenuOpen(bool justOpened)
        {
            base.OnMenuOpen(justOpened);
        }

        void OnAcquiredSpecialWeaponCraftable (PlayerWeaponType weaponType) {
            CheckWeaponUpgrades();
        }

        void CheckWeaponUpgrades () {
            for(var i = 0; i < m_playerInventory.currentWeapons.Length; i++)
            {
                Weapon weapon = m_playerInventory.currentWeapons[i];
                if(weapon != null) {
                    // One key per type and upgradable level (1 or 2): 0 to 5.
                    int dialogueParam = (int)weapon.Stats.weaponType * 2 + weapon.Stats.weaponLevel - 1;
                    ItemLibraryEntry item = m_itemLibrary.GetItem(weapon.Stats.lootItemType);
                    // The dialogue needs a weapon below level 3, an affordable upgrade item and a
                    // prompt not seen yet for this key. Example: type 1 at level 2 gives key 1*2 +
                    // 2 - 1 = 3.
                    if(weapon.Stats.weaponLevel < 3 && playerProgress.CanBuyItem(item.Cost, true) && !playerProgress.HaveSeenWeaponUpgradeDialogue(dialogueParam)) {
                        // Level 1 can always be prompted; level 2 also needs the special craftable
                        // for that weapon type.
                        if(weapon.Stats.weaponLevel == 1 || playerProgress.HasSpecialWeaponCraftable(weapon.Stats.weaponType)) {
                            if(playerProgress.GetLastObjectiveCompleted() >= PlayerProgress.ObjectiveCompleted.HavenholmeCampsiteFirstReturn) {
                                Debug.Log("Can Upgrade Weapon");
                                GameObject dragon = DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer().gameObject;
                                SceneLoader.Scene activeScene = SceneLoader.GetSceneFromSceneName(SceneManager.GetActiveScene().name);
                                // On these three side-island scenes the prompt is skipped and not
                                // marked seen, so it can fire on a later ore gain elsewhere.
                                if(activeScene != SceneLoader.Scene.Havenholme_SideIsland_1 && 
                                activeScene != SceneLoader.Scene.Valkas_SideIsland_1 && 
                                activeScene != SceneLoader.Scene.BloodBriar_SideIsland_1) {
                                    m_triggerDialogueEvent.Trigger(dragon.GetComponent<CapsuleCollider>(), gameObject);
                                    playerProgress.SaveWeaponUpgradeDialougeSeen(dialogueParam);
                                }
                            }
                        }
                    }
                }
            }
        }

        public virtual void HideMenu()
        {
            // Hiding only zeroes alpha, which also stops DoUpdate's per-frame work because
            // IsVisible becomes false.
            canvasGroup.alpha = 0;
            DragonGlobalAccessor.DragonGameUIManager.HideObjectives(true);
        }

        public virtual void ShowMenu()
        {
            canvasGroup.alpha = 1;
            // Refreshes the portrait, weapon images and element prompt, which may have changed
            // while the HUD was hidden.
            m_swapCharicterPortait.CheckPatchIsActive();
            m_hudWeaponImages.SetImages();

            RefreshSwapElementButtonPrompt();

            DragonGlobalAccessor.DragonGameUIManager.ShowObjectives();
        }

        public bool IsVisible()
        {
            // Any alpha above 0.1 counts as visible.
            return canvasGroup.alpha > 0.1f;
        }

        private void RefreshSwapElementButtonPrompt()
        {
            if(m_swapElementButtonPrompt != null)
            {
                // The swap-element prompt is shown only past the DragonWhelp stage.
                m_swapElementButtonPrompt.SetActive(DragonGlobalAccessor.PlayerProgress.GetCurrentDragonStage() > DragonStage.DragonWhelp);
            }
        }

        public void ShowCantTransitionDialog()
        {
            if (m_cantTransitionDialog != null)
            {
                m_cantTransitionDialog.SetActive(true);
            }
        }

        public void HideCantTransitionDialog()
        {
            if (m_cantTransitionDialog != null)
            {
                m_cantTransitionDialog.SetActive(false);
            }
        }

        public override void DoUpdate()
        {
            base.DoUpdate();

            if(isActiveAndEnabled && IsVisible())
            {
                if(m_gameReference.CurrentExplorationCharacterType == ExplorationCharacterType.Dragon)
                {
                    UpdateElement();
                }
                else
                {
                    UpdateWeapon();
                }

                // The airstrike icon is updated only while its own GameObject is active.
                if(m_airstrikeHUDIcon.gameObject.activeSelf)
                {
                    m_airstrikeHUDIcon.UpdateAirstrike();
                }
            }
        }

        private void UpdateElement()
        {
			if(m_inputManager.switchElementWasPressed && m_gameReference.GetCurrentExplorationPlayer().CanSwitchWeapon)
            {
				int elementInt = (int)m_playerInventory.currentDragonAttack.elementType;

                // Working on raw enum values, this maps 0→2, 1→0 and 2→1.
                elementInt = (elementInt + 2) % 3; // [fire, ice, poison] -> [ice, poison, fire]

                // The cycle length is capped by the dragon-stage value, min(3, stage)+1. With
                // stage 0 the result is always element 1; with stage 1 elements 1 and 2 alternate;
                // with stage 2 or more all three cycle 0→1→2→0.
                elementInt = (elementInt + 1) % (Mathf.Min(3, (int)DragonGlobalAccessor.PlayerProgress.GetCurrentDragonStage()) + 1);

                elementInt = (elementInt + 1) % 3;

                m_playerInventory.ChangeDragonAttack((DragonElementType)elementInt);

            }
            if (m_playerInventory.currentDragonAttack != null)
            {
                // The animator index uses the same rotation as the first step of the switch.
                m_elementAnimator.SetInteger(m_elementHash, ((int)m_playerInventory.currentDragonAttack.elementType + 2) % 3);
            }
        }

		private void UpdateWeapon()
		{
			if (m_inputManager.switchElementWasPressed && m_gameReference.GetCurrentExplorationPlayer().CanSwitchWeapon)
			{
				var weaponsUnlocked = PlayerWeaponsUnlocked();
				// With no weapons unlocked, the return also skips the animator update for this
				// frame.
				if(weaponsUnlocked == 0) 
				{
					return;
				}

				int weaponInt = (int)m_playerInventory.currentWeaponType;

				// Wraps at the number of filled slots: with 2 unlocked, current index 1 goes to 0.
				weaponInt = (weaponInt + 1) % PlayerWeaponsUnlocked();

                m_playerInventory.ChangeWeapon((PlayerWeaponType)weaponInt);

				
				
            }
            m_weaponAnimator.SetInteger(m_elementHash, (int)m_playerInventory.currentWeaponType);

        }

        private int PlayerWeaponsUnlocked()
        {
            var count = 0;
            // Only the first three weapon slots are counted.
            for (var i = 0; i < 3; i++)
            {
               if(m_playerInventory.currentWeapons[i] != null)
               {
                    count++;
               }
            }
            return count;
        }

        private int GetWeaponIndex(System.Collections.Generic.List<Weapon> list, Weapon item)
        {
			// Returns the first entry with the same weapon type, or -1 when none matches.
			for(int i = 0; i < list.Count; ++i)
			{
        		if(list[i].Stats.weaponType == item.Stats.weaponType)
				{
          			return i;
				}
			}
      		return -1;
    	}

        private void OnPlayerSwitch(ExplorationCharacterType newPlayer)
        {
            if(newPlayer == ExplorationCharacterType.Dragon)
            {
                m_elementDisplayObject.SetActive(true);
                m_weaponDisplayObject.SetActive(false);
            }
            else
            {
                m_elementDisplayObject.SetActive(false);
                m_weaponDisplayObject.SetActive(true);
            }
        }

        public void UpdateAirstrikeInInventory(AirstrikeType airstrikeType, int index)
        {
            m_playerInventory.EquipAirstrike(airstrikeType, index);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == "FrontEnd")
            {
             
            }
        }


        public void InitializeValues(int ore, int herbs)
        {

            m_currencyOreValue.text = ore.ToString();
            m_currencyHearbsValue.text = herbs.ToString();
        }

        public void UpdateOre(int ore)
        {
            // The collect animation fires only while the animator's object is active in the
            // hierarchy. The text is updated either way.
            if (m_currencyOreAnimator != null && m_currencyOreAnimator.gameObject != null && m_currencyOreAnimator.gameObject.activeInHierarchy)
            {
                m_currencyOreAnimator.SetTrigger(m_collectedHash);
            }

            if (m_currencyOreValue != null)
            {
                m_currencyOreValue.text = ore.ToString();
            }
        }

        public void UpdateHerbs(int herbs)
        {
            if (m_currencyHerbsAnimator != null && m_currencyHerbsAnimator.gameObject != null && m_currencyHerbsAnimator.gameObject.activeInHierarchy) {
                m_currencyHerbsAnimator.SetTrigger(m_collectedHash);
            }

            if (m_currencyHearbsValue != null)
            {
                m_currencyHearbsValue.text = herbs.ToString();
            }
        }

		/// <summary>
		/// Sets the counter without the collect animation, unlike UpdateOre.
		/// </summary>
		public void InitializeOre(int ore)
		{

			m_currencyOreValue.text = ore.ToString();
		}

        public void InitializeHerbs(int herbs)
        {

            m_currencyHearbsValue.text = herbs.ToString();
        }


        private void ActionSoundEvent(ref PostFabricEvent sfxEvent)
        {
            if(sfxEvent != null)
            {
                sfxEvent.PlayEvent();
            }
        }

        protected override void OnDestroy()
        {
            // The DragonGame check uses Unity's object truth test, so a destroyed game object is
            // skipped.
            if(DragonGlobalAccessor.DragonGame)
            {
                DragonGlobalAccessor.DragonGame.OnSwitchPlayer -= OnPlayerSwitch;

                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= Init;
            }

            // playerProgress stays null if Init never ran, and then there is nothing to
            // unsubscribe.
            if(playerProgress != null) {
				playerProgress.OnResourcesChanged -= OnResourcesHerbsChanged;
				playerProgress.OnResourcesChanged -= OnResourcesOreChanged;
				playerProgress.OnAcquiredSpecialWeaponCraftable -= OnAcquiredSpecialWeaponCraftable;
                playerProgress.OnAirstrikeAquired -= OnAirstrikeAquired;
			}

            SceneManager.sceneLoaded -= OnSceneLoaded;

			base.OnDestroy();
        }
    }
}
