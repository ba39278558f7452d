/*
 * Wraps the Rewired input library for one main player, for game code and menus. Init creates the
 * state, either at once or once Rewired is ready: it collects every action id from
 * RewiredConsts.Action by reflection, takes the first Rewired player and subscribes to controller
 * connect, disconnect and active-controller changes. Each controller change runs
 * RefreshCurrentButtonsDB, which picks the current controller and sprite database, rebuilds the
 * per-action sprite tables and re-applies the map category states. Input queries are gated by a
 * disable counter and by the no-controller overlay. Update plays rumble curves, removes the
 * overlay in two steps and sends each action pressed this frame to the focused menu.
 */
namespace Sellaren
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using Sellaren.Dragon;
    using Rewired;
    using Player = Rewired.Player;
    using Rewired.Data;
    using TMPro;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class SellarenInputManager : MonoBehaviour
    {
        [SerializeField]
        private InputManager m_inputManager;

        /// <summary>
        /// Returned by GetRumbleLibrary; the profile lookups below go through the static
        /// RumbleLibrary.GetProfileFromIdentifier instead.
        /// </summary>
        [SerializeField]
        private RumbleLibrary m_rumbleLibrary;

        /// <summary>
        /// Every intensity sent to the motors is multiplied by this value; a profile intensity of
        /// 0.8 reaches the joystick as 0.2.
        /// </summary>
        private float m_rumbleAttenuation = 0.25f;

        public float lookXSensitivity = 0.5f;

        public bool invertLookX;

        public bool invertLookY;

        /// <summary>
        /// Raised from RefreshCurrentButtonsDB after the sprite tables are rebuilt, for every
        /// non-null controller processed, even when the controller type did not change.
        /// </summary>
        public delegate void OnInputMethodChangedHandler();

        public event OnInputMethodChangedHandler OnInputMethodChangedEvent;

        /// <summary>
        /// Category ids are looked up by name in InitRewired; they stay 0 until then.
        /// </summary>
        protected int inputMapCategoryDefaultID;

        protected int inputMapCategoryMenuID;

        protected int inputMapCategoryMenuPlatformID;

        protected int inputMapCategoryMenuCheatsID;

        protected int inputMapCategoryMenuCheatsPlatformID;

        /// <summary>
        /// Number of outstanding DisableInput calls. Input is on only while this is zero or less,
        /// so it can drift negative and then need extra DisableInput calls to switch input off.
        /// </summary>
        protected int m_inputEnablementStack;

        /// <summary>
        /// Sprite databases for every controller kind; the joystick, keyboard and mouse index
        /// fields below point into this array.
        /// </summary>
        [SerializeField]
        private ControllerButtonsDatabase[] buttonsDB;

        [SerializeField]
        private GameObject m_noControllerConnectedPrefab;

        /// <summary>
        /// Instance of the prefab made in Awake. Its activeSelf is the "no controller" state read
        /// by IsNoControllerShowing and, through that, by inputEnabled.
        /// </summary>
        private GameObject m_noControllerConnectedObj;

        private TextMeshProUGUI m_noControllerConnectedLabel;

        /// <summary>
        /// Stays 0 until a joystick is processed; it is set to the platform default when no
        /// database matches the hardware.
        /// </summary>
        private int m_currentJoystickButtonsDBIndex;

        /// <summary>
        /// If several keyboard or mouse databases exist, InitRewired keeps the last one of each
        /// kind.
        /// </summary>
        private int m_keyboardButtonsDBIndex;

        private int m_mouseButtonsDBIndex;

        /// <summary>
        /// -1 until InitRewired finds a joystick database whose name matches; it stays -1 if none
        /// does, and that case is logged.
        /// </summary>
        private int platformDefaultButtonDBIndex = -1;

        /// <summary>
        /// Localization key; TextUtils.Translate turns it into the overlay label text when the
        /// overlay is shown.
        /// </summary>
        private string m_noControllerText = "TID_UI_CONTROLLER_DISCONNECTED_RECONNECT_GENERIC";

        private Rewired.Controller m_currentController;

        /// <summary>
        /// Custom marks that no controller has been processed yet; RefreshCurrentButtonsDB only
        /// ever sets Joystick or Keyboard, and mouse activity also counts as Keyboard.
        /// </summary>
        private ControllerType m_currentControllerType = ControllerType.Custom;

        /// <summary>
        /// Every RewiredConsts.Action value, in reflection order. It drives both FillButtonsActions
        /// and the menu dispatch in Update.
        /// </summary>
        private List<int> m_rewiredActions;

        /// <summary>
        /// Action id to Rewired element identifier id. Each action is a key in both tables; for a
        /// mouse binding this table holds -1 and the mouse table holds the id, otherwise the
        /// reverse. Unbound actions are -1 in both.
        /// </summary>
        private Dictionary<int, int> m_buttonsSpritesPerAction;

        private Dictionary<int, int> m_buttonsSpritesPerActionMouse;

        /// <summary>
        /// Set true whenever a non-null controller is refreshed and false only when a refresh
        /// receives null.
        /// </summary>
        private bool m_hasControllerConnected;

        private RumbleProfile m_currentRumbleActive;

        private float m_currentRumbleActiveTime;

        /// <summary>
        /// Time of the last keyframe of the active curve; the curve is played from 0 up to this
        /// time.
        /// </summary>
        private float m_currentRumbleActiveMaxTime;

        /// <summary>
        /// Background profile evaluated every frame with no end time, until StopSkyHubBoostRumble
        /// clears it.
        /// </summary>
        private RumbleProfile m_skyHubBoostRumbleActive;

        private float m_skyHubBoostRumbleActiveTime;

        protected Player m_mainPlayer;

        protected bool m_isReady;

        /// <summary>
        /// Category id to wanted enabled state. RestoreControllerMapStatus re-applies it after each
        /// controller refresh, so a controller added later gets the same categories switched on.
        /// </summary>
        protected Dictionary<int, bool> m_controllerMapsStatus = new Dictionary<int, bool>();

        /// <summary>
        /// These indexers throw if the stored index is -1.
        /// </summary>
        private ControllerButtonsDatabase currentJoystickButtonDB
        {
            get
            {
                return this.buttonsDB[this.m_currentJoystickButtonsDBIndex];
            }
        }

        private ControllerButtonsDatabase keyboardButtonDB
        {
            get
            {
                return this.buttonsDB[this.m_keyboardButtonsDBIndex];
            }
        }

        private ControllerButtonsDatabase mouseButtonDB
        {
            get
            {
                return this.buttonsDB[this.m_mouseButtonsDBIndex];
            }
        }

        /// <summary>
        /// Handed to Rewired as the player's last-active-controller delegate in
        /// AddControllerChangedEvents; OnPlayerActiveControllerChanged is subscribed to it there.
        /// </summary>
        public event PlayerActiveControllerChangedDelegate OnPlayerActiveControllerChangedEvent;

        public RumbleLibrary GetRumbleLibrary()
        {
            return this.m_rumbleLibrary;
        }

        /// <summary>
        /// True only after InitRewired has run to its end.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return this.m_isReady;
            }
        }

        /// <summary>
        /// Returns a zero vector while input is gated; otherwise it reads the two axis actions 0
        /// and 2 as x and y.
        /// </summary>
        [HideInInspector]
        public Vector2 move
        {
            get
            {
                if (!this.inputEnabled)
                {
                    return Vector2.zero;
                }

                return this.m_mainPlayer.GetAxis2D(0, 2);
            }
        }

        [HideInInspector]
        public Vector2 look
        {
            get
            {
                if (!this.inputEnabled)
                {
                    return Vector2.zero;
                }

                return this.m_mainPlayer.GetAxis2D(28, 29);
            }
        }

        /// <summary>
        /// True only when both absolute components exactly equal the default calibration dead-zone
        /// value.
        /// </summary>
        public bool inDeadZone
        {
            get
            {
                Vector2 _move = this.move;
                return Mathf.Abs(_move.x) == AxisCalibrationData.Default.deadZone && Mathf.Abs(_move.y) == AxisCalibrationData.Default.deadZone;
            }
        }

        public bool inDeadZoneCamera
        {
            get
            {
                Vector2 _move = this.look;
                return Mathf.Abs(_move.x) == AxisCalibrationData.Default.deadZone && Mathf.Abs(_move.y) == AxisCalibrationData.Default.deadZone;
            }
        }

        /// <summary>
        /// Needs both conditions. After two DisableInput calls and one EnableInput call the counter
        /// is 1, so this stays false; it is also false whenever the no-controller overlay is
        /// visible.
        /// </summary>
        public bool inputEnabled
        {
            get
            {
                return this.m_inputEnablementStack <= 0 && !this.IsNoControllerShowing();
            }
        }

        public ControllerType currentControllerType
        {
            get
            {
                return this.m_currentControllerType;
            }
        }

        /// <summary>
        /// Registers itself as the global input manager and makes the hidden overlay here, so it
        /// exists before Init or any query reads it. SetParent with false keeps the prefab's local
        /// transform values.
        /// </summary>
        protected virtual void Awake()
        {
            this.m_isReady = false;

            GlobalAccessor.InputManager = this;

            this.m_noControllerConnectedObj = UnityEngine.Object.Instantiate(this.m_noControllerConnectedPrefab) as GameObject;
            this.m_noControllerConnectedObj.transform.SetParent(this.transform, false);
            this.m_noControllerConnectedLabel = this.m_noControllerConnectedObj.GetComponentInChildren<TextMeshProUGUI>();
            this.m_noControllerConnectedObj.SetActive(false);
        }

        /// <summary>
        /// Clears any curve rumble, then starts Rewired now or polls each frame until Rewired
        /// reports ready.
        /// </summary>
        public virtual void Init()
        {
            this.m_currentRumbleActive = null;
            this.m_currentRumbleActiveTime = 0.0f;
            this.m_currentRumbleActiveMaxTime = 0.0f;
            if (ReInput.isReady)
            {
                this.InitRewired();
            }
            else
            {
                this.StartCoroutine(this.DelayedRewiredInit());
            }
        }

        /// <summary>
        /// Yields one frame at a time; InitRewired runs in the first frame after Rewired is ready.
        /// </summary>
        private IEnumerator DelayedRewiredInit()
        {
            while (!ReInput.isReady)
            {
                yield return null;
            }

            this.InitRewired();
        }

        /// <summary>
        /// Only the default and the two menu categories are tracked, so RestoreControllerMapStatus
        /// never touches the debug categories.
        /// </summary>
        protected virtual void InitControllerMapCategoriesStatus()
        {
            this.m_controllerMapsStatus.Clear();
            this.m_controllerMapsStatus.Add(this.inputMapCategoryDefaultID, true);
            this.m_controllerMapsStatus.Add(this.inputMapCategoryMenuID, true);
            this.m_controllerMapsStatus.Add(this.inputMapCategoryMenuPlatformID, true);
        }

        /// <summary>
        /// Order matters: the player must exist before events are hooked; the category ids must be
        /// known before the status dictionary is filled; the dictionaries must exist before
        /// InitFirstControllers runs FillButtonsActions and RestoreControllerMapStatus. m_isReady
        /// is set last, so Update does nothing until all of this is done.
        /// </summary>
        protected virtual void InitRewired()
        {
            this.m_buttonsSpritesPerAction = new Dictionary<int, int>();
            this.m_buttonsSpritesPerActionMouse = new Dictionary<int, int>();
            // Each field value is cast to int; a field of another type would make the unboxing
            // throw InvalidCastException.
            FieldInfo[] actionFieldInfo = typeof(RewiredConsts.Action).GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            this.m_rewiredActions = new List<int>();
            for (int i = 0; i < actionFieldInfo.Length; i++)
            {
                this.m_rewiredActions.Add((int)actionFieldInfo[i].GetValue(null));
            }

            // Passing false leaves out Rewired's system player, so index 0 is the first regular
            // player.
            var allPlayers = ReInput.players.GetPlayers(false);

            if (allPlayers.Count > 0)
            {
                this.m_mainPlayer = allPlayers[0];
            }
            else
            {
                // m_mainPlayer stays null in this case.
                Debug.LogError("SellarenInputManager Error, no player created in Rewired");
            }

            // Every database gets its sprite ids built. The first joystick database whose name
            // contains the chosen string becomes the fallback, and the keyboard and mouse indexes
            // are recorded.
            for (int i = 0; i < this.buttonsDB.Length; i++)
            {
                this.buttonsDB[i].InitializeSpriteIds();
                if (this.platformDefaultButtonDBIndex == -1 && this.buttonsDB[i].controllerType == ControllerType.Joystick)
                {
                    string sprite = string.Empty;
                    sprite = "XboxOne";

                    if (sprite != string.Empty && this.buttonsDB[i].name.Contains(sprite))
                    {
                        this.platformDefaultButtonDBIndex = i;
                    }
                }

                if (this.buttonsDB[i].controllerType == ControllerType.Keyboard)
                {
                    this.m_keyboardButtonsDBIndex = i;
                }
                else if (this.buttonsDB[i].controllerType == ControllerType.Mouse)
                {
                    this.m_mouseButtonsDBIndex = i;
                }
            }

            if (this.platformDefaultButtonDBIndex == -1)
            {
                Debug.LogError("NO PLATFORM DEFAULT SPRITE DB");
            }

            // Needs m_mainPlayer, because the last-active-controller delegate is registered on
            // that player.
            this.AddControllerChangedEvents();

            this.inputMapCategoryDefaultID = ReInput.mapping.GetMapCategoryId("Default");
            this.inputMapCategoryMenuID = ReInput.mapping.GetMapCategoryId("Menu");
            this.inputMapCategoryMenuPlatformID = ReInput.mapping.GetMapCategoryId("MenuPlatform");
            this.inputMapCategoryMenuCheatsID = ReInput.mapping.GetMapCategoryId("DebugMenu");
            this.inputMapCategoryMenuCheatsPlatformID = ReInput.mapping.GetMapCategoryId("DebugMenuPlatform");
            this.InitControllerMapCategoriesStatus();

            this.InitFirstControllers();
            Debug.Log("Rewired initialized");
            this.m_isReady = true;
        }

        /// <summary>
        /// Assigns every connected joystick to the main player, with the true argument also
        /// removing it from other players, then refreshes using the first one. With no joysticks
        /// nothing happens here; the keyboard becomes current only when Rewired reports an
        /// active-controller change.
        /// </summary>
        private void InitFirstControllers()
        {
            // add connected controllers
            if (ReInput.controllers.Joysticks != null && ReInput.controllers.Joysticks.Count > 0)
            {
                Joystick firstJoystick = null;
                foreach (Joystick joystick in ReInput.controllers.Joysticks)
                {
                    this.m_mainPlayer.controllers.AddController(joystick, true);

                    if (firstJoystick == null)
                    {
                        firstJoystick = joystick;
                    }
                }

                if (firstJoystick != null)
                {
                    this.RefreshCurrentButtonsDB(firstJoystick);
                }
                else
                {
                    this.RefreshCurrentButtonsDB(ReInput.controllers.GetLastActiveController());
                }
            }
        }

        /// <summary>
        /// Logs the names of the joysticks connected at start, if Rewired is ready by then.
        /// </summary>
        private void Start()
        {
            if (ReInput.isReady)
            {
                // DEBUG LOG HARDWARE
                string[] names = ReInput.controllers.GetJoystickNames();
                if (names != null)
                {
                    for (int i = 0; i < names.Length; i++)
                    {
                        Debug.Log("Connected: " + names[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Core of the controller switch. A joystick becomes the current controller, and its sprite
        /// database is chosen by hardware type guid, falling back to the platform default. Keyboard
        /// or mouse switch to the Rewired keyboard only when not already in keyboard mode. With
        /// null, only the fallback joystick database and type are set, and no event or map restore
        /// happens; m_currentController keeps its old value.
        /// </summary>
        private void RefreshCurrentButtonsDB(Rewired.Controller controller)
        {
            if (controller != null)
            {
                if (controller.type == ControllerType.Joystick)
                {
                    this.m_mainPlayer.controllers.AddController(controller, true);
                    this.m_hasControllerConnected = true;
                    this.m_currentController = controller;
                    this.m_currentControllerType = controller.type;
                    IList<Joystick> allJoysticks = this.m_mainPlayer.controllers.Joysticks;
                    // Stays Guid.Empty when no joystick of the player shares the hardware
                    // identifier; MatchesHardwareIds is then called with the empty guid.
                    System.Guid hardwareTypeGuid = System.Guid.Empty;
                    for (int i = 0; i < allJoysticks.Count; i++)
                    {
                        if (allJoysticks[i].hardwareIdentifier == controller.hardwareIdentifier)
                        {
                            hardwareTypeGuid = allJoysticks[i].hardwareTypeGuid;
                            break;
                        }
                    }

                    bool buttonsDBFound = false;
                    for (int i = 0; i < this.buttonsDB.Length; i++)
                    {
                        if (this.buttonsDB[i].controllerType == ControllerType.Joystick && this.buttonsDB[i].MatchesHardwareIds(hardwareTypeGuid))
                        {
                            if (this.m_currentJoystickButtonsDBIndex != i || this.m_currentControllerType != ControllerType.Joystick)
                            {
                                this.m_currentJoystickButtonsDBIndex = i;
                                this.m_currentControllerType = controller.type;
                            }

                            buttonsDBFound = true;
                            break;
                        }
                    }

                    if (!buttonsDBFound)
                    {
                        this.m_currentJoystickButtonsDBIndex = this.platformDefaultButtonDBIndex;
                        this.m_currentControllerType = controller.type;
                    }
                }
                else if (controller.type == ControllerType.Keyboard || controller.type == ControllerType.Mouse)
                {
                    // A mouse also sets the keyboard as current controller, so m_currentController
                    // is the Keyboard object even when a mouse started the change.
                    if (this.m_currentControllerType != ControllerType.Keyboard)
                    {
                        this.m_hasControllerConnected = true;
                        this.m_currentController = ReInput.controllers.Keyboard;
                        this.m_currentControllerType = ControllerType.Keyboard;
                    }
                }

                // The tables are rebuilt before the event, so handlers that call
                // GetButtonSpriteFromAction see the new controller's sprites.
                this.FillButtonsActions();
                if (this.OnInputMethodChangedEvent != null)
                {
                    this.OnInputMethodChangedEvent();
                }

                this.RestoreControllerMapStatus();
            }
            else
            {
                this.m_hasControllerConnected = false;
                Debug.LogError("No Controller backed to default platform buttons");
                this.m_currentJoystickButtonsDBIndex = this.platformDefaultButtonDBIndex;
                this.m_currentControllerType = ControllerType.Joystick;
            }

            this.UpdateCursorVisable();
        }

        /// <summary>
        /// Rebuilds both sprite tables from the player's current maps. In keyboard mode it takes
        /// the first keyboard binding, else the first mouse binding. Otherwise it takes the current
        /// controller's own binding. An action bound only to a mouse button gives -1 in the main
        /// table and the mouse element id in the mouse table. Two equal values in
        /// RewiredConsts.Action would make Add throw.
        /// </summary>
        private void FillButtonsActions()
        {
            this.m_buttonsSpritesPerAction.Clear();
            this.m_buttonsSpritesPerActionMouse.Clear();
            // False, so bindings in disabled maps are also found; sprites stay available while a
            // category is switched off.
            bool skipDisabled = false;
            for (int i = 0; i < this.m_rewiredActions.Count; i++)
            {
                ActionElementMap firstMatch = null;
                int buttonSpriteId = -1;
                ControllerType controllerType = ControllerType.Custom;
                int actionId = this.m_rewiredActions[i];
                if (this.m_mainPlayer.controllers.hasKeyboard && this.m_currentControllerType == ControllerType.Keyboard)
                {
                    // get the first action element map that matches the action and controller
                    firstMatch = this.m_mainPlayer.controllers.maps.GetFirstElementMapWithAction(ControllerType.Keyboard, actionId, skipDisabled);
                    if (firstMatch == null)
                    {
                        firstMatch = this.m_mainPlayer.controllers.maps.GetFirstElementMapWithAction(ControllerType.Mouse, actionId, skipDisabled);
                    }
                }
                else
                {
                    firstMatch = this.m_mainPlayer.controllers.maps.GetFirstElementMapWithAction(this.m_currentController.type, this.m_currentController.id, actionId, skipDisabled);
                }

                if (firstMatch != null)
                {
                    // The element identifier id of the bound element; for a keyboard it is later
                    // turned into a KeyCode before the sprite lookup.
                    buttonSpriteId = firstMatch.elementIdentifierId;
                    controllerType = firstMatch.controllerMap.controllerType;
                }

                if (controllerType == ControllerType.Mouse)
                {
                    this.m_buttonsSpritesPerAction.Add(actionId, -1);
                    this.m_buttonsSpritesPerActionMouse.Add(actionId, buttonSpriteId);
                }
                else
                {
                    this.m_buttonsSpritesPerActionMouse.Add(actionId, -1);
                    this.m_buttonsSpritesPerAction.Add(actionId, buttonSpriteId);
                }
            }
        }

        /// <summary>
        /// Rewired calls this when the player's last active controller changes. Keyboard or mouse
        /// activity refreshes only when not already in keyboard mode, which avoids a rebuild on
        /// every key press. A joystick always refreshes, so switching between two pads updates the
        /// sprites. After that it shows or clears the no-controller overlay as needed.
        /// </summary>
        private void OnPlayerActiveControllerChanged(Player player, Rewired.Controller controller)
        {
            if (controller != null)
            {
                Debug.Log("[INPUT] OnPlayerActiveControllerChanged " + controller.name + " Type: " + controller.type);

                // check the current controller type
                if (this.m_currentControllerType != ControllerType.Keyboard)
                {
                    if (controller.type == ControllerType.Keyboard || controller.type == ControllerType.Mouse)
                    {
                        this.RefreshCurrentButtonsDB(controller);
                    }
                }

                // refresh the buttons DB with the current joystick hardware id
                if (controller.type == ControllerType.Joystick)
                {
                    this.RefreshCurrentButtonsDB(controller);
                }

                if (controller != null)
                {
                    this.CheckIfThereIsAnyControllerForPlayer(controller.name);
                }
            }
        }

        /// <summary>
        /// Records the wanted state and applies it to the default category and to both menu
        /// categories. Before InitRewired fills the dictionary, it only logs.
        /// </summary>
        protected virtual void SetAllMapsEnabled(bool enabled)
        {
            if (this.m_controllerMapsStatus != null && this.m_controllerMapsStatus.Count > 0)
            {
                this.m_controllerMapsStatus[this.inputMapCategoryDefaultID] = enabled;
                this.m_mainPlayer.controllers.maps.SetMapsEnabled(enabled, this.inputMapCategoryDefaultID);
                this.SetMenuMapsEnabled(enabled);
            }
            else
            {
                Debug.LogError("SetAllMapsEnabled C Fail");
            }
        }

        /// <summary>
        /// Empty hook, called at the end of every RefreshCurrentButtonsDB.
        /// </summary>
        public virtual void UpdateCursorVisable()
        {
        }

        /// <summary>
        /// Applies every recorded category state to the main player's maps, including maps of
        /// controllers just added.
        /// </summary>
        protected virtual void RestoreControllerMapStatus()
        {
            foreach (KeyValuePair<int, bool> pair in this.m_controllerMapsStatus)
            {
                this.m_mainPlayer.controllers.maps.SetMapsEnabled(pair.Value, pair.Key);
            }
        }

        /// <summary>
        /// Leaves only the Menu and MenuPlatform categories enabled and records that state.
        /// </summary>
        protected void SetOnlyMenuMapEnabled()
        {
            this.SetAllMapsEnabled(false);
            this.SetMenuMapsEnabled(true);
        }

        /// <summary>
        /// Sets the dictionary by indexer, which adds the key if it is not there yet.
        /// </summary>
        private void SetMenuMapsEnabled(bool enabled)
        {
            this.m_controllerMapsStatus[this.inputMapCategoryMenuID] = enabled;
            this.m_mainPlayer.controllers.maps.SetMapsEnabled(enabled, this.inputMapCategoryMenuID);
            this.m_controllerMapsStatus[this.inputMapCategoryMenuPlatformID] = enabled;
            this.m_mainPlayer.controllers.maps.SetMapsEnabled(enabled, this.inputMapCategoryMenuPlatformID);
        }

        protected void SetOnlyMenuCheatMapEnabled()
        {
        }

        private void SetMenuCheatMapsEnabled(bool enabled)
        {
        }

        /// <summary>
        /// ClearLastActiveControllerChangedDelegates drops any earlier registration, and the -=
        /// before += keeps one handler on the event. The event's delegate is handed to Rewired by
        /// value, so handlers added to OnPlayerActiveControllerChangedEvent after this call are not
        /// reached by Rewired.
        /// </summary>
        private void AddControllerChangedEvents()
        {
            ReInput.ControllerConnectedEvent += new System.Action<ControllerStatusChangedEventArgs>(this.JoystickConnected);
            ReInput.ControllerDisconnectedEvent += new System.Action<ControllerStatusChangedEventArgs>(this.JoystickDisconnected);

            this.m_mainPlayer.controllers.ClearLastActiveControllerChangedDelegates();
            this.OnPlayerActiveControllerChangedEvent -= new PlayerActiveControllerChangedDelegate(this.OnPlayerActiveControllerChanged);
            this.OnPlayerActiveControllerChangedEvent += new PlayerActiveControllerChangedDelegate(this.OnPlayerActiveControllerChanged);
            this.m_mainPlayer.controllers.AddLastActiveControllerChangedDelegate(this.OnPlayerActiveControllerChangedEvent);
        }

        /// <summary>
        /// Runs for any controller type Rewired reports. The connected controller is looked up and
        /// passed on, and RefreshCurrentButtonsDB handles joystick, keyboard or mouse, and null.
        /// </summary>
        private void JoystickConnected(ControllerStatusChangedEventArgs args)
        {
            Debug.Log("Controller connected " + args.name);
            this.RefreshCurrentButtonsDB(ReInput.controllers.GetController(args.controllerType, args.controllerId));
        }

        /// <summary>
        /// False before InitRewired has set a main player.
        /// </summary>
        public bool IsAnyControllerConnected()
        {
            if (this.m_mainPlayer != null)
            {
                return this.HasControllerConnected();
            }

            return false;
        }

        /// <summary>
        /// Shows the overlay when nothing usable is connected and it is not already shown; this
        /// needs a MenuManager instance. The game is paused only when asked, not already paused and
        /// not loading, and that pause is remembered. When a controller is back while the overlay
        /// shows, it only sets the removal request; Update hides the overlay later.
        /// </summary>
        public void CheckIfThereIsAnyControllerForPlayer(string name = "", bool pauseGame = true)
        {
            if (!this.HasControllerConnected() && !this.IsNoControllerShowing())
            {
                if (MenuManager.HasInstance)
                {
                    this.m_noControllerConnectedLabel.text = TextUtils.Translate(this.m_noControllerText, LocalizationType.Menu);
                    if (pauseGame && !GlobalAccessor.Game.IsPaused && DragonGlobalAccessor.DragonGame.GameState != GameState.Loading)
                    {
                        this.m_pausedByControllerDisconnected = true;
                        GlobalAccessor.Game.PauseNoMenu();
                    }

                    this.m_noControllerConnectedObj.SetActive(true);
                }
            }
            else if (this.HasControllerConnected() && this.IsNoControllerShowing())
            {
                this.m_removeNoControllerConnectedScreen = true;
            }
        }

        public bool IsNoControllerShowing()
        {
            return this.m_noControllerConnectedObj.activeSelf;
        }

        /// <summary>
        /// Any joystick counts. Without one, the keyboard and the mouse must both be assigned and
        /// connected; a keyboard alone is not enough.
        /// </summary>
        private bool HasControllerConnected()
        {
            return this.m_mainPlayer.controllers.joystickCount > 0 || (this.m_mainPlayer.controllers.hasKeyboard && this.m_mainPlayer.controllers.Keyboard.isConnected && this.m_mainPlayer.controllers.hasMouse && this.m_mainPlayer.controllers.Mouse.isConnected);
        }

        /// <summary>
        /// Removes the controller from the main player only if it was assigned, then shows or
        /// clears the overlay.
        /// </summary>
        private void JoystickDisconnected(ControllerStatusChangedEventArgs args)
        {
            Debug.Log("Controller disconnected " + args.name + " ID: " + args.controllerId);

            if (this.m_mainPlayer.controllers.GetController(args.controllerType, args.controllerId) != null)
            {
                Debug.Log("Removed Controller " + args.name + " ID: " + args.controllerId);
                this.m_mainPlayer.controllers.RemoveController(args.controllerType, args.controllerId);
            }

            this.CheckIfThereIsAnyControllerForPlayer(args.name);
        }

        /// <summary>
        /// True only while the game is paused by this class, so RemoveNoControllerConnectedScreen
        /// never lifts a pause it did not make.
        /// </summary>
        private bool m_pausedByControllerDisconnected;

        /// <summary>
        /// Set by CheckIfThereIsAnyControllerForPlayer. The next Update turns it into
        /// m_removingNoControllerConnectedScreen, and the Update after that hides the overlay, so
        /// removal takes two Update calls.
        /// </summary>
        private bool m_removeNoControllerConnectedScreen;

        /// <summary>
        /// The counter can go below zero. From 0, one EnableInput gives -1, and a later single
        /// DisableInput brings it back only to 0, so input stays on.
        /// </summary>
        public void EnableInput()
        {
            this.m_inputEnablementStack--;

            if (this.m_inputEnablementStack < 0)
            {
                Debug.Log("[CLIMAXINPUT] More calls to EnableInput are being made than to DisableInput.");
            }
        }

        /// <summary>
        /// Drops every outstanding DisableInput at once, whatever the count.
        /// </summary>
        public void ForceEnableInput()
        {
            Debug.Log("[CLIMAXINPUT] ForceEnableInput " + this.m_inputEnablementStack);
            this.m_inputEnablementStack = 0;
        }

        /// <summary>
        /// Logs when disables are nested deeper than one.
        /// </summary>
        public virtual void DisableInput()
        {
            this.m_inputEnablementStack++;

            if (this.m_inputEnablementStack > 1)
            {
                Debug.Log("[CLIMAXINPUT] More calls to DisableInput " + this.m_inputEnablementStack);
            }
        }

        /// <summary>
        /// Returns sprite text for the action's binding on the current controller. In keyboard mode
        /// the keyboard element id is turned into a Unity KeyCode for the keyboard database, and a
        /// mouse binding uses its raw element id in the mouse database. Otherwise the current
        /// joystick database is used. It returns empty with no controller or no binding; an id
        /// missing from RewiredConsts.Action throws KeyNotFoundException.
        /// </summary>
        public string GetButtonSpriteFromAction(int actionID)
        {
            if (this.m_currentController == null || !this.m_hasControllerConnected)
            {
                Debug.LogError("GetButtonSpriteFromAction with no controller");
                return string.Empty;
            }

            int spriteID = -1;
            ControllerType controllerType = ControllerType.Custom;
            if (this.m_currentControllerType == ControllerType.Keyboard)
            {
                controllerType = ControllerType.Keyboard;
                spriteID = this.m_buttonsSpritesPerAction[actionID];
                if (spriteID == -1)
                {
                    // we are using keyboard but the current action is assigned to the mouse
                    controllerType = ControllerType.Mouse;
                    spriteID = this.m_buttonsSpritesPerActionMouse[actionID];
                }
            }
            else
            {
                controllerType = ControllerType.Joystick;
                spriteID = this.m_buttonsSpritesPerAction[actionID];
            }

            if (spriteID != -1)
            {
                if (this.m_currentControllerType == ControllerType.Keyboard)
                {
                    if (controllerType == ControllerType.Keyboard)
                    {
                        KeyCode keyCode = this.m_mainPlayer.controllers.Keyboard.GetKeyCodeById(spriteID);
                        return this.keyboardButtonDB.GetButtonSpriteText((int)keyCode);
                    }
                    else if (controllerType == ControllerType.Mouse)
                    {
                        return this.mouseButtonDB.GetButtonSpriteText(spriteID);
                    }
                    else
                    {
                        Debug.LogError("Wrong controller type for " + actionID);
                    }
                }
                else
                {
                    return this.currentJoystickButtonDB.GetButtonSpriteText(spriteID);
                }
            }

            Debug.LogError("No Sprite for " + actionID + " current controller " + this.m_currentController.hardwareIdentifier);
            return string.Empty;
        }

        /// <summary>
        /// Returns -1 for an unknown tag; WasActionPressed(string) passes that -1 on unchanged.
        /// </summary>
        public int GetActionIDFromTag(string actionTag)
        {
            var action = ReInput.mapping.GetAction(actionTag);
            if (action != null)
            {
                return action.id;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Looks the action up by numeric id and returns the literal "NULL" when none exists.
        /// </summary>
        public string GetActionNameFromTag(int actionTag)
        {
            var action = ReInput.mapping.GetAction(actionTag);
            if (action != null)
            {
                return action.name;
            }
            else
            {
                return "NULL";
            }
        }

        public bool WasActionPressed(string actionTag)
        {
            return this.WasActionPressed(this.GetActionIDFromTag(actionTag));
        }

        /// <summary>
        /// Uses the last active controller when there is one, so buttons on other controllers do
        /// not count; otherwise it asks the whole player. Both are gated by inputEnabled.
        /// </summary>
        protected bool IsAnyActionPressed()
        {
            Rewired.Controller currentController = this.m_mainPlayer.controllers.GetLastActiveController();
            if (currentController != null)
            {
                return currentController.GetAnyButtonDown() && this.inputEnabled;
            }
            else
            {
                return this.m_mainPlayer.GetAnyButtonDown() && this.inputEnabled;
            }
        }

        /// <summary>
        /// Looks at every controller Rewired knows, not only the player's, and at held buttons
        /// rather than new presses.
        /// </summary>
        public bool CheatIsAnyButtonPressed()
        {
            if (ReInput.controllers != null)
            {
                return ReInput.controllers.GetAnyButton() && this.inputEnabled;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Held this frame; the two methods below are went-down-this-frame and went-up-this-frame.
        /// Each is gated by inputEnabled.
        /// </summary>
        protected bool IsActionPressed(int actionID)
        {
            return this.m_mainPlayer.GetButton(actionID) && this.inputEnabled;
        }

        public bool WasActionPressed(int actionID)
        {
            return this.m_mainPlayer.GetButtonDown(actionID) && this.inputEnabled;
        }

        protected bool IsActionReleased(int actionID)
        {
            return this.m_mainPlayer.GetButtonUp(actionID) && this.inputEnabled;
        }

        public bool jumpWasPressed
        {
            get
            {
                return this.WasActionPressed(-1);
            }
        }

        public bool wantsToJump
        {
            get
            {
                return this.IsActionPressed(-1);
            }
        }

        public bool jumpPressed
        {
            get
            {
                return this.IsActionPressed(-1);
            }
        }

        /// <summary>
        /// The properties below wrap fixed action ids of the Rewired setup; "is pressed" means held
        /// and "was pressed" means went down this frame.
        /// </summary>
        public bool confirmIsPressed
        {
            get
            {
                return this.IsActionPressed(3);
            }
        }

        public bool confirmWasPressed
        {
            get
            {
                return this.WasActionPressed(3);
            }
        }

        public bool cancelWasPressed
        {
            get
            {
                return this.WasActionPressed(4);
            }
        }

        public bool confirmCheatWasPressed
        {
            get
            {
                return this.WasActionPressed(51);
            }
        }

        public bool cancelCheatWasPressed
        {
            get
            {
                return this.WasActionPressed(52);
            }
        }

        public bool previousIsPressed
        {
            get
            {
                return this.IsActionPressed(17);
            }
        }

        public bool previousWasPressed
        {
            get
            {
                return this.WasActionPressed(17);
            }
        }

        public bool nextIsPressed
        {
            get
            {
                return this.IsActionPressed(18);
            }
        }

        public bool nextWasPressed
        {
            get
            {
                return this.WasActionPressed(18);
            }
        }

        /// <summary>
        /// This getter has a side effect: while centred it clears the last direction and the repeat
        /// timer, so the next push in any direction is accepted at once.
        /// </summary>
        public bool menuJoystickInDeadZone
        {
            get
            {
                Vector2 value = this.m_mainPlayer.GetAxis2D(20, 21);
                bool ret = Mathf.Abs(value.x) == AxisCalibrationData.Default.deadZone && Mathf.Abs(value.y) == AxisCalibrationData.Default.deadZone;
                if (ret)
                {
                    this.m_lastJoystickDirection = DPadDirection.DeadZone;
                    this.m_lastJoystickPressTime = -1f;
                }

                return ret;
            }
        }

        public bool menuDPadInDeadZone
        {
            get
            {
                Vector2 value = this.m_mainPlayer.GetAxis2D(35, 36);
                bool ret = Mathf.Abs(value.x) == AxisCalibrationData.Default.deadZone && Mathf.Abs(value.y) == AxisCalibrationData.Default.deadZone;
                if (ret)
                {
                    this.m_lastDPadDirection = DPadDirection.DeadZone;
                    this.m_lastDPadPressTime = -1f;
                }

                return ret;
            }
        }

        /// <summary>
        /// The debug-menu variants share the same last-direction and timer fields as the normal
        /// menu ones.
        /// </summary>
        public bool menuCheatJoystickInDeadZone
        {
            get
            {
                Vector2 value = this.m_mainPlayer.GetAxis2D(47, 49);
                bool ret = Mathf.Abs(value.x) == AxisCalibrationData.Default.deadZone && Mathf.Abs(value.y) == AxisCalibrationData.Default.deadZone;
                if (ret)
                {
                    this.m_lastJoystickDirection = DPadDirection.DeadZone;
                    this.m_lastJoystickPressTime = -1f;
                }

                return ret;
            }
        }

        public bool menuCheatDPadInDeadZone
        {
            get
            {
                Vector2 value = this.m_mainPlayer.GetAxis2D(48, 50);
                bool ret = Mathf.Abs(value.x) == AxisCalibrationData.Default.deadZone && Mathf.Abs(value.y) == AxisCalibrationData.Default.deadZone;
                if (ret)
                {
                    this.m_lastDPadDirection = DPadDirection.DeadZone;
                    this.m_lastDPadPressTime = -1f;
                }

                return ret;
            }
        }

        public enum DPadDirection
        {
            DeadZone,
            Up,
            Down,
            Left,
            Right
        }

        /// <summary>
        /// Per source, the last accepted direction and the unscaled time it was accepted; -1 means
        /// no repeat delay is pending.
        /// </summary>
        private DPadDirection m_lastDPadDirection;

        private DPadDirection m_lastJoystickDirection;

        private float m_lastDPadPressTime = -1f;

        private float m_lastJoystickPressTime = -1f;

        /// <summary>
        /// Accepts a menu direction from one source with a 0.3 s repeat delay in unscaled time, so
        /// it works while timeScale is 0. For example, with the joystick (threshold 0.5), Down
        /// accepted at 1.0 and Up at 0.6 on the axis: it is blocked at 1.2 and accepted at 1.4,
        /// which records Up at 1.4. The d-pad uses a threshold of 0.15.
        /// </summary>
        internal bool CheckForMenuPressedDirection(DPadDirection direction, bool isJoystick, bool useDebugMenuActions)
        {
            DPadDirection lastDirection = isJoystick ? this.m_lastJoystickDirection : this.m_lastDPadDirection;
            float lastPressTime = isJoystick ? this.m_lastJoystickPressTime : this.m_lastDPadPressTime;
            if (lastPressTime != -1 && Time.unscaledTime - lastPressTime < 0.3f)
            {
                return false;
            }

            float threshold = 0.15f;
            if (isJoystick)
            {
                threshold = 0.5f;
            }

            float axis;
            bool ret = false;
            bool swapToNew = false;
            // Up and Down read the vertical axis action, positive for Up; the other directions
            // read the horizontal one, positive for Right.
            if (direction == DPadDirection.Up || direction == DPadDirection.Down)
            {
                int axisAction = useDebugMenuActions ? 49 : 21;
                int axisActionDpad = useDebugMenuActions ? 50 : 36;
                axis = this.m_mainPlayer.GetAxis(isJoystick ? axisAction : axisActionDpad);
                if (direction == DPadDirection.Up)
                {
                    ret = axis > threshold;
                    swapToNew = lastDirection != DPadDirection.Up;
                }
                else
                {
                    ret = axis < (-threshold);
                    swapToNew = lastDirection != DPadDirection.Down;
                }
            }
            else
            {
                int axisAction = useDebugMenuActions ? 47 : 20;
                int axisActionDpad = useDebugMenuActions ? 48 : 35;
                axis = this.m_mainPlayer.GetAxis(isJoystick ? axisAction : axisActionDpad);
                if (direction == DPadDirection.Right)
                {
                    ret = axis > threshold;
                    swapToNew = lastDirection != DPadDirection.Right;
                }
                else
                {
                    ret = axis < (-threshold);
                    swapToNew = lastDirection != DPadDirection.Left;
                }
            }

            // After this step swapToNew is true whenever ret is, so a held direction repeats once
            // per 0.3 s delay.
            if (direction == lastDirection && !swapToNew && ret)
            {
                swapToNew = true;
            }

            if (ret && swapToNew)
            {
                if (isJoystick)
                {
                    this.m_lastJoystickPressTime = Time.unscaledTime;
                    this.m_lastJoystickDirection = direction;
                }
                else
                {
                    this.m_lastDPadPressTime = Time.unscaledTime;
                    this.m_lastDPadDirection = direction;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the dead-zone properties first, which resets a centred source's state. It then
        /// checks the d-pad and the joystick separately, each with its own delay. The |= always
        /// runs both calls, so both sources can record a press in the same frame.
        /// </summary>
        public bool CheckForDPadPressedDirection(DPadDirection direction, bool useDebugMenuActions = false)
        {
            bool joystickInDeadZone = useDebugMenuActions ? this.menuCheatJoystickInDeadZone : this.menuJoystickInDeadZone;
            bool DPadInDeadZone = useDebugMenuActions ? this.menuCheatDPadInDeadZone : this.menuDPadInDeadZone;
            bool ret = false;
            if (!DPadInDeadZone)
            {
                ret |= this.CheckForMenuPressedDirection(direction, false, useDebugMenuActions);
            }

            if (!joystickInDeadZone)
            {
                ret |= this.CheckForMenuPressedDirection(direction, true, useDebugMenuActions);
            }

            return ret;
        }

        /// <summary>
        /// True only while both actions are held at the same time.
        /// </summary>
        public bool debugMenuPressed
        {
            get
            {
                return this.IsActionPressed(39) && this.IsActionPressed(40);
            }
        }

        /// <summary>
        /// Does nothing until InitRewired has finished. When the boost and a curve profile are both
        /// active, the curve's intensity is set last in the frame.
        /// </summary>
        protected virtual void Update()
        {
            if (this.m_isReady)
            {
                if (this.m_skyHubBoostRumbleActive != null)
                {
                    // The boost time grows without limit; past the last key the value follows the
                    // curve's own post-wrap behaviour.
                    this.m_skyHubBoostRumbleActiveTime += Time.deltaTime;

                    AnimationCurve animationCurve = this.m_skyHubBoostRumbleActive.IntensityCurve;
                    float intensity = animationCurve.Evaluate(this.m_skyHubBoostRumbleActiveTime);
                    this.SetRumbleIntensity(intensity);
                }

                // A Curve profile stops once its time passes the last key. CurveKeep clamps the
                // time back to the end, so each frame it evaluates at the end plus that frame's
                // delta and keeps vibrating until StopRumble.
                if (this.m_currentRumbleActive != null && this.m_currentRumbleActiveTime <= this.m_currentRumbleActiveMaxTime)
                {
                    this.m_currentRumbleActiveTime += Time.deltaTime;

                    AnimationCurve animationCurve = this.m_currentRumbleActive.IntensityCurve;
                    float intensity = animationCurve.Evaluate(this.m_currentRumbleActiveTime);
                    this.SetRumbleIntensity(intensity);
                    if (this.m_currentRumbleActiveTime > this.m_currentRumbleActiveMaxTime)
                    {
                        if (this.m_currentRumbleActive.RumbleType == RumbleProfileType.Curve)
                        {
                            this.StopRumble();
                        }
                        else if (this.m_currentRumbleActive.RumbleType == RumbleProfileType.CurveKeep)
                        {
                            this.m_currentRumbleActiveTime = this.m_currentRumbleActiveMaxTime;
                        }
                    }
                }

                if (this.m_removingNoControllerConnectedScreen)
                {
                    this.RemoveNoControllerConnectedScreen();
                }
                else if (this.m_removeNoControllerConnectedScreen)
                {
                    this.m_removingNoControllerConnectedScreen = true;
                }

                // The actions pressed this frame go to the top menu, which has the focus. A pop-up
                // dialog takes them even while input is off, as a system dialog shown during a load.
                if (MenuManager.HasInstance && MenuManager.Instance.CurrentMenu != null)
                {
                    GameObject menu = MenuManager.Instance.CurrentMenu.gameObject;
                    bool popup = MenuManager.Instance.CurrentMenu is PopupDialog;
                    // Each action that went down this frame is sent through ExecuteEvents to the
                    // current menu's GameObject, where components implementing IInputActionHandler
                    // receive it.
                    for (int i = 0; i < this.m_rewiredActions.Count; i++)
                    {
                        if (this.m_mainPlayer.GetButtonDown(this.m_rewiredActions[i]) && (this.inputEnabled || popup))
                        {
                            ExecuteEvents.Execute<IInputActionHandler>(menu, new InputActionEventData(EventSystem.current, this.m_rewiredActions[i]), InputActionEventData.Execute);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rumbles only if the given character type is the current exploration player; the other
        /// overloads with a type work the same way.
        /// </summary>
        public void StartRumbleWithProfile(string name, ExplorationCharacterType playerType)
        {
            if (playerType == DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayerType())
            {
                this.StartRumbleWithProfile(name);
            }
        }

        /// <summary>
        /// Looks the profile up by identifier and logs when the library has no such profile.
        /// </summary>
        public void StartRumbleWithProfile(string name)
        {
            RumbleProfile profile = RumbleLibrary.GetProfileFromIdentifier(name);
            if (profile != null)
            {
                this.StartRumbleWithProfile(profile);
            }
            else
            {
                Debug.LogError("Vibration profile with name: " + name + ". NOT IN THE RumbleLibrary");
            }
        }

        public void StartRumbleWithProfile(RumbleProfile profile, ExplorationCharacterType playerType)
        {
            if (playerType == DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayerType())
            {
                this.StartRumbleWithProfile(profile);
            }
        }

        /// <summary>
        /// Needs the rumble setting on and a vibration-capable current joystick. Simple runs for
        /// the profile's motor times, and SimpleLoop sets the motors with no duration. Curve types
        /// start frame-by-frame playback that lasts until the last keyframe, so keys at 0 and 1.5
        /// give 1.5 s, and the first value is applied at once. A new curve replaces one already
        /// playing.
        /// </summary>
        public void StartRumbleWithProfile(RumbleProfile profile)
        {
            if (profile != null && GlobalAccessor.PlayerConfig.rumbleActive)
            {
                Joystick joystick = this.GetVibrationJoystick();
                if (joystick != null)
                {
                    switch (profile.RumbleType)
                    {
                        case RumbleProfileType.NONE:
                            break;

                        case RumbleProfileType.Simple:
                            joystick.SetVibration(profile.LeftMotorIntensity * this.m_rumbleAttenuation, profile.RightMotorIntensity * this.m_rumbleAttenuation, profile.LeftMotorTime, profile.RightMotorTime);
                            break;

                        case RumbleProfileType.SimpleLoop:
                            joystick.SetVibration(profile.LeftMotorIntensity * this.m_rumbleAttenuation, profile.RightMotorIntensity * this.m_rumbleAttenuation);
                            break;

                        case RumbleProfileType.Curve:
                        case RumbleProfileType.CurveKeep:
                            if (profile.IntensityCurve != null && profile.IntensityCurve.length > 0)
                            {
                                AnimationCurve curve = profile.IntensityCurve;
                                Keyframe lastFrame = curve[curve.length - 1];
                                this.m_currentRumbleActiveTime = 0;
                                this.m_currentRumbleActiveMaxTime = lastFrame.time;
                                this.m_currentRumbleActive = profile;

                                this.SetRumbleIntensity(curve.Evaluate(this.m_currentRumbleActiveTime));
                            }
                            else
                            {
                                Debug.LogError("Started vibration profile with no curve " + profile.Identifier);
                            }

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// A time of zero or less is logged and replaced with 0.1 s.
        /// </summary>
        public void StartSimpleRumble(float intensity, float time)
        {
            Joystick joystick = this.GetVibrationJoystick();
            if (joystick != null && GlobalAccessor.PlayerConfig.rumbleActive)
            {
                if (time <= 0.0f)
                {
                    Debug.LogError("StartSimpleRumble Time can't be 0");
                    time = 0.1f;
                }

                intensity = intensity * this.m_rumbleAttenuation;
                joystick.SetVibration(intensity, intensity, time, time);
            }
        }

        /// <summary>
        /// Starts only when no boost is active, so repeated calls do not restart the curve; if the
        /// lookup returns null, the next call tries again.
        /// </summary>
        public void StartSkyHubBoostVibration()
        {
            if (this.m_skyHubBoostRumbleActive == null)
            {
                this.m_skyHubBoostRumbleActive = RumbleLibrary.GetProfileFromIdentifier("FlyingBoostBackground");
                this.m_skyHubBoostRumbleActiveTime = 0.0f;
            }
        }

        public void StopRumbleIfActivePlayer(ExplorationCharacterType playerType)
        {
            if (playerType == DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayerType())
            {
                this.StopRumble();
            }
        }

        /// <summary>
        /// Stops the motors and clears curve playback. The boost profile is not cleared, so Update
        /// starts applying it again on the next frame.
        /// </summary>
        public void StopRumble()
        {
            Joystick joystick = this.GetVibrationJoystick();
            if (joystick != null)
            {
                joystick.StopVibration();
            }

            this.m_currentRumbleActive = null;
            this.m_currentRumbleActiveTime = 0;
            this.m_currentRumbleActiveMaxTime = 0;
        }

        public void StopSkyHubBoostRumble()
        {
            this.m_skyHubBoostRumbleActive = null;
            this.m_skyHubBoostRumbleActiveTime = 0.0f;
        }

        /// <summary>
        /// Null unless the current controller is a joystick that supports vibration, so keyboard
        /// mode never rumbles.
        /// </summary>
        private Joystick GetVibrationJoystick()
        {
            if (this.m_currentController != null && this.m_currentController.type == ControllerType.Joystick)
            {
                Joystick j = (Joystick)this.m_currentController;
                if (j.supportsVibration)
                {
                    return j;
                }
            }

            return null;
        }

        /// <summary>
        /// Attenuation is applied here, so callers pass raw curve values.
        /// </summary>
        private void SetRumbleIntensity(float intensity)
        {
            Joystick joystick = this.GetVibrationJoystick();
            intensity = intensity * this.m_rumbleAttenuation;
            if (joystick != null && GlobalAccessor.PlayerConfig.rumbleActive)
            {
                joystick.SetVibration(intensity, intensity);
            }
        }

        private bool m_removingNoControllerConnectedScreen;

        /// <summary>
        /// Clears both removal flags, lifts the pause only if this class made it, and hides the
        /// overlay, which lets inputEnabled become true again.
        /// </summary>
        public void RemoveNoControllerConnectedScreen()
        {
            this.m_removingNoControllerConnectedScreen = false;
            this.m_removeNoControllerConnectedScreen = false;

            if (GlobalAccessor.Game.IsPaused && this.m_pausedByControllerDisconnected)
            {
                GlobalAccessor.Game.UnpauseNoMenu();
            }

            this.m_pausedByControllerDisconnected = false;
            this.m_noControllerConnectedObj.SetActive(false);
        }
    }
}
