/*
 * Drives the player's Animator from input and Player state, and runs the hold-to-take-off or
 * return-to-entrance flow. While the Player is switching controller, Update does nothing.
 * Otherwise it passes sprint and block input to the Animator for the current player, if that
 * player is not knocked out. It then copies the attack, dodge, block and swap permission flags
 * from the Player into Animator parameters, writing each one only if the controller defines it.
 * When a take-off or return button is held to completion, the player is teleported to the dungeon
 * entrance, shown a confirm popup, or starts take off. Take-off and landing states are played by
 * hash on a dedicated layer, chosen by dragon stage and by the first-take-off flag that
 * PrepareForTakeOff sets.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
    public class PlayerAnimatorController : CharacterAnimatorController
    {
        private Player m_player;
        private bool m_isCurrentPlayer;
        [SerializeField]
        private MusicEventTrigger m_takeOffMusicEvent;
        [SerializeField]
        private VFXObject m_returnToDungeonEntranceVFX;
        /// <summary>
        /// Parameter and state names are hashed once here, so the per-frame Set and Play calls
        /// avoid string lookups.
        /// </summary>
        private readonly int m_animIsPlayerID = Animator.StringToHash("Is Player");
        private readonly int m_animCanSwapPlayerID = Animator.StringToHash("Can Swap Player");
        private readonly int m_animSwapPlayerID = Animator.StringToHash("Swap Player");
        private readonly int m_animCanDodgeWhileAttackingID = Animator.StringToHash("Can Dodge While Attacking");
        private readonly int m_animOpenChestID = Animator.StringToHash("Open Chest");
        private readonly int m_animOpenChestBigID = Animator.StringToHash("Open Chest Big");
        private readonly int m_animSitDownID = Animator.StringToHash("Sit Down");
        private readonly int m_animWeaponLevelID = Animator.StringToHash("Weapon Level");
        private readonly int m_animTakeOffClumsyStateID = Animator.StringToHash("TakeOffClumsy");
        private readonly int m_animTakeOffBroadwingStateID = Animator.StringToHash("TakeOffBroadwing");
        private readonly int m_animTakeOffTitanwingStateID = Animator.StringToHash("TakeOffTitanwing");
        private readonly int m_animLandingBroadwingStateID = Animator.StringToHash("LandingBroadwing");
        private readonly int m_animLandingTitanwingStateID = Animator.StringToHash("LandingTitanwing");
        /// <summary>
        /// Awake fills this in, and it falls back to layer 0 when the controller has no
        /// "TakeOffAndLanding" layer.
        /// </summary>
        private int m_animTakeOffAndLandingLayer = -1;
        /// <summary>
        /// OnStartAttack clears this flag, and a fresh block press or EndAttack sets it again, so a
        /// block held since before the attack doesn't count as a wish to block.
        /// </summary>
        private bool m_canBlockWhileAttackingFlag = true;
        /// <summary>
        /// When set, PlayTakeOff and UpdateAnimStateManually pick the clumsy take-off state instead
        /// of the stage-specific one.
        /// </summary>
        private bool m_isFirstTimeTakeOff;

        /// <summary>
        /// The swap trigger fires only when the value really changes, and it fires before the new
        /// value is stored. The "Is Player" bool is written on every set, so setting the same value
        /// twice updates the bool without firing the trigger again.
        /// </summary>
        public bool IsCurrentPlayer 
        { 
            get 
            { 
                return m_isCurrentPlayer; 
            } 
            set 
            {
                if (m_isCurrentPlayer != value)
                {
                    TriggerPlayerSwap();
                }
                
                m_isCurrentPlayer = value;
                m_animator.SetBool(m_animIsPlayerID, value);
            } 
        }

        protected override void Awake()
        {
            base.Awake();
            
            m_player = GetComponent<Player>();
            // The matching unsubscribe in OnDestroy keeps the game from calling back into a
            // destroyed instance.
            DragonGlobalAccessor.DragonGame.OnSwitchPlayer += OnSwitchPlayer;

            m_animTakeOffAndLandingLayer = m_animator.GetLayerIndex("TakeOffAndLanding");
            if (m_animTakeOffAndLandingLayer == -1)
            {
                m_animTakeOffAndLandingLayer = 0;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DragonGlobalAccessor.DragonGame.OnSwitchPlayer -= OnSwitchPlayer;
        }
        
        private void OnSwitchPlayer(ExplorationCharacterType character)
        {
            // On any character switch, the block and sprint wishes are cleared so a held button
            // doesn't stay active across the swap.
            m_animator.SetBool(m_animWantToBlockID, false);
            m_animator.SetBool(m_animWantToSprintID, false);
        }

        private void TriggerPlayerSwap()
        {
            if (m_animatorParameters.HasParameter(m_animSwapPlayerID))
            {
                m_animator.SetTrigger(m_animSwapPlayerID);
            }
        }

        private void Update()
        {
            // While the controller is switching, nothing is written to the animator this frame,
            // not even the permission flags below.
            if (m_player.CurrentlySwitchingController) { return; }

            // Input is read only for the active, conscious player, but the permission flags below
            // are refreshed for whichever character this is.
            if (m_isCurrentPlayer && !m_status.IsKnockedOut)
            {
                UpdatePlayerInput();
            }

            if (m_animatorParameters.HasParameter(m_animCanAttackID))
            {
                m_animator.SetBool(m_animCanAttackID, m_player.CanAttack);
            }

            if (m_animatorParameters.HasParameter(m_animCanDodgeWhileAttackingID))
            {
                m_animator.SetBool(m_animCanDodgeWhileAttackingID, m_player.CanDodgeWhileAttacking);
            }

            if (m_animatorParameters.HasParameter(m_animCanBlockID))
            {
                m_animator.SetBool(m_animCanBlockID, m_player.CanBlock);
            }

            if (m_animatorParameters.HasParameter(m_animCanSwapPlayerID))
            {
                m_animator.SetBool(m_animCanSwapPlayerID, m_player.CanSwapPlayer);
            }
        }

        private void UpdatePlayerInput()
        {
            if (m_animatorParameters.HasParameter(m_animSprintID))
            {
                // While a chest is opening or a dialogue is running, the sprint trigger and wish
                // are cleared every frame, so sprint can't start.
                if (m_player.IsOpeningChest || (Singleton<DialogueExecutor>.HasInstance && Singleton<DialogueExecutor>.Instance.Executing))
                {
                    m_animator.ResetTrigger(m_animSprintID);
                    m_animator.SetBool(m_animWantToSprintID, false);
                }
                else
                {
                    // The trigger is set on the press edge and reset on the release edge, while
                    // the bool follows the held state.
                    if (m_input.sprintWasPressed)
                    {
                        m_animator.SetTrigger(m_animSprintID);
                    }
                    else if (m_input.sprintWasReleased)
                    {
                        m_animator.ResetTrigger(m_animSprintID);
                    }

                    m_animator.SetBool(m_animWantToSprintID, m_input.sprintPressed);
                }
            }


            if (m_animatorParameters.HasParameter(m_animBlockID))
            {
                // Example: block is held when an attack starts, so the flag is false and
                // WantToBlock is false. Pressing block again sets the flag, and WantToBlock is
                // then true while the button stays held.
                if (m_player.IsAttacking)
                {
                    if (m_input.blockWasPressed)
                    {
                        m_canBlockWhileAttackingFlag = true;
                    }
                    
                    m_animator.SetBool(m_animWantToBlockID, (m_canBlockWhileAttackingFlag && m_input.blockPressed));
                }
                else
                {
                    m_animator.SetBool(m_animWantToBlockID, m_input.blockPressed);
                }
            }

            // This works only in the two exploration states, and only when the pressed action is
            // currently allowed. If both buttons are pressed in the same frame, take-off is the
            // one registered for the hold.
            if ((m_game.GameState == GameState.Exploration || m_game.GameState == GameState.ExplorationDungeon) &&
                ((m_input.takeOffWasPressed && m_input.CanTakeOff(true))
                || (m_input.returnToEntranceWasPressed && m_input.CanReturnToEntrance(true))))
            {
                if (m_input.RegisterForButtonHold(m_input.takeOffWasPressed ? RewiredConsts.Action.TakeOff : RewiredConsts.Action.ReturnToEntrance))
                {
                    // The delegates are attached only when the hold registration succeeds. The
                    // completion and cancel paths both detach them again.
                    m_input.RegisterForDelegates(OnButtonPressHoldCompleteHandlerTakeOff, OnButtonPressHoldCancel);
                    Debug.Log("Pressed take off/return safe area");
                }
            }
        }

        private void OnButtonPressHoldCancel(int actionID)
        {
            m_input.UnregisterForDelegates(OnButtonPressHoldCompleteHandlerTakeOff, OnButtonPressHoldCancel);
        }

        /// <summary>
        /// This doesn't call the base method; it only blocks the block-while-attacking wish until
        /// block is pressed again.
        /// </summary>
        public override void OnStartAttack()
        {
            m_canBlockWhileAttackingFlag = false;
        }

        public override void EndAttack()
        {
            // After the dodge-while-attacking bool is cleared here, Update will write it again
            // from the Player on the next frame.
            base.EndAttack();

            if (m_animatorParameters.HasParameter(m_animCanDodgeWhileAttackingID))
            {
                m_animator.SetBool(m_animCanDodgeWhileAttackingID, false);
            }

            m_canBlockWhileAttackingFlag = true;
        }

        public void SetWeaponLevel(int weaponLevel)
        {
            if (m_animatorParameters.HasParameter(m_animWeaponLevelID))
            {                
                m_animator.SetInteger(m_animWeaponLevelID, weaponLevel);
            }
        }

        public void PlayLandingState()
        {
            bool isTitanwing = DragonGlobalAccessor.PlayerProgress.GetCurrentDragonStage() == DragonStage.TitanWing;
            int stateNameToUse = isTitanwing ? m_animLandingTitanwingStateID : m_animLandingBroadwingStateID;
            // The state plays from normalized time 0, and Update(0) applies its first pose at once
            // without advancing time.
            m_animator.Play(stateNameToUse, m_animTakeOffAndLandingLayer, 0.0f);
            m_animator.Update(0f);
        }

        public void UpdateAnimatorForced()
        {
            m_animator.Update(0f);
        }

        /// <summary>
        /// This selects states the same way as PlayTakeOff and PlayLandingState, but it plays at
        /// the caller's normalized time and doesn't force an update. Callers can scrub it and then
        /// call UpdateAnimatorForced to apply the pose.
        /// </summary>
        public void UpdateAnimStateManually(bool isLandingState, float time)
        {                  
            bool isTitanwing = DragonGlobalAccessor.PlayerProgress.GetCurrentDragonStage() == DragonStage.TitanWing;
            int stateNameToUse;
            if (isLandingState)
            {
                stateNameToUse = isTitanwing ? m_animLandingTitanwingStateID : m_animLandingBroadwingStateID;
            }
            else
            {
                stateNameToUse = m_isFirstTimeTakeOff ? m_animTakeOffClumsyStateID : (isTitanwing ? m_animTakeOffTitanwingStateID : m_animTakeOffBroadwingStateID);
            }

            m_animator.Play(stateNameToUse, m_animTakeOffAndLandingLayer, time);
        }

        /// <summary>
        /// Call this before PlayTakeOff or UpdateAnimStateManually. The flag keeps its value until
        /// this is called again.
        /// </summary>
        public void PrepareForTakeOff(bool isFirstTakeOff)
        {
            m_isFirstTimeTakeOff = isFirstTakeOff;
        }

        public void PlayTakeOff()
        {
            bool isTitanwing = DragonGlobalAccessor.PlayerProgress.GetCurrentDragonStage() == DragonStage.TitanWing;
            int stateNameToUse = m_isFirstTimeTakeOff ? m_animTakeOffClumsyStateID : (isTitanwing ? m_animTakeOffTitanwingStateID : m_animTakeOffBroadwingStateID);
            m_animator.Play(stateNameToUse, m_animTakeOffAndLandingLayer, 0.0f);
            m_animator.Update(0f);            
        }

        private void TriggerAirstrike()
        {
            AirstrikeEvents.TriggerAirstrike();
        }

        /// <summary>
        /// Runs when a hold completes. It detaches the delegates first, then checks the game state
        /// and permissions again, because they may have changed during the hold.
        /// </summary>
        private void OnButtonPressHoldCompleteHandlerTakeOff(int actionID)
        {
            if (actionID == RewiredConsts.Action.TakeOff || actionID == RewiredConsts.Action.ReturnToEntrance)
            {
                m_input.UnregisterForDelegates(OnButtonPressHoldCompleteHandlerTakeOff, OnButtonPressHoldCancel);

                if (m_game.GameState == GameState.Exploration || m_game.GameState == GameState.ExplorationDungeon)
                {
                    bool canTakeOff = m_input.CanTakeOff(true);
                    bool canReturn = m_input.CanReturnToEntrance(true);

                    if (canTakeOff || canReturn)
                    {
                        // In a dungeon, return wins over take-off when both are allowed. Outside a
                        // dungeon this branch is never taken, so only take-off can follow.
                        if (m_game.GameState == GameState.ExplorationDungeon && canReturn)
                        {
                            Debug.Log("Return to main area");
                            // A zero-length cut happens before the teleport, so the camera doesn't
                            // blend across the jump.
                            DragonCameraEvents.TransitionToPlayerCamera(new Cinemachine.CinemachineBlendDefinition(Cinemachine.CinemachineBlendDefinition.Style.Cut, 0f));
                            RegionManager.Instance.TeleportPlayersToEntrance();
                            if (VFXPool.HasInstance && m_returnToDungeonEntranceVFX != null)
                            {
                                // The pooled effect is parented to the player at its origin with
                                // no rotation, so it follows the player.
                                VFXObject vfx = VFXPool.Instance.GetFromPool(m_returnToDungeonEntranceVFX, true);
                                if (vfx != null)
                                {
                                    vfx.transform.SetParent(this.transform);
                                    vfx.transform.localPosition = Vector3.zero;
                                    vfx.transform.localRotation = Quaternion.identity;
                                    vfx.Play();
                                }
                            }
                        }
                        else if (canTakeOff)
                        {
                            // Taking off from a dungeon needs a confirm popup, and
                            // OnTakeOffPopupResult starts the take-off only on Yes.
                            if (m_game.GameState == GameState.ExplorationDungeon)
                            {
                                Debug.Log("Take off dungeon or boss room");
                                
                                PopUpDialogData takeOffPopUp = DragonGlobalAccessor.DragonGame.TakeOffConfirmPopupData();
                                if (takeOffPopUp != null)
                                {
                                    takeOffPopUp.resultHandler = OnTakeOffPopupResult;
                                    DragonGlobalAccessor.DragonGame.uiEventBus.FireEvent(new DragonUIEvent.ShowPopupDialogEvent(takeOffPopUp));
                                }
                                else
                                {
                                    Debug.LogError("No take off confirm dialogue!");
                                }
                            }
                            else
                            {
                                Debug.Log("Take off exploration");
                                InternalStartPlayerTakeOff();
                            }                         
                        }
                    }
                }                
            }
        }

        private void InternalStartPlayerTakeOff()
        {
            Debug.Log("Take off starting");
            if (m_takeOffMusicEvent != null)
            {
                m_takeOffMusicEvent.TriggerEvent();
            }
            
            // The music event is optional. The game then takes over the take-off with fixed
            // arguments.
            m_game.StartPlayerTakeOff(false, string.Empty, false);            
        }        

        private void OnTakeOffPopupResult(PopUpDialogResult result)
        {
            if (result == PopUpDialogResult.Yes)
            {
                InternalStartPlayerTakeOff();
            }
        }

        private void OnDisable()
        {
            // Detaching the delegates on disable stops a hold completion from reaching a disabled
            // component.
            if (m_input != null)
            {
                m_input.UnregisterForDelegates(OnButtonPressHoldCompleteHandlerTakeOff, OnButtonPressHoldCancel);
            }
        }

        public void OpenChest(bool isBigChest)
        {
            // The Big bool is written together with the trigger, so the animator knows which chest
            // variant to play.
            if (m_animatorParameters.HasParameter(m_animOpenChestID))
            {
                m_animator.SetTrigger(m_animOpenChestID);
                m_animator.SetBool(m_animOpenChestBigID, isBigChest);
            }
        }

        public void ClearOpenChestFlag()
        {
            if (m_animatorParameters.HasParameter(m_animOpenChestID))
            {
                // Resetting the trigger stops a pending Open Chest from firing later.
                m_animator.ResetTrigger(m_animOpenChestID);
            }
        }

        public void SitDownAfterFalling()
        {
            if (m_animatorParameters.HasParameter(m_animSitDownID))
            {
                m_animator.SetTrigger(m_animSitDownID);
            }
        }
    }
}
