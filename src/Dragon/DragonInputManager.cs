/*
 * Wraps the base input manager's action queries for the dragon game and runs at most one
 * press-and-hold at a time. Read properties forward fixed Rewired action ids to IsActionPressed,
 * WasActionPressed or IsActionReleased, and the map methods choose between all maps and only the
 * menu map per game state. A hold begins with RegisterForButtonHold, which records the action id
 * and starts the timer. Each Update then either cancels the hold when the button is let go or
 * reports its fill progress. CompleteHold and CancelHold clear the id and notify both the public
 * events and the delegates added through RegisterForDelegates.
 */
using System;
using Rewired;
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// The dragon game's input: named reads of the Rewired actions, the controller maps each game
    /// state uses, and press-and-hold buttons that fill while held and complete or cancel.
    /// </summary>
    public class DragonInputManager : SellarenInputManager
    {
        /// <summary>
        /// Progress comes from the hold timer's GetProgress and is sent every Update while the held
        /// action stays pressed.
        /// </summary>
        public delegate void ButtonPressHoldFillingHandler(int actionId, float progress);
        public delegate void ButtonPressHoldHandler(int actionId);

        /// <summary>
        /// Hold listeners are told through these events and, in the same call, through the
        /// delegates from RegisterForDelegates; the events fire first.
        /// </summary>
        public event ButtonPressHoldFillingHandler OnButtonPressHoldFillingEvent;
        public event ButtonPressHoldHandler OnButtonPressHoldCanceledEvent;
        public event ButtonPressHoldHandler OnButtonPressHoldCompleteEvent;

        /// <summary>
        /// Seconds the action must stay pressed; it is read each time a hold starts, so a change
        /// applies only to the next hold.
        /// </summary>
        [SerializeField]
        private float m_buttonHoldDuration = 1.0f;

        /// <summary>
        /// Serialized here and only read through the Current properties below; nothing in this
        /// class changes it at run time.
        /// </summary>
        [SerializeField]
        private ControlType m_blockControlType = ControlType.Strafing;

        [SerializeField]
        private ControlType m_chargeAttackControlType = ControlType.Strafing;

        [NonSerialized]
        public bool canSwitchPlayer = true;

        /// <summary>
        /// -1 means no hold is running; any other value is the Rewired action id being held, and
        /// only one hold exists at a time.
        /// </summary>
        private int m_holdActionId = -1;
        /// <summary>
        /// Created on the first registered hold and reused afterwards.
        /// </summary>
        private ButtonHoldTimer m_holdTimer;
        private Action<int> m_onHoldComplete;
        private Action<int> m_onHoldCancel;

        public ControlType CurrentBlockControlType
        {
            get { return m_blockControlType; }
        }

        public ControlType CurrentChargeAttackControlType
        {
            get { return m_chargeAttackControlType; }
        }

        /// <summary>
        /// Each property forwards one fixed Rewired action id to one of the base queries
        /// IsActionPressed, WasActionPressed or IsActionReleased and adds no logic of its own.
        /// </summary>
        public bool attackPressed { get { return IsActionPressed(RewiredConsts.Action.Attack); } }
        public bool attackWasPressed { get { return WasActionPressed(RewiredConsts.Action.Attack); } }
        public bool attackWasReleased { get { return IsActionReleased(RewiredConsts.Action.Attack); } }
        public bool blockPressed { get { return IsActionPressed(RewiredConsts.Action.Block); } }
        public bool blockWasPressed { get { return WasActionPressed(RewiredConsts.Action.Block); } }
        public bool sprintPressed { get { return IsActionPressed(RewiredConsts.Action.Sprint); } }
        public bool sprintWasPressed { get { return WasActionPressed(RewiredConsts.Action.Sprint); } }
        public bool sprintWasReleased { get { return IsActionReleased(RewiredConsts.Action.Sprint); } }
        public bool interactWasPressed { get { return WasActionPressed(RewiredConsts.Action.Interact); } }
        public bool pausePressed { get { return IsActionPressed(RewiredConsts.Action.Pause); } }
        public bool pauseWasPressed { get { return WasActionPressed(RewiredConsts.Action.Pause); } }
        public bool mapMenuWasPressed { get { return WasActionPressed(RewiredConsts.Action.MapMenu); } }
        public bool switchPlayerWasPressed { get { return WasActionPressed(RewiredConsts.Action.SwitchPlayer); } }
        public bool rollLeftWasPressed { get { return WasActionPressed(RewiredConsts.Action.RollLeft); } }
        public bool rollRightWasPressed { get { return WasActionPressed(RewiredConsts.Action.RollRight); } }
        public bool callAirstrikeWasPressed { get { return WasActionPressed(RewiredConsts.Action.CallAirstrike); } }
        public bool switchElementWasPressed { get { return WasActionPressed(RewiredConsts.Action.SwitchElement); } }
        public bool reviveWasPressed { get { return WasActionPressed(RewiredConsts.Action.Revive); } }
        public bool quickHealWasPressed { get { return WasActionPressed(RewiredConsts.Action.QuickHeal); } }
        public bool takeOffWasPressed { get { return WasActionPressed(RewiredConsts.Action.TakeOff); } }
        public bool returnToEntranceWasPressed { get { return WasActionPressed(RewiredConsts.Action.ReturnToEntrance); } }
        public bool landDragonDungeonWasPressed { get { return WasActionPressed(RewiredConsts.Action.LandDragonDungeon); } }
        public bool landDragonSafeAreaWasPressed { get { return WasActionPressed(RewiredConsts.Action.LandDragonSafeArea); } }
        public bool equipNowWasPressed { get { return WasActionPressed(RewiredConsts.Action.EquipNow); } }
        public bool equipLaterWasPressed { get { return WasActionPressed(RewiredConsts.Action.EquipLater); } }
        public bool mapRecenterWasPressed { get { return WasActionPressed(RewiredConsts.Action.MapRecenter); } }
        public bool mapToggleFastTravelWasPressed { get { return WasActionPressed(RewiredConsts.Action.MapToggleFastTravel); } }
        public bool mapZoomInPressed { get { return IsActionPressed(RewiredConsts.Action.MapZoomIn); } }
        public bool mapZoomOutPressed { get { return IsActionPressed(RewiredConsts.Action.MapZoomOut); } }
        public bool boostPressed { get { return IsActionPressed(RewiredConsts.Action.Boost); } }
        public bool boostWasPressed { get { return WasActionPressed(RewiredConsts.Action.Boost); } }
        public bool slowDownPressed { get { return IsActionPressed(RewiredConsts.Action.SlowDown); } }
        public bool slowDownWasPressed { get { return WasActionPressed(RewiredConsts.Action.SlowDown); } }

        public bool anyButtonPressed
        {
            get { return IsAnyActionPressed(); }
        }

        /// <summary>
        /// Returns 0 while input is off or no main player exists, so callers need no null check;
        /// otherwise it returns the main player's axis value.
        /// </summary>
        public float scrollTerrorMail
        {
            get
            {
                if (!inputEnabled || m_mainPlayer == null)
                {
                    return 0.0f;
                }
                return m_mainPlayer.GetAxis(RewiredConsts.Action.ScrollTerrorMail);
            }
        }

        /// <summary>
        /// Same guard as scrollTerrorMail: Vector2.zero while input is off or there is no main
        /// player, else the horizontal and vertical map axes as one vector.
        /// </summary>
        public Vector2 moveMap
        {
            get
            {
                if (!inputEnabled || m_mainPlayer == null)
                {
                    return Vector2.zero;
                }
                return m_mainPlayer.GetAxis2D(RewiredConsts.Action.MapMoveHorizontal, RewiredConsts.Action.MapMoveVertical);
            }
        }

        public bool inDeadZoneMap
        {
            get
            {
                Vector2 map = moveMap;
                return Mathf.Abs(map.x) == AxisCalibrationData.Default.deadZone && Mathf.Abs(map.y) == AxisCalibrationData.Default.deadZone;
            }
        }

        /// <summary>
        /// Gameplay states use every map; loading, menus, the intro and the credits use only the
        /// menu maps.
        /// </summary>
        public void SetGameStateMapsActive(GameState gameState, bool active)
        {
            // Before the input system is ready no map is touched and the call has no effect.
            if (!IsReady)
            {
                return;
            }

            switch (gameState)
            {
                // These three gameplay states switch every map on or off together.
                case GameState.Exploration:
                case GameState.ExplorationDungeon:
                case GameState.Flying:
                    SetAllMapsEnabled(active);
                    break;
                default:
                    // Any other state enables only the menu map when activated, and turns off all
                    // maps when deactivated.
                    if (active)
                    {
                        SetOnlyMenuMapEnabled();
                    }
                    else
                    {
                        SetAllMapsEnabled(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// A dialogue takes the input: gameplay maps are off and any hold is cancelled until the
        /// game state's maps are restored.
        /// </summary>
        public void BeginDialouge()
        {
            // The hold is cancelled first, so its listeners are told before the maps change.
            CancelAllHoldButtons();
            canSwitchPlayer = false;
            if (IsReady)
            {
                SetOnlyMenuMapEnabled();
            }
        }

        /// <summary>
        /// Unlike BeginDialouge, this also stops rumble and calls DisableInput, and it leaves
        /// canSwitchPlayer as it is.
        /// </summary>
        public void DisableInputEndCredits()
        {
            CancelAllHoldButtons();
            StopRumble();
            DisableInput();
            if (IsReady)
            {
                SetOnlyMenuMapEnabled();
            }
        }

        public void ForceEnableInputSkyHub()
        {
            // Forces input on first, then enables every map by treating the sky hub as the Flying
            // state.
            ForceEnableInput();
            SetGameStateMapsActive(GameState.Flying, true);
        }

        /// <summary>
        /// The dragon can take off from exploration once it is old enough to carry the rider.
        /// With checkInput the input must also be enabled.
        /// </summary>
        public bool CanTakeOff(bool checkInput)
        {
            if (checkInput && !inputEnabled)
            {
                return false;
            }

            DragonGame game = DragonGlobalAccessor.DragonGame;
            PlayerProgress progress = DragonGlobalAccessor.PlayerProgress;
            // A missing game or progress, a non-exploration state or a boss scene each answer
            // false.
            if (game == null || progress == null || !game.IsInExplorationState() || game.IsInBossScene())
            {
                return false;
            }

            // Egg (-1) and Baby (0) cannot take off, but BroadWing and TitanWing can; DragonWhelp
            // equals Baby, so it is refused too.
            DragonStage stage = progress.GetCurrentDragonStage();
            return stage != DragonStage.Egg && stage != DragonStage.Baby;
        }

        /// <summary>
        /// Inside a dungeon the players can always go back to its entrance.
        /// </summary>
        public bool CanReturnToEntrance(bool checkInput)
        {
            if (checkInput && !inputEnabled)
            {
                return false;
            }

            DragonGame game = DragonGlobalAccessor.DragonGame;
            // True only in ExplorationDungeon outside a boss scene; plain Exploration or a missing
            // game gives false.
            return game != null && game.GameState == GameState.ExplorationDungeon && !game.IsInBossScene();
        }

        /// <summary>
        /// Starts a hold on the action. Refused while another hold is running or the action is not
        /// held down.
        /// </summary>
        public bool RegisterForButtonHold(int actionId)
        {
            // Example: while an Attack hold runs, registering Block returns false, and an action
            // that is not currently pressed also fails, so callers must check the result.
            if (m_holdActionId != -1 || !IsActionPressed(actionId))
            {
                return false;
            }

            m_holdActionId = actionId;
            if (m_holdTimer == null)
            {
                m_holdTimer = new ButtonHoldTimer();
            }
            // CompleteHold is passed in as the callback, together with the action id it receives.
            m_holdTimer.Start(m_buttonHoldDuration, CompleteHold, actionId);
            return true;
        }

        public void UnregisterForButtonHold(int actionId)
        {
            // Only the running action is stopped and any other id is ignored. Unlike CancelHold,
            // this raises no cancel event or delegate.
            if (m_holdActionId == actionId)
            {
                m_holdActionId = -1;
                m_holdTimer.Stop();
            }
        }

        public void RegisterForDelegates(Action<int> onComplete, Action<int> onCancel = null)
        {
            if (onComplete != null)
            {
                // Removing before adding keeps a handler from being added twice, so repeated
                // registration still calls it once per hold.
                m_onHoldComplete -= onComplete;
                m_onHoldComplete += onComplete;
            }
            if (onCancel != null)
            {
                m_onHoldCancel -= onCancel;
                m_onHoldCancel += onCancel;
            }
        }

        public void UnregisterForDelegates(Action<int> onComplete, Action<int> onCancel = null)
        {
            if (onComplete != null)
            {
                m_onHoldComplete -= onComplete;
            }
            if (onCancel != null)
            {
                m_onHoldCancel -= onCancel;
            }
        }

        /// <summary>
        /// Cancels the running hold, if any, telling the listeners.
        /// </summary>
        public void CancelAllHoldButtons()
        {
            // With no hold running nothing happens and no listener is called.
            if (m_holdActionId != -1)
            {
                CancelHold();
            }
        }

        protected override void Update()
        {
            base.Update();

            if (m_holdActionId == -1)
            {
                return;
            }

            // Letting go before the hold finishes cancels it in the frame the release is seen.
            if (!IsActionPressed(m_holdActionId))
            {
                CancelHold();
                return;
            }

            // Progress is reported once per frame while the action is held; with no subscriber it
            // is not computed.
            if (OnButtonPressHoldFillingEvent != null)
            {
                OnButtonPressHoldFillingEvent(m_holdActionId, m_holdTimer.GetProgress());
            }
        }

        private void CompleteHold(int actionId)
        {
            // Cleared before notifying, so a listener may start a new hold from inside the
            // callback without being refused.
            m_holdActionId = -1;

            if (OnButtonPressHoldCompleteEvent != null)
            {
                OnButtonPressHoldCompleteEvent(actionId);
            }
            if (m_onHoldComplete != null)
            {
                m_onHoldComplete(actionId);
            }
        }

        private void CancelHold()
        {
            // The id is kept in a local because the field is reset before the listeners are told
            // which action was cancelled.
            int actionId = m_holdActionId;
            m_holdActionId = -1;
            m_holdTimer.Stop();

            if (OnButtonPressHoldCanceledEvent != null)
            {
                OnButtonPressHoldCanceledEvent(actionId);
            }
            if (m_onHoldCancel != null)
            {
                m_onHoldCancel(actionId);
            }
        }
    }
}
