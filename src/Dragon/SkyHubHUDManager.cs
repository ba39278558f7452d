/*
 * Runs the sky-hub HUD menu. When a landing spot is in range, the menu shows a region banner and
 * hold-to-land buttons for a safe area and a dungeon, with opened/total chest counts. Awake
 * registers this as the only sky-hub HUD with the game UI manager and waits for player progress to
 * load. Start finds the three button components, gives each its action id, hides every landing
 * panel and pushes this menu if it is not already on top. ShowBanner fills the panels and sets
 * which buttons respond. ShowMenu and HideMenu play the animations and show or hide objectives.
 */
using TMPro;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class SkyHubHUDManager : FrontendMenu
    {
        [SerializeField]
        private CanvasGroup m_canvasGroup;

        [SerializeField] GameObject m_landDungeonObj;
        [SerializeField] GameObject m_landSafeAreaObj;
        [SerializeField] GameObject m_landSafeOnlyAreaObj;

        [SerializeField] Transform m_landDungeonButtonHolder;
        [SerializeField] Transform m_landSafeAreaButtonHolder;
        [SerializeField] Transform m_landSafeAreaSingleButtonHolder;
        [SerializeField] TextMeshProUGUI m_landDungeonChestsHolder;
        [SerializeField] TextMeshProUGUI m_landSafeAreaChestHolder;
        [SerializeField] TextMeshProUGUI m_landSafeAreaSingleChestsHolder;

        [SerializeField] protected InputActionTagIndex actionIDLandDungeon;
        [SerializeField] protected InputActionTagIndex actionIDLandSafe;

        [SerializeField] GameObject m_havenholmeBanner;
        [SerializeField] GameObject m_valkasBanner;
        [SerializeField] GameObject m_bloodBriarBanner;

        [SerializeField] TextMeshProUGUI m_havenholmeBannerText;
        [SerializeField] TextMeshProUGUI m_valkasBannerText;
        [SerializeField] TextMeshProUGUI m_bloodBriarBannerText;

        /// <summary>
        /// These are found in Start, and ShowBanner calls SetAsActive on them, so ShowBanner needs
        /// Start to have run first.
        /// </summary>
        private PlatformButtonFillImage buttonLogicDungeon;
        private PlatformButtonFillImage buttonLogicSafe;
        private PlatformButtonFillImage buttonLogicSafeOnly;

        private int m_showHash = Animator.StringToHash("Show");
        private int m_hideHash = Animator.StringToHash("Hide");

        /// <summary>
        /// ShowBanner sets this flag and RemoveBanner clears it. ShowMenu replays the show
        /// animation only while it is true, so a menu reopened with no area in range stays hidden.
        /// </summary>
        private bool m_isShowingArea;

        protected override void Awake()
        {
            base.Awake();

            if (!DragonGlobalAccessor.DragonGameUIManager.RegisterSkyHubHUDManager(this))
            {
                Debug.LogWarning("Multiple hud managers registered.");
                Destroy(gameObject);
                // An instance that is being destroyed returns here and never subscribes to the
                // progress load.
                return;
            }

            // If progress is already loaded, OnLoadComplete is called directly; otherwise it waits
            // for the event. OnLoadComplete only unsubscribes itself.
            if (DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady())
            {
                OnLoadComplete();
            }
            else
            {
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += OnLoadComplete;
            }

            m_havenholmeBanner.SetActive(false);
            m_valkasBanner.SetActive(false);
            m_bloodBriarBanner.SetActive(false);
        }

        protected override void Start()
        {
            base.Start();

            // GetComponentInChildren returns the first match, so each holder is expected to
            // contain one button fill.
            buttonLogicSafe = m_landSafeAreaButtonHolder.GetComponentInChildren<PlatformButtonFillImage>();
            buttonLogicSafe.SetActionID(actionIDLandSafe);

            // exploring dungeon side

            buttonLogicDungeon = m_landDungeonButtonHolder.GetComponentInChildren<PlatformButtonFillImage>();
            buttonLogicDungeon.SetActionID(actionIDLandDungeon);

            // in safe or island

            buttonLogicSafeOnly = m_landSafeAreaSingleButtonHolder.GetComponentInChildren<PlatformButtonFillImage>();
            // The single-button panel uses the same landing action as the safe button in the
            // two-button panel.
            buttonLogicSafeOnly.SetActionID(actionIDLandSafe);

            m_landSafeAreaObj.SetActive(false);
            m_landSafeOnlyAreaObj.SetActive(false);
            m_landDungeonObj.SetActive(false);

            // The menu is pushed only when it is not already on top, which avoids a duplicate
            // stack entry.
            if (!Singleton<MenuManager>.Instance.IsMenuStackTop(typeof(SkyHubHUDManager)))
            {
                Singleton<MenuManager>.Instance.PushMenu(typeof(SkyHubHUDManager));
            }
        }

        private void OnLoadComplete()
        {
            DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= OnLoadComplete;
        }

        public virtual void HideMenu()
        {
            // Resetting the pending show trigger keeps a show queued in the same frame from
            // overriding the hide.
            m_animator.ResetTrigger(m_showHash);
            m_animator.SetTrigger(m_hideHash);

            DragonGlobalAccessor.DragonGameUIManager.HideObjectives(true);
        }

        public virtual void ShowMenu()
        {
            if (m_isShowingArea)
            {
                m_animator.ResetTrigger(m_hideHash);
                m_animator.SetTrigger(m_showHash);
            }

            DragonGlobalAccessor.DragonGameUIManager.ShowObjectives();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
        }

        public void RemoveBanner()
        {
            m_isShowingArea = false;
        }

        public void ShowBanner(SceneLoader.Scene safeArea, SceneLoader.Scene dungeonArea, bool safeEnabled, bool dungeonEnabled)
        {
            m_isShowingArea = true;

            // Only a pending hide trigger is cleared here; the show trigger itself comes from
            // ShowMenu.
            m_animator.ResetTrigger(m_hideHash);

            m_havenholmeBanner.SetActive(false);
            m_valkasBanner.SetActive(false);
            m_bloodBriarBanner.SetActive(false);

            string defaultString = "???";
            // BannerShow turns false only for a side-island safe area whose regions have not been
            // visited. The banner then reads "???" instead of the localized name.
            bool BannerShow = true;

            if (SceneLoader.IsSceneSideIsland(safeArea))
            {
                if(!DragonGlobalAccessor.PlayerProgress.CheckIfAnyRegionVisited(safeArea))
                {
                    // safe side banner is an island and we havnt found it yet
                    BannerShow = false;
                }
            }

            // The three region checks are independent. Each banner appears when safeArea is that
            // region's main exploration scene or one of its side islands; any other scene leaves
            // all banners hidden.
            if (safeArea == SceneLoader.Scene.Havenholm_Exploration || 
                SceneLoader.IsSceneHavenHolmeSideIslands(safeArea))
            {
                m_havenholmeBannerText.text = BannerShow ? SceneLoader.GetSceneLocalizationNameFromScene(safeArea) : defaultString;
                m_havenholmeBanner.SetActive(true);
            }
                

            if (safeArea == SceneLoader.Scene.ValkasMountain_Exploration ||
                SceneLoader.IsSceneValkasMountainSideIslands(safeArea))
            {
                m_valkasBannerText.text = BannerShow ? SceneLoader.GetSceneLocalizationNameFromScene(safeArea) : defaultString;
                m_valkasBanner.SetActive(true);
            }
                

            if (safeArea == SceneLoader.Scene.BloodBriar_Exploration ||
                SceneLoader.IsSceneBloodBriarSideIslands(safeArea))
            {
                m_bloodBriarBannerText.text = BannerShow ? SceneLoader.GetSceneLocalizationNameFromScene(safeArea) : defaultString;
                m_bloodBriarBanner.SetActive(true);
            }

            // With a dungeon, the two-button panel is shown with both chest counts, and its safe
            // button appears only if safeEnabled. Without a dungeon, only the single safe panel
            // can show. For example, safeEnabled true and dungeonEnabled false shows just
            // m_landSafeOnlyAreaObj, with text such as "3 / 7".
            if (dungeonEnabled)
            {
                m_landSafeAreaObj.SetActive(safeEnabled);
                m_landDungeonObj.SetActive(true);
                m_landSafeOnlyAreaObj.SetActive(false);

                m_landDungeonChestsHolder.text = DragonGlobalAccessor.PlayerProgress.GetOpenedChestCount(dungeonArea) + " / " + DragonGlobalAccessor.DragonGame.ChestsLibrary.GetChestCount(dungeonArea);
                m_landSafeAreaChestHolder.text = DragonGlobalAccessor.PlayerProgress.GetOpenedChestCount(safeArea) + " / " + DragonGlobalAccessor.DragonGame.ChestsLibrary.GetChestCount(safeArea);
            }
            else
            {
                m_landSafeAreaObj.SetActive(false);
                m_landDungeonObj.SetActive(false);
                m_landSafeOnlyAreaObj.SetActive(safeEnabled);

                m_landSafeAreaSingleChestsHolder.text = DragonGlobalAccessor.PlayerProgress.GetOpenedChestCount(safeArea) + " / " + DragonGlobalAccessor.DragonGame.ChestsLibrary.GetChestCount(safeArea);

            }

            // Passing false greys the button and makes it ignore hold events, so a shown but
            // disabled safe button does nothing.
            buttonLogicSafe.SetAsActive(safeEnabled);
            buttonLogicDungeon.SetAsActive(dungeonEnabled);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (DragonGlobalAccessor.DragonGame != null)
            {
                // Unsubscribing here covers a HUD destroyed before the progress load finished.
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= OnLoadComplete;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }
    }
}
