/*
 * Drives one exploration character and decides whether player input or the AI body moves it. Awake
 * caches the sibling components and registers the character with the game. Start compares its type
 * with the current exploration player, turns on either PlayerMovement and EnvironmentInteractions
 * or the AI body and AI movement, and subscribes to hit, death, revive and switch-player events. A
 * player switch is applied at once, or deferred by a coroutine while an attack, dodge,
 * animation-controlled state or lock zone blocks it. Landing, take-off, dialogue and scripted
 * destinations hand the character to the AI body for a while, and SetupNewController gives control
 * back afterwards.
 */
using UnityEngine;
using System.Collections;
using Sellaren.Dragon;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Implements IInteractable so the other character can revive this one while it is knocked out.
    /// </summary>
    public class Player : BaseObject, IInteractable
    {
        private PlayerMovement m_playerMovement;
        private AIMovement m_aiMovement;
        private PlayerAnimatorController m_animatorController;
        private InventoryMapper m_inventoryMapper;
        private CharacterStatus m_status;
        private EnvironmentInteractions m_interactions;
        private CombatHandler m_combatHandler;
        private SurfaceTracker m_surfaceTracker;
        /// <summary>
        /// This character's own AI body, which is active only while the character is not
        /// player-controlled.
        /// </summary>
        private AIStateMachineBodyCompanion m_aiBody;
        /// <summary>
        /// The other exploration character's AI body, resolved in Start and told whenever this
        /// character takes a hit.
        /// </summary>
        private AIStateMachineBodyCompanion m_companionAI;

        /// <summary>
        /// True when this character's type is the current exploration player. It is set in Start
        /// and OnSwitchPlayer, and forced true on take-off.
        /// </summary>
        private bool m_isPlayerControlled;
        /// <summary>
        /// Handle to a pending deferred switch. OnSwitchPlayer keeps it so a second switch can stop
        /// that switch.
        /// </summary>
        private IEnumerator m_switchControllerCoroutine;
        private bool m_isDelayingControllerSwitch;
        private CapsuleCollider m_collider;
        private bool m_isOpeningChest = false;
        private int m_fogBlockers = 0;

        /// <summary>
        /// These prop joints are hidden during landing and take-off and shown again when the
        /// landing ends.
        /// </summary>
        [SerializeField] Transform m_propJntL;
        [SerializeField] Transform m_propJntR;

        [SerializeField] GameObject m_playerModel;

        [SerializeField] GameObject m_hornOfDramillion;

        [SerializeField] private ExplorationCharacterType m_playerType;
        [SerializeField] private Transform m_playerAnimTransform;

        /// <summary>
        /// This coroutine runs on DragonGame, not on this object, so it has to be stopped through
        /// DragonGame, as OnDestroy does.
        /// </summary>
        private Coroutine m_waitForPlayerCoroutine;

        public Surface CurrentSurface
        {
            get { return m_surfaceTracker.CurrentSurface; }
        }

        public LayerMask GroundLayers
        {
            get { return m_surfaceTracker.GroundLayers; }
        }

        public ExplorationCharacterType CharacterType
        {
            get { return m_playerType; }
        }

        public CombatHandler GetCombatHandler()
        {
            return m_combatHandler;
        }

        public bool IsAttacking
        {
            // Reads as false when the character has no CombatHandler.
            get { return m_combatHandler != null ? m_combatHandler.IsAttacking : false; }
        }

        /// <summary>
        /// Attacking is refused mid-attack, during a dodge, or while an animation drives the
        /// character.
        /// </summary>
        public bool CanAttack
        {
            get
            {
                return !IsAttacking &&
                    MovementState != MovementState.AnimationControlled &&
                    MovementState != MovementState.Dodge;
            }
        }

        /// <summary>
        /// True only mid-attack and only when the combat handler reports the attack can be
        /// cancelled into a dodge.
        /// </summary>
        public bool CanDodgeWhileAttacking
        {
            get { return IsAttacking && m_combatHandler.CanDodge; }
        }

        public bool IsBlocking
        {
            get { return m_combatHandler != null ? m_combatHandler.IsBlocking : false; }
        }

        /// <summary>
        /// The combat handler's own check comes first. During an attack, blocking follows the
        /// dodge-cancel rule. Otherwise the character must not already be blocking, dodging or
        /// animation-controlled.
        /// </summary>
        public bool CanBlock
        {
            get
            {
                if (!m_combatHandler.CanBlock())
                {
                    return false;
                }

                if (IsAttacking)
                {
                    return CanDodgeWhileAttacking;
                }

                return !IsBlocking &&
                    MovementState != MovementState.AnimationControlled &&
                    MovementState != MovementState.Dodge;
            }
        }

        /// <summary>
        /// A knocked-out character cannot take part in a swap, and neither can one that is
        /// attacking, dodging or animation-controlled.
        /// </summary>
        public bool CanSwapPlayer
        {
            get
            {
                return !IsAttacking &&
                    MovementState != MovementState.AnimationControlled &&
                    MovementState != MovementState.Dodge &&
                    !m_status.IsKnockedOut;
            }
        }

        /// <summary>
        /// A Dragon-type character has no weapon, so it logs an error and returns Axe as a
        /// fallback. Other types cast the combat handler to PlayerHumanCombatHandler.
        /// </summary>
        public PlayerWeaponType CurrentWeaponType
        {
            get
            {
                if (CharacterType == ExplorationCharacterType.Dragon)
                {
                    Debug.LogError("Trying to get the weapon type of Patch. This does not exist.");
                    return PlayerWeaponType.Axe;
                }

                return (m_combatHandler as PlayerHumanCombatHandler).GetWeaponType();
            }
        }

        public MovementState MovementState
        {
            get
            {
                return m_status.movementState;
            }
        }

        public InventoryMapper InventoryMapper
        {
            get { return m_inventoryMapper; }
        }

        public bool IsKnockedOut
        {
            get { return m_status.IsKnockedOut; }
        }

        public bool IsTrapped
        {
            get { return m_status.IsTrapped; }
        }

        /// <summary>
        /// AIState and CombatState both come from this character's own AI body.
        /// </summary>
        public AIStateMachineBody.AIState AIState
        {
            get { return m_aiBody.GetCurrentState(); }
        }

        public CombatState CombatState
        {
            get { return m_aiBody.IsInCombat(); }
        }

        public bool CurrentlySwitchingController
        {
            get { return m_isDelayingControllerSwitch; }
        }

        public bool IsPlayerControlled
        {
            get { return m_isPlayerControlled; }
        }

        /// <summary>
        /// While this is true a controller switch waits: in animation-controlled, attack or dodge
        /// state, or while SwitchLockZone.CanSwitch is false.
        /// </summary>
        private bool BlockControllerSwitching
        {
            get
            {
                return MovementState == MovementState.AnimationControlled ||
              MovementState == MovementState.PlayerAttack ||
              MovementState == MovementState.Dodge ||
              !SwitchLockZone.CanSwitch;
            }
        }

        public bool CanSwitchWeapon
        {
            get { return !IsAttacking; }
        }

        /// <summary>
        /// Checks run in order: no open chest and no game-wide combat; then only Idle, Run or
        /// Sprint; then not attacking, blocking or knocked out, and no dialogue running.
        /// </summary>
        public bool CanInteract
        {
            get
            {
                if (IsOpeningChest ||
                    DragonGlobalAccessor.DragonGame.CurrentCombatState != COMBAT_STATE.NOT_IN_COMBAT)
                {
                    return false;
                }

                if (MovementState != MovementState.Idle &&
                    MovementState != MovementState.Run &&
                    MovementState != MovementState.Sprint)
                {
                    return false;
                }

                if (IsAttacking ||
                    IsBlocking ||
                    m_status.IsKnockedOut ||
                    (Singleton<DialogueExecutor>.HasInstance && Singleton<DialogueExecutor>.Instance.Executing))
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsOpeningChest
        {
            get { return m_isOpeningChest; }
            set { m_isOpeningChest = value; }
        }

        public AIMovement AIMovement
        {
            get { return m_aiMovement; }
            set { m_aiMovement = value; }
        }

        public AIStateMachineBody AIBody
        {
            get { return m_aiBody; }
        }

        /// <summary>
        /// Registration happens here so that Start on either character can look up the current and
        /// non-current players through the game.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            DragonGlobalAccessor.DragonGame.RegisterExplorationPlayer(m_playerType, this);
            m_playerMovement = GetComponent<PlayerMovement>();
            m_aiMovement = GetComponent<AIMovement>();
            m_combatHandler = GetComponent<CombatHandler>();
            m_surfaceTracker = GetComponent<SurfaceTracker>();
            m_animatorController = GetComponent<PlayerAnimatorController>();
            m_inventoryMapper = GetComponent<InventoryMapper>();
            m_status = GetComponent<CharacterStatus>();
            m_interactions = GetComponent<EnvironmentInteractions>();
            m_aiBody = GetComponent<AIStateMachineBodyCompanion>();
            m_collider = GetComponent<CapsuleCollider>();
        }

        protected override void Start()
        {
            base.Start();

            DragonGame dg = DragonGlobalAccessor.DragonGame;
            ExplorationCharacterType currentCharacter = dg.GetCurrentExplorationPlayerType();

            // The character whose type matches the game's current exploration player gets input,
            // and the other is AI-driven.
            m_isPlayerControlled = currentCharacter == m_playerType;
            m_playerMovement.enabled = m_isPlayerControlled;
            m_interactions.enabled = m_isPlayerControlled;

            AIMovement.FollowPlayer();
            // AI movement is enabled only for the non-controlled character. It is passed the
            // current PlayerMovement velocity.
            AIMovement.EnableMovement(!m_isPlayerControlled, m_playerMovement.Velocity);
            m_animatorController.enabled = true;
            m_animatorController.IsCurrentPlayer = m_isPlayerControlled;

            // Both branches resolve the other character: when not controlled that is the current
            // player, otherwise the non-current one.
            if (!m_isPlayerControlled)
            {
                m_companionAI = dg.GetCurrentExplorationPlayer().GetComponent<AIStateMachineBodyCompanion>();
            }
            else
            {
                m_companionAI = dg.GetNonCurrentExplorationPlayer().GetComponent<AIStateMachineBodyCompanion>();
            }

            // Each light or heavy hit notifies the other character's AI and this character's own
            // AI. OnDestroy removes the same handlers.
            if (m_companionAI != null)
            {
                m_combatHandler.OnLightHitTaken += m_companionAI.PlayerGettingAttacked;
                m_combatHandler.OnHeavyHitTaken += m_companionAI.PlayerGettingAttacked;
            }

            m_combatHandler.OnLightHitTaken += m_aiBody.GettingAttacked;
            m_combatHandler.OnHeavyHitTaken += m_aiBody.GettingAttacked;

            dg.OnSwitchPlayer += OnSwitchPlayer;

            m_combatHandler.OnDeath += OnDeath;
            m_combatHandler.OnRevive += OnRevive;

            m_surfaceTracker.SetGroundLayers(GroundLayers);

            if (m_aiBody != null)
                m_aiBody.setActive(!m_isPlayerControlled);

            SetupAnimator();

            if (m_hornOfDramillion != null)
            {
                m_hornOfDramillion.SetActive(false);
            }
        }

        /// <summary>
        /// Gives this Player to every PlayerAnimationStateBehaviour on the animator so those state
        /// behaviours can call back into it. Nothing happens when there is no animator controller.
        /// </summary>
        public void SetupAnimator()
        {
            if (m_animatorController != null)
            {
                PlayerAnimationStateBehaviour[] behaviours = m_animatorController.Animator.GetBehaviours<PlayerAnimationStateBehaviour>();
                int numBehaviours = behaviours.Length;
                for (int i = 0; i < numBehaviours; i++)
                {
                    behaviours[i].SetPlayer(this);
                }
            }
        }

        /// <summary>
        /// On death, interactions are switched off and the game is told which character type is
        /// knocked out.
        /// </summary>
        private void OnDeath()
        {
            m_interactions.enabled = false;
            DragonGlobalAccessor.DragonGame.PlayerIsKnockedOut(m_playerType);
        }

        /// <summary>
        /// Interactions come back only if this character is still the controlled one.
        /// </summary>
        private void OnRevive()
        {
            m_interactions.enabled = m_isPlayerControlled;
        }

        /// <summary>
        /// The control flag changes at once, but the components follow only once nothing blocks the
        /// switch. If a second switch arrives while one is deferred, it cancels the pending
        /// coroutine and starts none. For example, switching away and back during a dodge leaves
        /// the flag and components both in their original controlled setup.
        /// </summary>
        private void OnSwitchPlayer(ExplorationCharacterType newPlayer)
        {
            m_animatorController.EndAttack();

            m_isPlayerControlled = newPlayer == m_playerType;

            if (BlockControllerSwitching)
            {
                if (!m_isDelayingControllerSwitch)
                {
                    m_switchControllerCoroutine = DelayControllerSwitch(newPlayer);
                    StartCoroutine(m_switchControllerCoroutine);
                }
                else
                {
                    StopCoroutine(m_switchControllerCoroutine);
                    m_isDelayingControllerSwitch = false;
                }
                return;
            }

            SetupNewController();
        }

        /// <summary>
        /// WaitWhile checks the blocking condition every frame. Then SetupNewController applies
        /// m_isPlayerControlled as it stands at that moment.
        /// </summary>
        private IEnumerator DelayControllerSwitch(ExplorationCharacterType newPlayer)
        {
            m_isDelayingControllerSwitch = true;

            yield return new WaitWhile(() =>
            {
                return BlockControllerSwitching;
            });

            m_isDelayingControllerSwitch = false;

            SetupNewController();
        }

        /// <summary>
        /// Sets the AI body, movement, combat, interactions, animator flag and AI movement to match
        /// m_isPlayerControlled. Landing and dialogue exits also call it to restore a consistent
        /// state.
        /// </summary>
        private void SetupNewController()
        {
            if (m_aiBody != null)
                m_aiBody.setActive(!m_isPlayerControlled);

            m_playerMovement.enabled = m_isPlayerControlled;
            m_combatHandler.enabled = m_isPlayerControlled;
            m_interactions.enabled = m_isPlayerControlled;
            m_animatorController.IsCurrentPlayer = m_isPlayerControlled;

            AIMovement.EnableMovement(!m_isPlayerControlled, m_playerMovement.Velocity);

            // For the newly controlled character, any SwitchLockZone it already overlaps is
            // registered and any region trigger it already overlaps is fired, so they now apply to
            // it.
            if (m_isPlayerControlled)
            {
                // The capsule ends are the world center plus and minus half the height along world
                // up. For example, position y 0, center y 1 and height 2 give ends at y 2 and y 0,
                // each swept by the collider radius.
                Vector3 worldCenter = transform.position + m_collider.center;
                Vector3 point1 = worldCenter + Vector3.up * (m_collider.height / 2);
                Vector3 point2 = worldCenter - Vector3.up * (m_collider.height / 2);
                Collider[] collisions = Physics.OverlapCapsule(point1, point2, m_collider.radius);

                for (int i = 0; i < collisions.Length; ++i)
                {
                    SwitchLockZone lockZone = collisions[i].GetComponent<SwitchLockZone>();
                    RegionTransitionEventTrigger regionTrigger = collisions[i].GetComponent<RegionTransitionEventTrigger>();

                    if (lockZone != null)
                    {
                        lockZone.Register(this);
                    }

                    if (regionTrigger != null)
                    {
                        regionTrigger.Trigger(m_collider, null);
                    }
                }
            }
        }

        /// <summary>
        /// Pre-landing also disables the collider, while PerformLanding keeps it as it is and
        /// starts the landing animation. UpdateLandingEndedAnimation undoes both.
        /// </summary>
        public void PerformPreLanding()
        {
            if (m_collider)
            {
                m_collider.enabled = false;
            }

            if (m_propJntL != null && m_propJntR != null)
            {
                m_propJntL.gameObject.SetActive(false);
                m_propJntR.gameObject.SetActive(false);
            }

            EnterLandingTakeOffState(true);
        }

        public void PerformLanding()
        {
            if (m_propJntL != null && m_propJntR != null)
            {
                m_propJntL.gameObject.SetActive(false);
                m_propJntR.gameObject.SetActive(false);
            }

            EnterLandingTakeOffState(true);
            m_animatorController.PlayLandingState();
        }

        public void UpdateLandingTakeOffAnimation(bool isLandingState, float time)
        {
            m_animatorController.UpdateAnimStateManually(isLandingState, time);
        }

        /// <summary>
        /// Ends a landing or take-off: collider back on, control restored, props shown, then a
        /// forced animator update so the pose refreshes at once.
        /// </summary>
        public void UpdateLandingEndedAnimation()
        {
            if (m_collider)
            {
                m_collider.enabled = true;
            }

            ExitLandingTakeOffState();

            if (m_propJntL != null && m_propJntR != null)
            {
                m_propJntL.gameObject.SetActive(true);
                m_propJntR.gameObject.SetActive(true);
            }

            m_animatorController.UpdateAnimatorForced();
        }

        /// <summary>
        /// A teleport target first moves the character, using the controlled or AI path, and then
        /// aligns its facing with the target.
        /// </summary>
        public void PerformTakeOff(Transform teleport)
        {
            if (m_collider != null)
            {
                m_collider.enabled = false;
            }

            if (teleport != null)
            {
                Teleport(teleport);
                transform.forward = teleport.forward;
            }

            if (m_propJntL != null && m_propJntR != null)
            {
                m_propJntL.gameObject.SetActive(false);
                m_propJntR.gameObject.SetActive(false);
            }

            m_animatorController.PlayTakeOff();
        }

        public void EnableModel(bool enable)
        {
            if (m_playerModel != null)
            {
                m_playerModel.SetActive(enable);
            }
        }

        public Transform GetPlayerAnimTransform()
        {
            return m_playerAnimTransform;
        }

        /// <summary>
        /// A take-off (isLanding false) marks this character as controlled and prepares the
        /// animator. With an AI body, movement is stopped, the AI body takes over, AI movement is
        /// enabled and then disabled with zero velocity, and the body is held in its dialog state.
        /// </summary>
        public void EnterLandingTakeOffState(bool isLanding, bool isFirstTakeOff = false)
        {
            if (!isLanding)
            {
                m_isPlayerControlled = true;
                m_animatorController.PrepareForTakeOff(isFirstTakeOff);
            }

            if (m_aiBody != null)
            {
                m_playerMovement.StopPlayerCompletely();

                m_aiBody.setActive(true);
                m_playerMovement.enabled = false;
                m_combatHandler.enabled = false;

                if (!isLanding)
                {
                    m_animatorController.IsCurrentPlayer = true;
                }

                AIMovement.EnableMovement(true, Vector3.zero);
                AIMovement.EnableMovement(false, Vector3.zero);
                m_aiBody.Dialog();
            }
        }

        /// <summary>
        /// ExitDialog restores the controller setup. RestorePlayerCompletely pairs with the
        /// StopPlayerCompletely call made on entry.
        /// </summary>
        public void ExitLandingTakeOffState()
        {
            ExitDialog();

            if (m_isPlayerControlled)
            {
                AIMovement.DisableUpdateAgent();
            }

            if (m_aiBody != null)
            {
                m_playerMovement.RestorePlayerCompletely();
            }
        }

        /// <summary>
        /// The controlled character is handed to its AI body, keeping its velocity, before both
        /// characters enter the dialog state. A non-controlled character only changes state.
        /// </summary>
        public void EnterDialog()
        {
            if (m_aiBody != null)
            {
                if (m_isPlayerControlled)
                {
                    m_aiBody.setActive(true);
                    m_playerMovement.enabled = false;
                    m_combatHandler.enabled = false;
                    m_interactions.enabled = false;
                    m_animatorController.IsCurrentPlayer = false;
                    AIMovement.EnableMovement(true, m_playerMovement.Velocity);
                }

                m_aiBody.Dialog();
            }
        }

        /// <summary>
        /// Reverses EnterDialog. The controlled character regains input and sets its animator AI
        /// state to Follow, and the other character resumes following. SetupNewController then
        /// reapplies the full configuration.
        /// </summary>
        public void ExitDialog()
        {
            if (m_aiBody != null)
            {
                m_aiBody.ExitDialog();

                if (m_isPlayerControlled)
                {
                    m_aiBody.setActive(false);
                    m_playerMovement.enabled = true;
                    m_combatHandler.enabled = true;
                    m_interactions.enabled = true;
                    m_animatorController.IsCurrentPlayer = true;
                    AIMovement.EnableMovement(false, m_playerMovement.Velocity);
                    m_animatorController.SetAIState(AIStateMachineBody.AIState.Follow);
                }
                else
                {
                    m_aiBody.Follow(false);
                }

                SetupNewController();
            }
        }

        /// <summary>
        /// For the current player, input is suspended and AI movement takes over.
        /// OnDestinationReached is chained onto the caller's callback; when null is passed, that
        /// handler alone is used.
        /// </summary>
        public void SetCharacterDestination(float duration, Transform destination, AIMovement.State state, YieldableEvent.OnEventCompletedHandler onDestinationReached = null)
        {
            ExplorationCharacterType currentPlayerType = DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayerType();

            if (currentPlayerType == m_playerType)
            {
                m_playerMovement.enabled = false;
                AIMovement.EnableMovement(true, m_playerMovement.Velocity);
            }

            onDestinationReached += OnDestinationReached;

            AIMovement.SetCharacterDestination(duration, destination, onDestinationReached, null, state);
        }

        /// <summary>
        /// Input is returned to the current player only when it is not in the dialog state. The
        /// previous region transition event is then re-enabled. Nothing happens for the non-current
        /// character.
        /// </summary>
        public void OnDestinationReached(YieldableEvent instance)
        {
            ExplorationCharacterType currentPlayerType = DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayerType();
            Player currentPlayer = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(currentPlayerType);

            if (currentPlayerType == m_playerType)
            {
                if (currentPlayer.AIState != AIStateMachineBody.AIState.Dialog)
                {
                    m_playerMovement.enabled = true;
                    AIMovement.EnableMovement(false, m_playerMovement.Velocity);
                }

                DragonGlobalAccessor.DragonGame.EnablePreviousRegionTransitionEvent();
            }
        }

        public void OnTransitionStart(bool suppressRegionFunctionality)
        {
            if (!suppressRegionFunctionality)
            {
                m_aiBody.RegionTraversal();
            }

            m_combatHandler.EndAttacking();
        }

        /// <summary>
        /// When both players exist and the AI body is active, following starts at once. Otherwise
        /// any earlier waiting coroutine is stopped first, so only one waits.
        /// </summary>
        public void EndRegionTransition()
        {
            if (DragonGlobalAccessor.DragonGame.ArePlayersCreated() && m_aiBody.isActiveAndEnabled)
            {
                m_aiBody.Follow(false);
            }
            else
            {
                // The other player may not have been created, wait till it is before commanding the aibody to start following

                if (m_waitForPlayerCoroutine != null)
                {
                    DragonGlobalAccessor.DragonGame.StopCoroutine(m_waitForPlayerCoroutine);
                }

                m_waitForPlayerCoroutine = DragonGlobalAccessor.DragonGame.StartCoroutine(WaitForPlayersToSpawnToStartFollowing());
            }
        }

        /// <summary>
        /// Checks once per frame until both players exist and the AI body is active, then starts
        /// following and clears the handle.
        /// </summary>
        private IEnumerator WaitForPlayersToSpawnToStartFollowing()
        {
            while (!DragonGlobalAccessor.DragonGame.ArePlayersCreated() || !m_aiBody.isActiveAndEnabled)
            {
                yield return null;
            }

            m_aiBody.Follow(false);

            m_waitForPlayerCoroutine = null;
        }

        /// <summary>
        /// Unsubscribes everything Start subscribed. The Unity object test on DragonGame skips the
        /// game-side cleanup once the game object is gone.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            DragonGame dg = DragonGlobalAccessor.DragonGame;

            if (dg)
            {
                if (m_waitForPlayerCoroutine != null)
                {
                    dg.StopCoroutine(m_waitForPlayerCoroutine);
                }
                m_waitForPlayerCoroutine = null;

                dg.OnSwitchPlayer -= OnSwitchPlayer;
            }

            if (m_companionAI != null)
            {
                m_combatHandler.OnLightHitTaken -= m_companionAI.PlayerGettingAttacked;
                m_combatHandler.OnHeavyHitTaken -= m_companionAI.PlayerGettingAttacked;
            }

            m_combatHandler.OnLightHitTaken -= m_aiBody.GettingAttacked;
            m_combatHandler.OnHeavyHitTaken -= m_aiBody.GettingAttacked;
        }

        /// <summary>
        /// A trapped character is never healed. A knocked-out one is revived first, and the
        /// transition-blocked dialog is hidden, before the heal is applied.
        /// </summary>
        public void Heal(int healAmount)
        {
            if (IsTrapped)
            {
                return;
            }

            if (IsKnockedOut)
            {
                Revive();
                DragonGlobalAccessor.DragonGameUIManager.HideCantTransitionDialog();
            }

            m_combatHandler.Heal(healAmount);
        }

        public void ApplyBuff(BuffItem buff)
        {
            if (IsKnockedOut)
            {
                return;
            }

            m_status.ApplyBuff(buff);
        }

        public void KnockOut()
        {
            if (IsKnockedOut)
            {
                return;
            }

            m_combatHandler.KnockOut();
        }

        /// <summary>
        /// The AI body is revived before the knocked-out check, so it is told even when the
        /// character is not knocked out. A real revive picks the checkpoint or normal path, informs
        /// the game and revives the AI body again.
        /// </summary>
        public void Revive(bool fromCheckpoint = false)
        {
            m_aiBody.Revive();

            if (!IsKnockedOut)
            {
                return;
            }

            if (fromCheckpoint)
            {
                m_combatHandler.CheckpointRevive();
            }
            else
            {
                m_combatHandler.Revive();
            }

            DragonGlobalAccessor.DragonGame.PlayerIsRevived();

            m_aiBody.Revive();
        }

        /// <summary>
        /// A controlled character is moved directly. An AI-driven one is moved through AIMovement.
        /// </summary>
        public void Teleport(Transform target)
        {
            if (CharacterType == DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType)
            {
                transform.position = target.position;
            }
            else
            {
                AIMovement.Teleport(target);
            }
        }

        public void Teleport(Vector3 pos)
        {
            if (CharacterType == DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType)
            {
                transform.position = pos;
            }
            else
            {
                AIMovement.Teleport(pos);
            }
        }

        /// <summary>
        /// Only the current character updates its AI puzzle-trigger state, unless force is set.
        /// </summary>
        public void SetOnPuzzleTrigger(bool onTrigger, bool force = false)
        {
            DragonGame dg = DragonGlobalAccessor.DragonGame;
            ExplorationCharacterType currentCharacter = dg.GetCurrentExplorationPlayerType();

            bool currentCharIsMe = currentCharacter == m_playerType;

            if (currentCharIsMe || force)
            {
                m_aiBody.SetPuzzleTrigger(onTrigger);
            }
        }

        /// <summary>
        /// Keep track of how many sources are blocking fog functionality
        /// </summary>
        public void RegisterFogBlocker(bool additive)
        {
            // Passing true adds one source and false removes one, so each add needs a matching
            // remove to bring the count back down.
            m_fogBlockers += additive ? 1 : -1;
        }

        public void CelebrateEvent()
        {
            if (m_status.IsKnockedOut)
            {
                return;
            }

            m_animatorController.Celebrate();
        }

        public void SitDown()
        {
            m_animatorController.SitDownAfterFalling();
            m_aiBody.SitDownAfterFalling();
        }

        /// <summary>
        /// Refused whenever CanInteract is false. Any dodge animation is ended first, and loot that
        /// is not Normal selects the other chest-opening animation.
        /// </summary>
        public void OpenChest(LootChest chest)
        {
            if (!CanInteract)
            {
                return;
            }

            m_animatorController.EndDodge();
            m_animatorController.OpenChest(chest.LootType != LootSystem.PickupType.Normal);
            m_playerMovement.SetupOpenChest(chest);
        }

        /// <summary>
        /// Only the other character can interact with this one, and only while this one is knocked
        /// out.
        /// </summary>
        public bool CanInteractWith(ExplorationCharacterType playerType)
        {
            return IsKnockedOut && playerType != m_playerType;
        }

        public void OnInteract(ExplorationCharacterType playerType)
        {
            Revive(fromCheckpoint: false);

            // Heal with the same amount as if revived in checkpoint
            Heal(DragonGlobalAccessor.DragonGame.ReviveHealth);
        }

        /// <summary>
        /// Points from the interacting character toward this one.
        /// </summary>
        public Vector3 GetInteractionDirection(Transform playerTransform)
        {
            return transform.position - playerTransform.position;
        }

        /// <summary>
        /// The horn is hidden in Start and shown or hidden only through these two methods.
        /// </summary>
        public void ShowHornOfDramillion()
        {
            if (m_hornOfDramillion != null)
            {
                m_hornOfDramillion.SetActive(true);
            }
        }

        public void HideHornOfDramillion()
        {
            if (m_hornOfDramillion != null)
            {
                m_hornOfDramillion.SetActive(false);
            }
        }
    }
}
