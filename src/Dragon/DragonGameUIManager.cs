/*
 * Sits between game code and the in-game UI: each UI sub-manager registers itself once into its
 * own slot, and the game then shows, hides or switches them through this class. Every call checks
 * its slot for null, so anything not yet registered is skipped. The current game state decides the
 * HUD. Exploration uses the HUD manager and flying uses the sky hub HUD, and ActivateCurrentHUD
 * also makes that HUD the only menu on the menu stack. It also clears loaded tile maps and tears
 * the game UI down.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class DragonGameUIManager : GameUIManager
    {
        /// <summary>
        /// The slots below stay null until their Register method is called, and only one manager is
        /// held per slot.
        /// </summary>
        private HUDManager m_HUDManager;
        private SkyHubHUDManager m_SkyHubHUDManager;
        private ShopIconManager m_shopIconManager;
        /// <summary>
        /// Same type as the shop icon slot, but a separate slot, so shop and revive icons can be
        /// shown and hidden on their own.
        /// </summary>
        private ShopIconManager m_reviveIconManager;
        private EnemyHealthBarManager m_enemyHealthBarManager;
        private LootPickupIndicatorManager m_lootPickupIndicatorManager;
        private BannersManager m_bannerManager;
        private ObjectiveManager m_objectivesManager;

        /// <summary>
        /// Parent transform for loaded tile maps; DeleteAllMaps destroys its children.
        /// </summary>
        [SerializeField]
        private Transform m_tileMapHolder;

        public HUDManager HUDManager { get { return m_HUDManager; } }
        public EnemyHealthBarManager EnemyHealthBarManager { get { return m_enemyHealthBarManager; } }
        public Transform TileMapHolder { get { return m_tileMapHolder; } }

        /// <summary>
        /// The first registration wins. Later calls return false and keep the existing manager.
        /// Registering null while the slot is empty returns true and leaves the slot free for a
        /// later call; the other Register methods behave the same way.
        /// </summary>
        public bool RegisterHUDManager(HUDManager hudManager)
        {
            if (m_HUDManager == null)
            {
                m_HUDManager = hudManager;
                return true;
            }
            return false;
        }

        public bool RegisterSkyHubHUDManager(SkyHubHUDManager skyHubHUBManager)
        {
            if (m_SkyHubHUDManager == null)
            {
                m_SkyHubHUDManager = skyHubHUBManager;
                return true;
            }
            return false;
        }

        public bool RegisterShopIconManager(ShopIconManager shopIconManager)
        {
            if (m_shopIconManager == null)
            {
                m_shopIconManager = shopIconManager;
                return true;
            }
            return false;
        }

        public bool RegisterReviveIconManager(ShopIconManager reviveIconManager)
        {
            if (m_reviveIconManager == null)
            {
                m_reviveIconManager = reviveIconManager;
                return true;
            }
            return false;
        }

        public bool RegisterEnemyHealthBarManager(EnemyHealthBarManager enemyHealthBarManager)
        {
            if (m_enemyHealthBarManager == null)
            {
                m_enemyHealthBarManager = enemyHealthBarManager;
                return true;
            }
            return false;
        }

        public bool RegisterLootPickupIndicatorManager(LootPickupIndicatorManager lootPickupIndicatorManager)
        {
            if (m_lootPickupIndicatorManager == null)
            {
                m_lootPickupIndicatorManager = lootPickupIndicatorManager;
                return true;
            }
            return false;
        }

        public bool RegisterBannerManager(BannersManager bannerManager)
        {
            if (m_bannerManager == null)
            {
                m_bannerManager = bannerManager;
                return true;
            }
            return false;
        }

        public bool RegisterObjectivesManager(ObjectiveManager objectivesManager)
        {
            if (m_objectivesManager == null)
            {
                m_objectivesManager = objectivesManager;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the HUD of the current state is touched. Exploration calls HideMenu on the HUD,
        /// while flying deactivates the whole sky hub object. In any other state neither HUD
        /// changes. Banners stay up unless hideBanners is true, and objectives are always hidden
        /// with the fast-hide flag set.
        /// </summary>
        public void HideAllMenus(bool hideBanners = false)
        {
            if (DragonGlobalAccessor.DragonGame.IsInExplorationState())
            {
                if (m_HUDManager != null)
                {
                    m_HUDManager.HideMenu();
                }
            }
            else if (DragonGlobalAccessor.DragonGame.GameState == GameState.Flying)
            {
                // Flying hides the sky hub by deactivating its GameObject, not through HideMenu.
                EnableSkyHubHUD(false);
            }

            if (m_enemyHealthBarManager != null)
            {
                m_enemyHealthBarManager.HideMenu();
            }

            if (m_lootPickupIndicatorManager != null)
            {
                m_lootPickupIndicatorManager.HideMenu();
            }

            if (hideBanners && m_bannerManager != null)
            {
                m_bannerManager.HideMenu();
            }

            if (m_objectivesManager != null)
            {
                m_objectivesManager.HideMenu(true);
            }
        }

        /// <summary>
        /// Not a full mirror of HideAllMenus: it shows the state's HUD, enemy health bars and loot
        /// indicators, but never banners or objectives, which come back through ShowBannerForScene,
        /// ShowBannerType or ShowObjectives.
        /// </summary>
        public void ShowAllMenus()
        {
            if (DragonGlobalAccessor.DragonGame.IsInExplorationState())
            {
                if (m_HUDManager != null)
                {
                    m_HUDManager.ShowMenu();
                }
            }
            else if (DragonGlobalAccessor.DragonGame.GameState == GameState.Flying)
            {
                // Only ShowMenu is called here, and the sky hub GameObject's active state is not
                // changed.
                if (m_SkyHubHUDManager != null)
                {
                    m_SkyHubHUDManager.ShowMenu();
                }    
            }

            if (m_enemyHealthBarManager != null)
            {
                m_enemyHealthBarManager.ShowMenu();
            }

            if (m_lootPickupIndicatorManager != null)
            {
                m_lootPickupIndicatorManager.ShowMenu();
            }
        }

        public void ShowBannerForScene(SceneLoader.Scene scene)
        {
            if (m_bannerManager != null)
            {
                m_bannerManager.ShowBannerForSceneAfterDialogues(scene);
            }
        }

        public void ShowBannerType(BannerType type, float delay)
        {
            if (m_bannerManager != null)
            {
                m_bannerManager.ShowBannerWithDelay(type, delay);
            }
        }

        public void ShowBannerUnlockedAirstrike(AirstrikeType type, float delay)
        {
            if (m_bannerManager != null)
            {
                m_bannerManager.ShowUnlockedAirstrikeWithDelay(type, delay);
            }
        }

        public void HideAllBanners()
        {
            if (m_bannerManager != null)
            {
                m_bannerManager.HideMenu();
            }
        }

        public void ShowObjectives()
        {
            if (m_objectivesManager != null)
            {
                m_objectivesManager.CheckObjectivesBanner();
            }
        }

        /// <summary>
        /// Maps a scene to an objective category. For example, Havenholm_Dungeon gives Boss, SkyHub
        /// gives Skyhub, and any scene not listed keeps the Exploration default.
        /// </summary>
        public void SetObjectiveType(SceneLoader.Scene scene)
        {
            if (m_objectivesManager != null)
            {
                ObjectiveType type = ObjectiveType.Exploration;
                switch(scene)
                {
                    case SceneLoader.Scene.BloodBriar_Dungeon:
                    case SceneLoader.Scene.Havenholm_Dungeon:
                    case SceneLoader.Scene.ValkasMountain_Dungeon:
                        {
                            type = ObjectiveType.Boss;
                        }
                        break;

                    case SceneLoader.Scene.SkyHub:
                        {
                            type = ObjectiveType.Skyhub;
                        }
                        break;
                }

                m_objectivesManager.SetObjectiveType(type);
            }
        }

        public void HideObjectives(bool fastHide)
        {
            if (m_objectivesManager != null)
            {
                m_objectivesManager.HideMenu(fastHide);
            }
        }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Nothing happens outside the exploration and flying states. In each branch the other HUD
        /// object is deactivated before this one is enabled, so both are never active together.
        /// </summary>
        public void ActivateCurrentHUD()
        {   
            if (DragonGlobalAccessor.DragonGame.IsInExplorationState())
            {
                EnableSkyHubHUD(false);
                EnableHUD(true);

                // If another menu is on top, the whole stack is cleared and this HUD is pushed, so
                // it ends up as the only menu. If it is already on top, the stack is left alone.
                if (!Singleton<MenuManager>.Instance.IsMenuStackTop(typeof(HUDManager)))
                {
                    Singleton<MenuManager>.Instance.PopAllMenus();
                    Singleton<MenuManager>.Instance.PushMenu(typeof(HUDManager));
                }
            }
            else if (DragonGlobalAccessor.DragonGame.GameState == GameState.Flying)
            {
                EnableHUD(false);
                EnableSkyHubHUD(true);

                if (!Singleton<MenuManager>.Instance.IsMenuStackTop(typeof(SkyHubHUDManager)))
                {
                    Singleton<MenuManager>.Instance.PopAllMenus();
                    Singleton<MenuManager>.Instance.PushMenu(typeof(SkyHubHUDManager));
                }
            }
        }

        public void EnableHUD(bool enable)
        {
            if (m_HUDManager != null && m_HUDManager.gameObject != null)
            {
                m_HUDManager.gameObject.SetActive(enable);
            }
        }

        public void EnableSkyHubHUD(bool enable)
        {
            if (m_SkyHubHUDManager != null && m_SkyHubHUDManager.gameObject != null)
            {
                m_SkyHubHUDManager.gameObject.SetActive(enable);
            }
        }

        /// <summary>
        /// When leaving an area, the banner is removed before the menu is hidden. Otherwise only
        /// the menu is hidden and the banner is kept.
        /// </summary>
        public void HideSkyHubHUD(bool exitingArea = false)
        {
            if (m_SkyHubHUDManager != null && m_SkyHubHUDManager.gameObject != null)
            {
                if (exitingArea)
                {
                    m_SkyHubHUDManager.RemoveBanner();
                }
                
                m_SkyHubHUDManager.HideMenu();
            }
        }

        /// <summary>
        /// The GameObject is activated first, so ShowBanner and ShowMenu act on an active object
        /// even if HideAllMenus deactivated it while flying.
        /// </summary>
        public void EnableSkyHubHUDWithArea(SceneLoader.Scene safeScene, SceneLoader.Scene dungeonScene, bool isSafeEnabled, bool isDungeonEnabled)
        {
            if (m_SkyHubHUDManager != null && m_SkyHubHUDManager.gameObject != null)
            {
                m_SkyHubHUDManager.gameObject.SetActive(true);
                m_SkyHubHUDManager.ShowBanner(safeScene, dungeonScene, isSafeEnabled, isDungeonEnabled);
                m_SkyHubHUDManager.ShowMenu();
            }
        }

        /// <summary>
        /// The tile map menu is removed from the menu manager before its map objects are destroyed.
        /// </summary>
        public void DeleteAllMaps()
        {
            Singleton<MenuManager>.Instance.RemoveTileMapMenu();

            if (m_tileMapHolder != null && m_tileMapHolder.childCount > 0)
            {
                // Walks the children from last to first, so GetChild indices stay valid however
                // the child count changes during the loop.
                for (int i = m_tileMapHolder.childCount - 1; i >= 0; i--)
                {
                    Transform child = m_tileMapHolder.GetChild(i);
                    if (child != null && child.gameObject != null)
                    {
                        Debug.Log("Destroying Map " + child.name);
                        GameObject.Destroy(child.gameObject);
                    }
                }
            }
        }

        public void ShowCantTransitionDialog()
        {
            if (m_HUDManager == null)
            {
                return;
            }

            m_HUDManager.ShowCantTransitionDialog();
        }

        public void HideCantTransitionDialog()
        {
            if (m_HUDManager == null)
            {
                return;
            }

            m_HUDManager.HideCantTransitionDialog();
        }


        public void ShowShopIcon(Transform toFollow)
        {
            if (m_shopIconManager != null)
            {
                m_shopIconManager.ShowIcon(toFollow);
            }
        }

        public void HideShopIcon()
        {
            if (m_shopIconManager != null)
            {
                m_shopIconManager.HideIcon();
            }
        }

        public void ShowReviveIcon(Transform toFollow)
        {
            if (m_reviveIconManager != null)
            {
                m_reviveIconManager.ShowIcon(toFollow);
            }
        }

        public void HideReviveIcon()
        {
            if (m_reviveIconManager != null)
            {
                m_reviveIconManager.HideIcon();
            }
        }

        /// <summary>
        /// The banner manager's object is destroyed on its own before this object. The global
        /// reference is cleared so later lookups through GlobalAccessor no longer reach this
        /// instance.
        /// </summary>
        public void DestroyGameUI()
        {
            if (m_bannerManager != null && m_bannerManager.gameObject != null)
            {
                GameObject.Destroy(m_bannerManager.gameObject);
            }
            
            GlobalAccessor.GameUIManager = null;

            if (gameObject != null)
            {
                GameObject.Destroy(gameObject);
            }
        }
    }
}
