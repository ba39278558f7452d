/*
 * Shows one full-screen banner at a time for areas, bosses and airstrike unlocks, and persists
 * across scene loads as a single registered instance. Requests arrive through
 * ShowBannerForSceneAfterDialogues, ShowBannerWithDelay or ShowUnlockedAirstrikeWithDelay. Each
 * request cancels any pending one and starts a coroutine that waits, then calls
 * InternalShowBanner, which hides every banner, enables the chosen one and fires the Show trigger.
 * Only the latest request is tracked in m_showingCoroutine. The coroutines run on DragonGame
 * rather than on this component, so every stop also goes through DragonGame.
 */
using System.Collections;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class BannersManager : BaseObject
    {
        [SerializeField]
        private GameObject m_HHExterior = null;

        [SerializeField]
        private GameObject m_HHCampground = null;

        [SerializeField]
        private GameObject m_HHDungeon = null;

        [SerializeField]
        private GameObject m_HHBoss = null;

        [SerializeField]
        private GameObject m_HHHotburple = null;

        [SerializeField]
        private GameObject m_VMExterior = null;

        [SerializeField]
        private GameObject m_VMDungeon = null;

        [SerializeField]
        private GameObject m_VMBoss = null;

        [SerializeField]
        private GameObject m_VMStormcutter = null;

        [SerializeField]
        private GameObject m_BBExterior = null;

        [SerializeField]
        private GameObject m_BBDungeon = null;

        [SerializeField]
        private GameObject m_BBBoss = null;

        [SerializeField]
        private GameObject m_BBCrimsonGoregutter = null;

        [SerializeField]
        private GameObject m_BossEir = null;

        [SerializeField]
        private GameObject m_unlockedAirstrike = null;

        [SerializeField]
        private Animator m_animator = null;

        [SerializeField]
        private Animator m_animatorAirstrike = null;

        [SerializeField]
        private GameObject m_deadlyNadder = null;

        [SerializeField]
        private GameObject m_hotburple = null;

        [SerializeField]
        private GameObject m_hobgobbler = null;

        [SerializeField]
        private GameObject m_skrill = null;

        [SerializeField]
        private GameObject m_stormcutter = null;

        /// <summary>
        /// Cloned once in Start and parented under this object, so it travels across scene loads
        /// with it.
        /// </summary>
        [SerializeField]
        private GameObject m_objectivesManagerBannerPrefab = null;

        /// <summary>
        /// Real-time settle delay for the after-dialogue wait, used before checking starts and
        /// again after each time the dialogue and menu conditions clear.
        /// </summary>
        [SerializeField]
        private float m_delayedTimeAfterDialogues = 2.0f;

        [Header("Airstrikes")]
        [SerializeField]
        private float m_delayToFireUnlockAnim = 1.5f;

        /// <summary>
        /// Handle of the one pending delayed show; cleared when the banner actually shows or when
        /// HideMenu cancels it.
        /// </summary>
        private Coroutine m_showingCoroutine = null;

        /// <summary>
        /// Trigger hashes are computed once, so the animator calls do not hash the names each time.
        /// </summary>
        private int m_animatorShow = Animator.StringToHash("Show");
        private int m_animatorForceHide = Animator.StringToHash("ForceHide");

        protected override void Start()
        {
            base.Start();
            // Registration fails when another manager already holds the slot. The newcomer then
            // destroys its whole object and returns before DontDestroyOnLoad or the prefab clone,
            // so only the first instance persists.
            if (!DragonGlobalAccessor.DragonGameUIManager.RegisterBannerManager(this))
            {
                Debug.LogWarning("Multiple Banner managers registered.");
                Destroy(this.gameObject);
                return;
            }
            DontDestroyOnLoad(this.gameObject);

            GameObject gameObject = Instantiate(m_objectivesManagerBannerPrefab);
            gameObject.transform.SetParent(transform, false);
        }


        public void ShowBannerForSceneAfterDialogues(SceneLoader.Scene scene)
        {
            // This initial value is always replaced, because every scene either assigns its own
            // type and breaks, or returns. Havenholm_Exploration maps to the campground banner,
            // not the exterior one. Scenes without a banner return before any coroutine is
            // touched, so a request already pending keeps running.
            BannerType type = BannerType.HavenHolmeCampground;
            switch (scene)
            {
                case SceneLoader.Scene.BloodBriar_Dungeon:
                    type = BannerType.BloodBriarDungeon;
                    break;
                case SceneLoader.Scene.BloodBriar_Exploration:
                    type = BannerType.BloodBriarExterior;
                    break;
                case SceneLoader.Scene.Havenholm_Dungeon:
                    type = BannerType.HavenHolmeDungeon;
                    break;
                case SceneLoader.Scene.Havenholm_Exploration:
                    type = BannerType.HavenHolmeCampground;
                    break;
                case SceneLoader.Scene.ValkasMountain_Dungeon:
                    type = BannerType.ValkasDungeon;
                    break;
                case SceneLoader.Scene.ValkasMountain_Exploration:
                    type = BannerType.ValkasExterior;
                    break;
                case SceneLoader.Scene.Intro:
                case SceneLoader.Scene.Frontend:
                case SceneLoader.Scene.SkyHub:
                case SceneLoader.Scene.Combat_Test:
                case SceneLoader.Scene.Dialogue_Test:
                case SceneLoader.Scene.Havenholme_SideIsland_1:
                case SceneLoader.Scene.Valkas_SideIsland_1:
                case SceneLoader.Scene.BloodBriar_SideIsland_1:
                case SceneLoader.Scene.Havenholme_SideIsland_2:
                case SceneLoader.Scene.Valkas_SideIsland_2:
                case SceneLoader.Scene.BloodBriar_SideIsland_2:
                case SceneLoader.Scene.Vanaheim:
                    return;
                case SceneLoader.Scene.Havenholm_Boss:
                    type = BannerType.HavenHolmeBoss;
                    break;
                case SceneLoader.Scene.ValkasMountain_Boss:
                    type = BannerType.ValkasBoss;
                    break;
                case SceneLoader.Scene.BloodBriar_Boss:
                    type = BannerType.BloodBriarBoss;
                    break;
                default:
                    return;
            }

            // Stopping the old coroutine first means a second request within the delay replaces
            // the first instead of showing two banners in turn.
            if (m_showingCoroutine != null)
            {
                DragonGlobalAccessor.DragonGame.StopCoroutine(m_showingCoroutine);
            }

            m_showingCoroutine = DragonGlobalAccessor.DragonGame.StartCoroutine(DelayedCheckToFireBannerAfterDialogues(type, m_delayedTimeAfterDialogues));
        }

        private IEnumerator DelayedCheckToFireBannerAfterDialogues(BannerType type, float delayTime)
        {
            // Polls once per frame until the dialogue executor singleton exists, since the checks
            // below dereference it.
            while (!Singleton<DialogueExecutor>.HasInstance)
            {
                yield return null;
            }

            // If no dialogue is running yet, a real-time pause comes first, so a dialogue that
            // starts within that window is still waited for below.
            if (!Singleton<DialogueExecutor>.Instance.Executing)
            {
                yield return new WaitForSecondsRealtime(m_delayedTimeAfterDialogues);
            }

            // The banner needs no running dialogue and HUDManager at the top of the menu stack.
            // The inner loop waits frame by frame until both hold. The outer loop then waits the
            // settle delay and checks again, so the banner shows only if both still hold after
            // that pause. Real-time waits keep running when Time.timeScale is zero.
            while (Singleton<DialogueExecutor>.Instance.Executing || !Singleton<MenuManager>.Instance.IsMenuStackTop(typeof(HUDManager)))
            {
                while (Singleton<DialogueExecutor>.Instance.Executing || !Singleton<MenuManager>.Instance.IsMenuStackTop(typeof(HUDManager)))
                {
                    yield return null;
                }
                // wait and check again
                yield return new WaitForSecondsRealtime(m_delayedTimeAfterDialogues);

            }

            InternalShowBanner(type);
        }
        
        /// <summary>
        /// Shows the banner after delayTime seconds of real time, with no dialogue or menu checks.
        /// </summary>
        public void ShowBannerWithDelay(BannerType type, float delayTime)
        {
            if (m_showingCoroutine != null)
            {
                DragonGlobalAccessor.DragonGame.StopCoroutine(m_showingCoroutine);
            }

            m_showingCoroutine = DragonGlobalAccessor.DragonGame.StartCoroutine(DelayedCheckToFireBannerInDialogue(type, delayTime));
        }

        public void ShowUnlockedAirstrikeWithDelay(AirstrikeType type, float delayTime)
        {
            if (m_showingCoroutine != null)
            {
                DragonGlobalAccessor.DragonGame.StopCoroutine(m_showingCoroutine);
            }

            // Leaves exactly the dragon object matching the type active and turns the others off;
            // a type matching none of the five leaves all of them hidden.
            m_deadlyNadder.SetActive(type == AirstrikeType.DeadlyNadder);
            m_hobgobbler.SetActive(type == AirstrikeType.Hobgobbler);
            m_hotburple.SetActive(type == AirstrikeType.Hotburple);
            m_stormcutter.SetActive(type == AirstrikeType.Stormcutter);
            m_skrill.SetActive(type == AirstrikeType.Skrill);

            m_showingCoroutine = DragonGlobalAccessor.DragonGame.StartCoroutine(DelayedCheckToFireBannerInDialogue(BannerType.UnlockedAirStrike, delayTime));
        }

        private IEnumerator DelayedCheckToFireBannerInDialogue(BannerType type, float delayTime)
        {
            yield return new WaitForSecondsRealtime(delayTime);
            InternalShowBanner(type);
        }

        private void InternalShowBanner (BannerType type)
        {
            // Clearing everything first keeps at most one banner active, whatever was showing
            // before.
            HideAllBanners();

            switch (type)
            {
                case BannerType.HavenHolmeExterior:
                    m_HHExterior.SetActive(true);
                    break;
                case BannerType.HavenHolmeCampground:
                    m_HHCampground.SetActive(true);
                    break;
                case BannerType.HavenHolmeDungeon:
                    m_HHDungeon.SetActive(true);
                    break;
                case BannerType.HavenHolmeBoss:
                    m_HHBoss.SetActive(true);
                    break;
                case BannerType.BossHotBurple:
                    m_HHHotburple.SetActive(true);
                    break;
                case BannerType.ValkasExterior:
                    m_VMExterior.SetActive(true);
                    break;
                case BannerType.ValkasDungeon:
                    m_VMDungeon.SetActive(true);
                    break;
                case BannerType.ValkasBoss:
                    m_VMBoss.SetActive(true);
                    break;
                case BannerType.BossStormCutter:
                    m_VMStormcutter.SetActive(true);
                    break;
                case BannerType.BloodBriarExterior:
                    m_BBExterior.SetActive(true);
                    break;
                case BannerType.BloodBriarDungeon:
                    m_BBDungeon.SetActive(true);
                    break;
                case BannerType.BloodBriarBoss:
                    m_BBBoss.SetActive(true);
                    break;
                case BannerType.BossCrimsonGoreGutter:
                    m_BBCrimsonGoregutter.SetActive(true);
                    break;
                case BannerType.BossEir:
                    m_BossEir.SetActive(true);
                    break;
                // The airstrike animator's stale Show trigger is cleared now and set again after
                // m_delayToFireUnlockAnim by a separate coroutine. That coroutine is not stored in
                // m_showingCoroutine, so HideMenu and later requests do not stop it.
                case BannerType.UnlockedAirStrike:
                    m_unlockedAirstrike.SetActive(true);
                    m_animatorAirstrike.ResetTrigger(m_animatorShow);
                    DragonGlobalAccessor.DragonGame.StartCoroutine(DelayedUnlockAirstrikeAnim());
                    break;

            }

            // Resetting before setting drops a Show trigger that was set but not yet consumed, so
            // the animator sees one fresh trigger. This runs for every type, including one no case
            // handles, which leaves all banners hidden.
            m_animator.ResetTrigger(m_animatorShow);
            m_animator.SetTrigger(m_animatorShow);
            // The tracked work is done, so the handle is cleared and later requests skip the stop
            // call.
            m_showingCoroutine = null;
        }

        private IEnumerator DelayedUnlockAirstrikeAnim ()
        {
            yield return new WaitForSecondsRealtime(m_delayToFireUnlockAnim);
            m_animatorAirstrike.SetTrigger(m_animatorShow);
        }

        private void HideAllBanners ()
        {
            m_HHExterior.SetActive(false);
            m_HHCampground.SetActive(false);
            m_HHDungeon.SetActive(false);
            m_HHBoss.SetActive(false);
            m_HHHotburple.SetActive(false);
            m_VMExterior.SetActive(false);
            m_VMDungeon.SetActive(false);
            m_VMBoss.SetActive(false);
            m_VMStormcutter.SetActive(false);
            m_BBExterior.SetActive(false);
            m_BBDungeon.SetActive(false);
            m_BBBoss.SetActive(false);
            m_BBCrimsonGoregutter.SetActive(false);
            m_BossEir.SetActive(false);
            m_unlockedAirstrike.SetActive(false);
        }

        public void HideMenu()
        {
            
            // Cancelling the pending request first stops a delayed banner from appearing after the
            // hide.
            if (m_showingCoroutine != null)
            {
                DragonGlobalAccessor.DragonGame.StopCoroutine(m_showingCoroutine);
                m_showingCoroutine = null;
            }
            HideAllBanners();

            // Clearing Show before setting ForceHide keeps a queued Show from replaying after the
            // forced hide.
            m_animator.ResetTrigger(m_animatorShow);
            m_animator.SetTrigger(m_animatorForceHide);
            
        }

        protected override void OnDestroy()
        {
            // The coroutine belongs to DragonGame, so it would keep running after this object is
            // destroyed unless it is stopped here. The null check covers DragonGame already being
            // gone.
            if (DragonGlobalAccessor.DragonGame != null)
            {
                if (m_showingCoroutine != null)
                {
                    DragonGlobalAccessor.DragonGame.StopCoroutine(m_showingCoroutine);
                }
            }

            base.OnDestroy();
        }
    }
}
