/*
 * Keeps the HUD press-and-hold prompt for taking off or returning to the entrance in step with
 * what the dragon input manager allows. UpdateUI chooses one of three looks: take-off, escape, or
 * a greyed inactive image whose type depends on dungeon or outdoor exploration. It changes nothing
 * outside those two game states. Update calls it every frame in those states, and combat, scene
 * transition, region, dialogue, death, revive, dragon stage and boss objective events call it as
 * well. Start hooks the game-level events, DelayedInitialize hooks player progress once it has
 * loaded, and PerLevelInit hooks each level's players and region manager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
    public class HUD_PatchTakeOff : BaseObject
    {
        [SerializeField]
        private AddPressAndHoldButton m_buttonImage;

        [SerializeField]
        private Image m_takeOffImage;
        [SerializeField]
        private Image m_escapeImage;

        [SerializeField]
        private GameObject m_hideComponants;

        [SerializeField]
        private Color m_greyOutColour;

        /// <summary>
        /// Set in DelayedInitialize and null until progress has loaded; UpdateUI checks for null
        /// before reading the dragon stage.
        /// </summary>
        private PlayerProgress m_playerProgress;

        protected override void Start()
        {
            base.Start();
            if( DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady() )
            {
                DelayedInitialize();
            }
            else
            {
                // DelayedInitialize removes itself from this event when it runs, so it initialises
                // once per load.
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += DelayedInitialize;
            }

            DragonGlobalAccessor.DragonGame.OnCombatStart += UpdateUI;
            DragonGlobalAccessor.DragonGame.OnCombatEnd += UpdateUI;
            DragonGlobalAccessor.DragonGame.OnSceneTransitionComplete += PerLevelInit;
            Singleton<DialogueExecutor>.Instance.OnDialogueFinished += OnDialogueFinished;

            UpdateUI();
        }

        private void DelayedInitialize()
        {
            DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= DelayedInitialize;

            m_playerProgress = DragonGlobalAccessor.PlayerProgress;
            m_playerProgress.OnDragonStageChanged -= OnDragonStageChanged;
            m_playerProgress.OnDragonStageChanged += OnDragonStageChanged;
            m_playerProgress.OnObjectiveCompleted -= OnObjectiveCompleted;
            m_playerProgress.OnObjectiveCompleted += OnObjectiveCompleted;
        }

        private void PerLevelInit()
        {
            DragonGame game = DragonGlobalAccessor.DragonGame;
            Player humanPlayer = game.GetExplorationPlayerOfType(ExplorationCharacterType.Human);
            // Levels without a human exploration player get no death, revive or region hooks; the
            // call then returns before the UpdateUI refresh.
            if (humanPlayer == null)
            {
                return;
            }

            CombatHandler human = humanPlayer.GetCombatHandler();
            CombatHandler dragon = game.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon).GetCombatHandler();

            // Death and revive of either character can change what the input manager allows, so
            // both trigger a refresh.
            human.OnDeath      += UpdateUI;
            dragon.OnDeath     += UpdateUI;
            human.OnRevive     += UpdateUI;
            dragon.OnRevive    += UpdateUI;

            // Region events are hooked only when a RegionManager exists in the new level.
            // Remove-then-add stops repeated scene transitions from doubling the handler.
            if (RegionManager.Instanced)
            {
                RegionManager.Instance.OnRegionActivated -= OnChangeRegion;
                RegionManager.Instance.OnRegionActivated += OnChangeRegion;
            }

            UpdateUI();
        }

        private void OnChangeRegion(Region region)
        {
            UpdateUI();
        }

        private void OnDialogueFinished(string dialogueID)
        {
            UpdateUI();
        }

        private void OnDragonStageChanged(DragonStage stage)
        {
            UpdateUI();
        }

        private void OnObjectiveCompleted(PlayerProgress.ObjectiveCompleted objectiveCompleted)
        {
            // Only the BloodBriarDungeonBoss1 objective triggers a refresh; any other completed
            // objective is ignored.
            bool completedAdultBoss1 = objectiveCompleted == PlayerProgress.ObjectiveCompleted.BloodBriarDungeonBoss1;

            if (completedAdultBoss1)
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// Polls every frame during exploration, so the prompt follows CanTakeOff and
        /// CanReturnToEntrance even when no event fires.
        /// </summary>
        private void Update()
        {
            DragonGame game = DragonGlobalAccessor.DragonGame;
            if (game.GameState == GameState.Exploration || game.GameState == GameState.ExplorationDungeon)
            {
                UpdateUI();
            }
        }

        private void UpdateUI()
        {
            DragonGame game = DragonGlobalAccessor.DragonGame;
            DragonInputManager dragonInput = DragonGlobalAccessor.DragonInputManager;

            if (game.GameState == GameState.Exploration || game.GameState == GameState.ExplorationDungeon)
            {
                // Take-off is checked first, so when both actions are possible the take-off image
                // is shown.
                if (dragonInput.CanTakeOff(false))
                {
                    if (m_hideComponants != null)
                    {
                        m_hideComponants.SetActive(true);
                    }
                    m_escapeImage.color = Color.white;
                    m_takeOffImage.color = Color.white;
                    m_escapeImage.gameObject.SetActive(false);
                    m_takeOffImage.gameObject.SetActive(true);
                    m_buttonImage.ButtonFill.SetAsActive(true);
                }
                else if (dragonInput.CanReturnToEntrance(false))
                {
                    if (m_hideComponants != null)
                    {
                        m_hideComponants.SetActive(true);
                    }
                    m_escapeImage.color = Color.white;
                    m_takeOffImage.color = Color.white;
                    m_escapeImage.gameObject.SetActive(true);
                    m_takeOffImage.gameObject.SetActive(false);
                    m_buttonImage.ButtonFill.SetAsActive(true);
                }
                else
                {
                    // Neither action is possible: a dungeon shows the greyed escape image.
                    // Outdoors shows the greyed take-off image, and the whole group is hidden
                    // while progress is unloaded or the dragon is still at the Baby stage.
                    if (game.GameState == GameState.ExplorationDungeon)
                    {
                        m_hideComponants.SetActive(true);
                        m_escapeImage.gameObject.SetActive(true);
                        m_takeOffImage.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_hideComponants.SetActive(m_playerProgress != null && m_playerProgress.GetCurrentDragonStage() != DragonStage.Baby);
                        m_escapeImage.gameObject.SetActive(false);
                        m_takeOffImage.gameObject.SetActive(true);
                    }

                    m_escapeImage.color = m_greyOutColour;
                    m_takeOffImage.color = m_greyOutColour;
                    // Turning the fill off here keeps the greyed prompt from showing hold
                    // progress.
                    m_buttonImage.ButtonFill.SetAsActive(false);
                }
            }
        }

        protected override void OnDestroy()
        {
            // Each source is checked before removal, because the game, progress, region manager or
            // dialogue singleton may be destroyed first.
            if (DragonGlobalAccessor.DragonGame != null)
            {
                DragonGlobalAccessor.DragonGame.OnSceneTransitionComplete -= PerLevelInit;
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= DelayedInitialize;

                DragonGlobalAccessor.DragonGame.OnCombatStart -= UpdateUI;
                DragonGlobalAccessor.DragonGame.OnCombatEnd -= UpdateUI;
            }
            if (DragonGlobalAccessor.PlayerProgress != null)
            {
                DragonGlobalAccessor.PlayerProgress.OnDragonStageChanged -= OnDragonStageChanged;
                DragonGlobalAccessor.PlayerProgress.OnObjectiveCompleted -= OnObjectiveCompleted;
            }
            if (RegionManager.Instanced)
            {
                RegionManager.Instance.OnRegionActivated -= OnChangeRegion;
            }
            if (Singleton<DialogueExecutor>.HasInstance)
            {
                Singleton<DialogueExecutor>.Instance.OnDialogueFinished -= OnDialogueFinished;
            }

            base.OnDestroy();
        }
    }
}
