/*
 * Flies the player's dragon through a state machine. Update calls the inherited SMUpdate, and each
 * value of States has EnterState, Update and ExitState methods named after it. Most moving states
 * feed a stick vector and brake, boost, map and cutscene flags into ProcessFlyingStateDragon,
 * which sets forward speed from easing curves, pitches and yaws the dragon model, turns and moves
 * the root, steers the camera mount and pushes values to the animators and flight sounds. Trigger
 * callbacks track landing areas, cloud volumes and limit volumes; land colliders added from
 * outside freeze movement, push the player away and, after a timeout, start a fade that lifts the
 * player upward. Awake caches transforms, Start hashes animator parameters and layers, Initialize
 * picks the dragon stage and creates the wing trails, and StartSpawning sets m_isReady so triggers
 * start counting.
 */
using UnityEngine;
using System.Collections.Generic;


using Sellaren.Achievements;
using System;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Every transition below is made by assigning currentState, which comes from the base
    /// StateMachine.
    /// </summary>
    public class DragonFlightController : StateMachine
    {

        #region Dragon Flight States
        /// <summary>
        /// Awake sets None, StartSpawning moves to Spawning, and the EndSpawningAnim animation
        /// event moves on to Flying, from which the other states branch.
        /// </summary>
        public enum States
        {
            None,
            Flying,
            Spawning,
            BrakingForLanding,
            Landing,
            Landed,
            Pause,
            StoppingForMap,
            MapReading,
            ReturningToSafeArea,
            ReturningToSafeAreaLimits,
            EnteringCutscene,
            Cutscene,
            ExitingCutscene
        }
        #endregion //Dragon Flight States

        #region Dragon Speed Values
        /// <summary>
        /// minSpeed is the glide speed the dragon settles to when neither boosting nor braking. It
        /// is also the bar for rolling, diving, climbing, vertical movement and wing trails.
        /// </summary>
        [Header("Dragon Speed")]
        public float minSpeed = 4.5f;

        /// <summary>
        /// Below this forward speed the dragon counts as hovering. Contact with land colliders and
        /// entering StoppingForMap cap the speed to it, and braking for landing ends once the speed
        /// drops under it.
        /// </summary>
        [SerializeField]
        private float m_speedLimitToHover = 1f;

        /// <summary>
        /// Target speed while boosting, unless the dragon is weak; a weak dragon's boost only
        /// targets minSpeed.
        /// </summary>
        public float maxSpeed = 7f;

        /// <summary>
        /// upSpeed and downSpeed are the largest vertical speeds, reached at the pitch limits and
        /// scaled down for smaller pitches; see the worked numbers where m_targetSpeedY is set.
        /// </summary>
        public float upSpeed = 3f;

        public float downSpeed = 8f;

        /// <summary>
        /// Sets how fast the smoothed stick vector follows the real stick: each frame it moves
        /// turningSpeed * deltaTime of the way, about 0.117 at 60 fps with the default 7.
        /// </summary>
        public float turningSpeed = 7f;

        #endregion

        #region Dragon Control Returning Values

        /// <summary>
        /// Radians per second used to level the model's nose toward the horizontal when the stick
        /// is released or the dragon brakes, passed as the RotateTowards step.
        /// </summary>
        [Header("Return")]
        [SerializeField]
        private float m_releaseControlReturnSpeed = 0.35f;

        [SerializeField]
        private float m_inputXLimitForHardTurning = 0.7f;

        /// <summary>
        /// Starting turn multiplier of a hard maneuver; it eases to 1 over one second of
        /// m_hardTurningTime, and the result is then halved.
        /// </summary>
        [SerializeField]
        private float m_hardTurningMultiplicator = 6f;

        /// <summary>
        /// Seconds for the boost curve input to run from 0 to 1; the animation boost point uses the
        /// same rate. With 5, one second of boost moves the curve input to 0.2.
        /// </summary>
        [SerializeField]
        private float m_stopToMaxSpeedTime = 5f;

        /// <summary>
        /// Seconds for the braking curve input to reach 1. Braking for an event (landing, map,
        /// cutscene) halves it, so the curve runs twice as fast.
        /// </summary>
        [SerializeField]
        private float m_maxSpeedToStopTime = 1f;

        /// <summary>
        /// Seconds for the boost-to-glide curve input to reach 1 once boost is released above glide
        /// speed.
        /// </summary>
        [SerializeField]
        private float m_boostToGlideTime = 3f;

        /// <summary>
        /// Seconds for the return-to-stop curve input to reach 1 while speed lies between the hover
        /// limit and minSpeed.
        /// </summary>
        [SerializeField]
        private float m_glideToStopTime = 2f;

        /// <summary>
        /// Scales each curve value before it becomes the Lerp factor for forward speed. With a
        /// curve value of 1, the speed closes 2% of the gap to its target per frame.
        /// </summary>
        [SerializeField]
        private float m_accelerationAttenuation = 0.02f;

        /// <summary>
        /// Only one of the two dragon animators drives the model; Initialize picks it from the
        /// current dragon stage. The human animator receives most of the same parameters.
        /// </summary>
        [Header("Animators")]
        [SerializeField]
        Animator m_dragonBroadwingAnimator;
        [SerializeField]
        Animator m_dragonTitanwingAnimator;
        [SerializeField]
        Animator m_humanAnimator;

        /// <summary>
        /// Each curve is sampled at a timer that grows by deltaTime divided by the matching
        /// duration, and ProcessFlyingStateDragon picks one curve per frame.
        /// </summary>
        [Header("Acceleration values")]
        [SerializeField]
        private AnimationCurve m_boostingAccelerationCurve;
        [SerializeField]
        private AnimationCurve m_boostingToGlidingDeaccelerationCurve;
        [SerializeField]
        private AnimationCurve m_brakingDeaccelerationCurve;
        [SerializeField]
        private AnimationCurve m_returnToStopDeaccelerationCurve;


        /// <summary>
        /// GetVelocity maps this curve's value v to 2v - 1, so 0 gives -1, 0.5 gives 0 and 1 gives
        /// 1, before it is sent as the Speed parameter.
        /// </summary>
        [Header("Animation Boosting values")]
        [SerializeField]
        AnimationCurve m_animationBoostingCurve;

        /// <summary>
        /// Degree limits for the model: yaw within ±maxSideRotation, pitch between -maxUpRotation
        /// and maxDownRotation, and leaning within ±maxPivotRotation. Positive pitch is treated as
        /// nose down, since it produces a negative vertical target speed. diveDownAngle and
        /// climbUpAngle are the pitch thresholds for diving and climbing.
        /// </summary>
        [Header("Rotation Angles - This will change when the animation is done")]
        public float maxSideRotation = 25f;
        public float maxDownRotation = 45f;
        public float maxUpRotation = 25f;
        public float maxPivotRotation = 45f;
        public float diveDownAngle = 30f;
        public float climbUpAngle = 20f;

        /// <summary>
        /// With both flags set, the camera mount copies the model rotation. With one set, it takes
        /// only the model's yaw (snapCameraX) or only its pitch (snapCameraY). Each frame then
        /// still ends with a Slerp toward the look-at transform.
        /// </summary>
        public bool snapCameraX;
        public bool snapCameraY;

        /// <summary>
        /// During a roll, the angle curve maps roll progress to how far the body's z angle has gone
        /// from its starting value to 360. The displacement curve maps it to how much of the
        /// sideways offset is still added each frame.
        /// </summary>
        [Header("Animations Curves")]
        [SerializeField]
        private AnimationCurve m_rollAngleAnimationCurve;
        [SerializeField]
        private AnimationCurve m_rollDisplacementAnimationCurve;

        /// <summary>
        /// Gets an idle timer whenever the stick is centred at or above glide speed, and is reset
        /// otherwise.
        /// </summary>
        [Header("Gestures")]
        [SerializeField]
        private HumanGestureController m_humanGestureController;

        #endregion

        #region Camera Values
        /// <summary>
        /// Base rate of the Slerp that turns the camera mount toward the look-at transform. Diving,
        /// fast rotation and strong leaning add to it through m_fastCameraCatchUpModifier.
        /// </summary>
        [Header("Camera")]
        public float cameraCatchUpSpeed = 0.5f;
        #endregion Camera

        #region Wings Trail Values
        /// <summary>
        /// Initialize instantiates this prefab twice, parents the copies under either the Broadwing
        /// or the Titanwing anchors, and places them at the mirrored offsets below.
        /// </summary>
        [Header("WingTrail")]
        [SerializeField]
        private GameObject m_wingTrailPrefab;
        [SerializeField]
        private Transform m_wingTrailLeft;
        [SerializeField]
        private Transform m_wingTrailRight;
        [SerializeField]
        private Transform m_wingTrailTitanwingLeft;
        [SerializeField]
        private Transform m_wingTrailTitanwingRight;
        /// <summary>
        /// Transforms cached from SkyPlayer in Awake. m_dragonObjectTransform is the model that
        /// pitches and yaws, m_dragonBodyObjectTransform is the body that rolls, and the root
        /// transform carries position and heading.
        /// </summary>
        private Transform m_dragonObjectTransform;
        private Transform m_dragonBodyObjectTransform;
        /// <summary>
        /// The camera anchor's grandparent; the camera catch-up code turns its rotation.
        /// </summary>
        private Transform m_dragonCameraMountTransform;
        private FlightCamera m_flightCamera;
        [SerializeField]
        private Vector3 m_wingTrailLeftOffset = new Vector3(-1.19f, 0, -0.185f);
        [SerializeField]
        private Vector3 m_wingTrailRightOffset = new Vector3(1.19f, 0, 0.185f);

        #endregion //Wings Trail Values

        #region Player Colliders

        [Header("Colliders")]
        [SerializeField]
        private GameObject m_leftSideCollider;

        [SerializeField]
        private GameObject m_rightSideCollider;

        [SerializeField]
        private GameObject m_upSideCollider;

        [SerializeField]
        private GameObject m_downSideCollider;

        [SerializeField]
        private GameObject m_backSideCollider;

        /// <summary>
        /// Land colliders currently touched; AddLandCollider fills the list, and RemoveLandCollider
        /// and ResetValues empty it. While any are listed, the dragon is forced to brake, stops
        /// moving and turning on its own, and is pushed away from their collision points.
        /// </summary>
        [Header("Colliders")]
        [SerializeField]
        private List<SkyColliderInfo> m_landColliders = new List<SkyColliderInfo>();
        #endregion

        #region Map Limits
        /// <summary>
        /// m_minHeight and m_maxHeight bound the 0..1 height value sent to sounds. Reaching
        /// m_maxHeight while flying starts ReturningToSafeArea, and descending steps that would
        /// cross m_minHeight are shrunk.
        /// </summary>
        [Header("Map Limits")]
        [SerializeField]
        private float m_minHeight = 100;

        [SerializeField]
        private float m_maxHeight = 1000;

        /// <summary>
        /// Below this height an active dive is cut off and pitch is pulled back; above it, the
        /// stick has full pitch control.
        /// </summary>
        [SerializeField]
        private float m_heightDivePreCut = 150;

        /// <summary>
        /// Margin kept inside both height limits when ReturningToSafeArea decides where to steer.
        /// </summary>
        [SerializeField]
        private float m_heightReturnExtra = 10;

        /// <summary>
        /// Hard floor: on any flight frame that ends below this height, the root is lifted back to
        /// it.
        /// </summary>
        [SerializeField]
        private float m_seaLevelHeight = 20;
        #endregion

        #region Ocean Trail

        [Header("OceanTrail")]
        [SerializeField]
        private OceanTrailManager m_oceanTrail;
        #endregion

        /// <summary>
        /// Seconds spent in the current hard maneuver; reset to 0 on any steering frame without
        /// one.
        /// </summary>
        private float m_hardTurningTime;

        private int m_skyHubBlockerLayer;

        /// <summary>
        /// Write-only request to open the map. Update turns it into StoppingForMap only while
        /// Flying. Pressing cancel during the map states clears it, which starts the way back to
        /// Flying.
        /// </summary>
        public bool NeedToShowMap {
            set {
                m_needsToShowMap = value;
            }
        }

        /// <summary>
        /// Recomputed on each ProcessFlyingStateDragon call. It starts true, so the dragon counts
        /// as hovering before its first flight frame.
        /// </summary>
        private bool m_isHovering = true;

        private SkyPlayer m_skyPlayer;
        private DragonInputManager m_inputManager;

        /// <summary>
        /// Smoothed stick input that all steering reads; ResetValues and StopReturningToSafeArea
        /// zero it.
        /// </summary>
        private Vector2 m_incrementalInputVector;

        /// <summary>
        /// m_isDiving is cleared and recomputed from pitch on each flight frame. m_wasDiving holds
        /// the previous dive, so the dive sound starts and stops on the edges.
        /// </summary>
        private bool m_isDiving;
        private bool m_wasDiving;
        private bool m_isClimbing;

        /// <summary>
        /// The turning and pitch modifiers jump to 1 when triggered, and the camera modifier builds
        /// up gradually. All three decay back toward 0, adding extra yaw, pitch or camera catch-up
        /// while they last.
        /// </summary>
        private float m_fastTurningModifier;
        private float m_fastUpDownModifier;
        private float m_fastCameraCatchUpModifier;

        private bool m_isFastRotating;

        /// <summary>
        /// Set when a dive is cut off below m_heightDivePreCut. While it is set, pitch is eased
        /// toward climbUpAngle until it reaches 0 or more.
        /// </summary>
        private bool m_isRecovering;

        /// <summary>
        /// m_frontSpeed moves the root along the model's forward and m_verticalSpeed along the
        /// root's up; each eases toward its target.
        /// </summary>
        private float m_frontSpeed;
        private float m_targetSpeedX;
        private float m_verticalSpeed;
        private float m_targetSpeedY;
        private float m_leaning;
        /// <summary>
        /// Climb-rate animator parameter. -1 is its rest value; it decays toward 0 while climbing
        /// and snaps back to -1 when the climb ends or the stick is released.
        /// </summary>
        private float m_climbAngleAccumulator;

        //We use hash for performance reasons
        private int m_animatorSpeedID;
        /// <summary>
        /// These IDs are filled in Start. Initialize sets the IsWeak parameter with
        /// m_animatorIsWeakID, so Start must have run first.
        /// </summary>
        private int m_animatorDirectionXID;
        private int m_animatorBoostingID;
        private int m_animatorDivingID;
        private int m_animatorClimbingID;
        private int m_animatorClimbingRateID;
        private int m_animatorBrakingID;
        private int m_animatorIsHoveringID;
        private int m_animatorMapReading;
        private int m_animatorRollingID;
        private int m_animatorNeedsToReturnID;
        private int m_animatorLandID;
        private int m_animatorStateSpawningID;
        private int m_animatorIsWeakID;

        /// <summary>
        /// The landing area whose trigger the player is currently inside.
        /// </summary>
        private DragonLandingManager m_currentDragonLandingArea;
        /// <summary>
        /// The area picked by a hold press. It is kept after leaving the trigger, because
        /// Landing_ExitState lands there.
        /// </summary>
        private DragonLandingManager m_finalDragonLandingArea;
        /// <summary>
        /// Action ID of the completed hold. Landing_ExitState passes Land whether this equals 32;
        /// hold 32 is registered for the safe-area button and 33 for the dungeon button.
        /// </summary>
        private int m_landingAction;
        /// <summary>
        /// Layer indices, compared directly against gameObject.layer in the trigger callbacks.
        /// </summary>
        private int m_landingLayer;
        private int m_cloudsLayer;
        private int m_limitsLayer;
        /// <summary>
        /// Number of cloud triggers currently overlapped, so the clouds effect starts with the
        /// first one and stops only when the last one is left.
        /// </summary>
        private int m_insideCloudsCount;

        /// <summary>
        /// Seconds the current dive has lasted; passed to the diving sound and reset when the dive
        /// ends.
        /// </summary>
        private float m_currentDiveTime;

        // Interaction times
        private float m_interactionCooldownTime = 1.5f;
        /// <summary>
        /// Counts down only in Flying for a dragon that is not weak. A roll sets it to 1.5 s, and
        /// no new roll starts while it is above 0; ReturningToSafeAreaLimits clears it.
        /// </summary>
        private float m_interactionCurrentCooldownTime = 0f;

        private TrailRenderer[] m_wingTrailRenderers;

        /// <summary>
        /// Roll timing: both current timers start at m_rollingTime (0.8 s) and count down.
        /// </summary>
        private float m_rollingTime = 0.8f;
        /// <summary>
        /// 1 for a left roll, -1 for a right roll, 0 when not rolling; the Rolling animator flag is
        /// derived from it.
        /// </summary>
        private float m_rollingDirection;
        private float m_rollingCurrentTime;
        private float m_rollingMovementCurrentTime;
        /// <summary>
        /// Sideways distance scale for a roll's displacement vector.
        /// </summary>
        private float m_rollDisplacementDist = 2f;
        private float m_rollAngle;
        private float m_rollAngleStarting;
        private Vector3 m_rollDisplacement;

        /// <summary>
        /// True while inside a limit trigger. ReturningToSafeAreaLimits keeps pushing toward the
        /// centre until this clears and the return has been marked done.
        /// </summary>
        private bool m_isOutsideLimit;
        private bool m_returnAnimationDone;

        private bool m_needsToShowMap;
        /// <summary>
        /// Handle of the running DelayedMarkAsNotInMap coroutine. Null means none is running, which
        /// keeps Update from starting a second one.
        /// </summary>
        private Coroutine m_returnToFlightAfterMapCoroutine;

        /// <summary>
        /// Set by StartSpawning and cleared in OnDisable; the trigger enter and stay callbacks
        /// ignore everything until it is true.
        /// </summary>
        private bool m_isReady;

        /// <summary>
        /// Progress timers for the four speed curves. On each frame one advances and the others are
        /// zeroed, so switching branch restarts that curve from its start.
        /// </summary>
        private float m_currentBoostTime;
        private float m_currentBrakeTime;
        private float m_currentReturnToGlideTime;
        private float m_currentReturnToStopTime;

        /// <summary>
        /// Input point for m_animationBoostingCurve; a fresh boost press resets it to 0.
        /// </summary>
        private float m_currentAnimationBoostCurvePoint;

        /// <summary>
        /// Read from player progress in Initialize. When true, rolls are blocked, boosting only
        /// targets minSpeed, pitch is limited while steering, and leaving a cutscene keeps the
        /// current speed.
        /// </summary>
        private bool m_isWeak;

        [Header("Sound")]
        [SerializeField]
        MusicEventTrigger m_landMusicEvent;

        private Animator m_dragonAnimator;

        /// <summary>
        /// The player's capsule stays off from Awake until Flying begins, and is turned off again
        /// when the map request enters StoppingForMap.
        /// </summary>
        private CapsuleCollider m_playerCollider;

        /// <summary>
        /// Seconds of hovering contact with land colliders; reaching m_timeBeforeSafeTeleport
        /// starts a fade that lifts the player.
        /// </summary>
        [ReadOnly]
        private float m_timeSincestartingColliding;

        [SerializeField]
        private float m_timeBeforeSafeTeleport = 3f;

        /// <summary>
        /// Set when Update forces 60 fps with vsync, so OnDisable knows to restore the player's
        /// video settings.
        /// </summary>
        private bool m_hasChangedVSync;

        /// <summary>
        /// State of the return-camera swing set by StartReturnCameraRotation: its duration, elapsed
        /// time and whether it runs.
        /// </summary>
        private float m_cameraReturnAnimTime;
        private float m_cameraReturnCurrentAnimTime;
        private bool m_cameraReturnAnim;

        #region Unity Methods

        /// <summary>
        /// Caches components and transforms. base.Awake runs first, and the state machine is built
        /// from States before currentState is set to None.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            m_playerCollider = GetComponent<CapsuleCollider>();
            // Stays off until Flying_EnterState enables it.
            m_playerCollider.enabled = false;
            m_skyPlayer = GetComponent<SkyPlayer>();
            m_dragonObjectTransform = m_skyPlayer.GetDragonTransform();
            m_dragonBodyObjectTransform = m_skyPlayer.GetDragonBodyTransform();
            // Two parents up from the camera anchor is the mount that the camera catch-up code
            // turns.
            m_dragonCameraMountTransform = m_skyPlayer.GetDragonCameraAnchorTransform().parent.parent;
            InitializeStates<States>();
            currentState = States.None;
            m_isReady = false;
        }

        /// <summary>
        /// Resolves the input manager and hashes animator parameter names once, so per-frame calls
        /// use integer IDs.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            m_inputManager = DragonGlobalAccessor.DragonInputManager;

            // Shifting gives a layer mask bit, unlike the plain layer indices stored at the end of
            // Start.
            m_skyHubBlockerLayer = 1 << LayerMask.NameToLayer("SkyHub Blocker");

            m_animatorBoostingID = Animator.StringToHash("Boosting");
            m_animatorClimbingID = Animator.StringToHash("Climbing");
            m_animatorClimbingRateID = Animator.StringToHash("ClimbingRate");
            m_animatorDivingID = Animator.StringToHash("Diving");

            m_animatorSpeedID = Animator.StringToHash("Speed");
            m_animatorDirectionXID = Animator.StringToHash("DirectionX");

            m_animatorBrakingID = Animator.StringToHash("Braking");

            m_animatorIsHoveringID = Animator.StringToHash("IsHovering");

            m_animatorMapReading = Animator.StringToHash("MapReading");

            m_animatorRollingID = Animator.StringToHash("IsRolling");

            m_animatorNeedsToReturnID = Animator.StringToHash("NeedsToReturn");

            m_animatorLandID = Animator.StringToHash("Land");

            m_animatorStateSpawningID = Animator.StringToHash("Spawning");
            m_animatorIsWeakID = Animator.StringToHash("IsWeak");

            m_landingLayer = LayerMask.NameToLayer("Player Trigger");
            m_cloudsLayer = LayerMask.NameToLayer("Clouds");
            m_limitsLayer = LayerMask.NameToLayer("Geometry Blocker");
        }

        /// <summary>
        /// Prepares a flight: takes the flight camera, keeps only the current dragon stage, picks
        /// its animator, resets flight values, hides the sky hub HUD, creates the wing trails and
        /// applies the weak state.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            m_flightCamera = DragonGlobalAccessor.DragonCameraController.GetFlightCamera();

            var tIsTitanWing = DragonGlobalAccessor.PlayerProgress.GetCurrentDragonStage() == DragonStage.TitanWing;
            // The stage flag chooses the animator here and the trail anchors below.
            m_skyPlayer.DeactivateUnusedDragonStage(tIsTitanWing);
            m_dragonAnimator = tIsTitanWing ? m_dragonTitanwingAnimator : m_dragonBroadwingAnimator;

            ResetValues();

            if (DragonGlobalAccessor.DragonGameUIManager != null)
            {
                DragonGlobalAccessor.DragonGameUIManager.EnableSkyHubHUD(false);
            }

            // Each Initialize call creates two new trail instances.
            m_wingTrailRenderers = new TrailRenderer[2];
            m_wingTrailRenderers[0] = Instantiate(m_wingTrailPrefab).GetComponent<TrailRenderer>();
            m_wingTrailRenderers[1] = Instantiate(m_wingTrailPrefab).GetComponent<TrailRenderer>();
            m_wingTrailRenderers[0].transform.SetParent(tIsTitanWing ? m_wingTrailTitanwingLeft : m_wingTrailLeft);
            m_wingTrailRenderers[1].transform.SetParent(tIsTitanWing ? m_wingTrailTitanwingRight : m_wingTrailRight);
            m_wingTrailRenderers[0].transform.localPosition = m_wingTrailLeftOffset;
            m_wingTrailRenderers[1].transform.localPosition = m_wingTrailRightOffset;

            // The weak state is read once here and also sent to the chosen animator.
            m_isWeak = DragonGlobalAccessor.PlayerProgress.GetDragonFlightWeakState();
            m_dragonAnimator.SetBool(m_animatorIsWeakID, m_isWeak);
        }

        /// <summary>
        /// Starts the flight sound at zero speed and leaning with the current height, enters
        /// Spawning and plays the spawning animation state. The EndSpawningAnim animation event
        /// then moves Spawning on to Flying.
        /// </summary>
        public void StartSpawning()
        {
            m_skyPlayer.PlayFlightSoundWithInitialParams(0f, GetHeightValue(), 0f);
            currentState = States.Spawning;
            m_dragonAnimator.Play(m_animatorStateSpawningID);
            m_isReady = true;
        }

        /// <summary>
        /// Clears per-flight state; Initialize and cutscene placement both call it. Clearing
        /// m_landColliders and its timer releases any frozen movement.
        /// </summary>
        private void ResetValues()
        {
            m_incrementalInputVector = Vector2.zero;

            m_isRecovering = false;

            m_isDiving = false;
            m_wasDiving = false;
            m_isClimbing = false;

            m_fastTurningModifier = 1f;

            m_frontSpeed = 0f;
            m_verticalSpeed = 0f;

            m_targetSpeedX = 0f;
            m_targetSpeedY = 0f;

            m_climbAngleAccumulator = -1f;
            m_leaning = 0f;

            m_insideCloudsCount = 0;

            m_interactionCurrentCooldownTime = 0f;

            m_rollingCurrentTime = 0f;
            m_rollingMovementCurrentTime = 0f;
            m_rollingDirection = 0f;
            m_currentDragonLandingArea = null;
            m_finalDragonLandingArea = null;

            m_isOutsideLimit = false;

            m_hardTurningTime = 0f;

            // Emptying the list here also ends the forced braking and push-away in Flying.
            m_landColliders.Clear();
            m_timeSincestartingColliding = 0f;
        }

        protected void Update()
        {
            // A target frame rate of -1 means uncapped. In that case vsync and 60 fps are forced
            // for flight and flagged for restoring in OnDisable.
            if (Application.targetFrameRate == -1)
            {
                QualitySettings.vSyncCount = 1;
                Application.targetFrameRate = 60;
                m_hasChangedVSync = true;
            }

            SMUpdate();

            // Cancel inside the map states drops the request, which lets the else-if below start
            // the return to Flying.
            if ((IsInMapStates()) && m_inputManager.cancelWasPressed)
            {
                m_needsToShowMap = false;
            }

            // A map request only takes effect from Flying. The capsule is disabled, so it raises
            // no trigger events while the map is open.
            if (m_needsToShowMap && ((States)currentState) == States.Flying)
            {
                currentState = States.StoppingForMap;
                m_playerCollider.enabled = false;
                m_skyPlayer.IsShowingMap = true;
            }
            else if (m_returnToFlightAfterMapCoroutine == null && !m_needsToShowMap && IsInMapStates())
            {
                // The null handle keeps this to one run at a time. It is started on the DragonGame
                // object, so it belongs to that object rather than to this component.
                m_returnToFlightAfterMapCoroutine = DragonGlobalAccessor.DragonGame.StartCoroutine(DelayedMarkAsNotInMap());
            }
        }

        /// <summary>
        /// True only in MapReading or StoppingForMap; the null check covers the case where no state
        /// has been set yet.
        /// </summary>
        private bool IsInMapStates()
        {
            return (currentState != null && (((States)currentState) == States.MapReading || ((States)currentState) == States.StoppingForMap));
        }

        /// <summary>
        /// Waits until the state is MapReading and the map reports idle, so a cancel during
        /// StoppingForMap waits for the stop to finish. It then consumes the idle flag, returns to
        /// Flying and, one unscaled second later, clears IsShowingMap and its own handle.
        /// </summary>
        private System.Collections.IEnumerator DelayedMarkAsNotInMap()
        {
            while ((((States)currentState) != States.MapReading || !m_skyPlayer.IsMapIdle))
            {
                yield return null;
            }
            m_skyPlayer.IsMapIdle = false;
            currentState = States.Flying;
            // WaitForSecondsRealtime ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(1f);
            m_skyPlayer.IsShowingMap = false;
            m_returnToFlightAfterMapCoroutine = null;
        }

        #endregion

        #region Spawning State Behaviour
        /// <summary>
        /// Refreshes the camera's follow targets before switching it to the spawning setup.
        /// </summary>
        private void Spawning_EnterState()
        {
            m_flightCamera.UpdateFollowAndLookAts();
            m_flightCamera.SetCameraState(States.Spawning);
        }

        private void Spawning_Update()
        {

        }

        /// <summary>
        /// Leaving Spawning counts toward the LetsGoFly achievement.
        /// </summary>
        private void Spawning_ExitState()
        {
            DragonGlobalAccessor.DragonGame.m_AchievementManager.AchievementUpdate(DragonAchievementType.LetsGoFly);
        }
        #endregion //Spawning State

        #region Flying State Behaviour

        /// <summary>
        /// Resets recovery and the boost animation point, re-enables sky hub input, camera and
        /// capsule, and shows the landing HUD again if the player is still inside a landing area.
        /// </summary>
        private void Flying_EnterState()
        {
            m_isRecovering = false;
            m_currentAnimationBoostCurvePoint = 0f;
            m_inputManager.ForceEnableInputSkyHub();
            m_flightCamera.SetCameraState(States.Flying);
            m_playerCollider.enabled = true;
            EnableHUD();
        }

        /// <summary>
        /// Without enabled input there is no ProcessFlyingStateDragon call this frame, so the
        /// dragon stays still; only the height limit check below still runs.
        /// </summary>
        private void Flying_Update()
        {

            if (m_inputManager.inputEnabled)
            {
                // Weak dragons cannot roll, and their cooldown does not count down.
                if (!m_isWeak)
                {
                    if (m_interactionCurrentCooldownTime > 0f)
                    {
                        m_interactionCurrentCooldownTime -= Time.deltaTime;
                    }

                    if (m_interactionCurrentCooldownTime <= 0f)
                    {
                        // A roll needs glide speed, and either a centred stick or a stick pushed
                        // to the same side as the roll. With stick x = 0.5, a right roll is
                        // accepted and a left roll is not.
                        if (m_inputManager.rollLeftWasPressed || m_inputManager.rollRightWasPressed)
                        {
                            if (m_frontSpeed >= minSpeed)
                            {
                                if (m_inputManager.inDeadZone || (m_inputManager.rollLeftWasPressed && m_inputManager.move.x < 0f) || (m_inputManager.rollRightWasPressed && m_inputManager.move.x > 0f))
                                {
                                    m_interactionCurrentCooldownTime = m_interactionCooldownTime;

                                    // Both timers start at the full roll time. The angle timer
                                    // always runs; the movement timer only runs while no land
                                    // colliders are touched.
                                    m_rollingCurrentTime = m_rollingTime;
                                    m_rollingMovementCurrentTime = m_rollingTime;
                                    // The roll starts from the body's current z angle and sweeps
                                    // to 360, so a body already at 0 turns one full circle.
                                    m_rollAngleStarting = m_dragonBodyObjectTransform.localEulerAngles.z;
                                    if (m_inputManager.rollLeftWasPressed)
                                    {
                                        m_rollingDirection = 1f;
                                    }
                                    else
                                    {
                                        m_rollingDirection = -1f;
                                    }
                                    // The offset points to the dragon's left for a left roll
                                    // (direction 1) and to its right for a right roll, scaled by
                                    // m_rollDisplacementDist.
                                    m_rollDisplacement = m_dragonObjectTransform.transform.right * -m_rollingDirection * m_rollDisplacementDist;
                                }
                            }
                        }
                    }
                }

                // Landing input only counts inside a landing trigger. The safe-area button is
                // checked first, so the dungeon button is only considered when the safe area is
                // unavailable or its button wasn't pressed.
                if (m_currentDragonLandingArea != null)
                {
                    if (m_currentDragonLandingArea.IsSafeAreaAvailable() && m_inputManager.landDragonSafeAreaWasPressed)
                    {
                        // Hold ID 32 is for the safe area and 33 for the dungeon. Only when
                        // registration returns true is the area stored and
                        // OnButtonPressHoldCompleteHandler registered to receive the finished
                        // hold.
                        if (m_inputManager.RegisterForButtonHold(32))
                        {
                            m_finalDragonLandingArea = m_currentDragonLandingArea;
                            m_inputManager.RegisterForDelegates(OnButtonPressHoldCompleteHandler);
                            Debug.Log("Press land safe area");
                        }
                    }
                    else if (m_currentDragonLandingArea.IsDungeonBossAvailable() && m_inputManager.landDragonDungeonWasPressed)
                    {
                        if (m_inputManager.RegisterForButtonHold(33))
                        {
                            m_finalDragonLandingArea = m_currentDragonLandingArea;
                            m_inputManager.RegisterForDelegates(OnButtonPressHoldCompleteHandler);
                            Debug.Log("Press land dungeon area");
                        }
                    }
                }

                Vector2 tMovementValue = m_inputManager.move;
                bool tSlowPressed = m_inputManager.slowDownPressed;
                bool tSlowWasPressed = m_inputManager.slowDownWasPressed;
                bool tBoostPressed = m_inputManager.boostPressed;
                bool tBoostWasPressed = m_inputManager.boostWasPressed;
                bool tInputIsInDeadZone = m_inputManager.inDeadZone;

                // Touching land colliders forces braking, cancels boost and caps speed at the
                // hover limit.
                if (m_landColliders.Count > 0)
                {
                    tSlowPressed = true;
                    tBoostPressed = false;
                    tBoostWasPressed = false;
                    m_frontSpeed = m_frontSpeed > m_speedLimitToHover ? m_speedLimitToHover : m_frontSpeed;
                }

                // Boost rumble only runs while boosting above glide speed; on any other frame it
                // is stopped.
                if (tBoostPressed && m_frontSpeed > minSpeed)
                {
                    m_inputManager.StartSkyHubBoostVibration();
                }
                else
                {
                    m_inputManager.StopSkyHubBoostRumble();
                }

                bool tHardTurning = false;

                //Decide how to manage the dragon in this state based on our input manager parameters
                ProcessFlyingStateDragon(tMovementValue,
                    tInputIsInDeadZone,
                    tSlowWasPressed,
                    tSlowPressed,
                    false,
                    tBoostWasPressed,
                    tBoostPressed,
                    false,
                    false,
                    tHardTurning);

                // The gesture timer runs only with the stick centred at glide speed or more.
                if (tInputIsInDeadZone && m_frontSpeed >= minSpeed)
                {
                    m_humanGestureController.StartGestureTime(m_isWeak);
                }
                else
                {
                    m_humanGestureController.ResetGestureTimer();
                }

                // The push-away runs only while hovering, which the forced braking above reaches
                // once speed falls under the hover limit.
                if (m_landColliders.Count > 0 && m_isHovering)
                {
                    MovePlayerAwayFromColliders();
                }

                // The return camera is on while hovering or with the stick released.
                m_flightCamera.SetReturnCameraActive(m_isHovering || tInputIsInDeadZone);
            }

            // Checked on every Flying frame, with or without input: reaching m_maxHeight starts
            // the return.
            if (transform.position.y >= m_maxHeight)
            {
                currentState = States.ReturningToSafeArea;
            }
        }

        /// <summary>
        /// Leaving Flying stops the clouds effect, boost rumble and gesture timer and hides the
        /// HUD; the cloud counter itself is not changed.
        /// </summary>
        private void Flying_ExitState()
        {
            m_skyPlayer.StopCloudsVFX();
            m_inputManager.StopSkyHubBoostRumble();
            m_humanGestureController.ResetGestureTimer();

            DragonGlobalAccessor.DragonGameUIManager.HideSkyHubHUD();
        }

        /// <summary>
        /// Runs one frame of flight for any state. isBrakingPressed or isMapShowing brakes;
        /// isBrakingForEvent halves the brake time and, with isInCutscene, forces hovering;
        /// isMapShowing zeroes speed and cancels rolls; isInCutscene replaces curve-driven speed
        /// with fixed values and keeps hovering off unless braking for an event. Steps run in
        /// order: roll, input smoothing, speed and forward move, model pitch and yaw, root turn,
        /// leaning and camera catch-up, vertical move, sea floor, trails, camera mount, camera
        /// distance, then animator and sound parameters.
        /// </summary>
        private void ProcessFlyingStateDragon(Vector2 move, bool isInDeadZone, bool wasBrakingPressed, bool isBrakingPressed, bool isBrakingForEvent, bool wasBoostPressed, bool isBoostPressed, bool isMapShowing, bool isInCutscene, bool isHardManeuvering = false)
        {
            // Opening the map ends any roll at once and levels the body.
            if (isMapShowing)
            {
                m_rollingDirection = 0f;
                m_dragonBodyObjectTransform.localRotation = Quaternion.identity;
                m_rollingCurrentTime = 0f;
                m_rollingMovementCurrentTime = 0f;
            }

            if (m_rollingDirection != 0f)
            {
                // A roll whose timer has run out levels the body and clears the roll state.
                if (m_rollingCurrentTime <= 0f)
                {
                    m_dragonBodyObjectTransform.localRotation = Quaternion.identity;
                    m_rollingDirection = 0f;
                    m_rollingMovementCurrentTime = 0f;
                }
                else
                {
                    // Progress runs from 0 to 1; for example, 0.2 s into a 0.8 s roll gives (0.8 -
                    // 0.6) / 0.8 = 0.25.
                    float tPercentTime = (m_rollingTime - m_rollingCurrentTime) / m_rollingTime;
                    m_rollAngle = Mathf.Lerp(m_rollAngleStarting, 360f, m_rollAngleAnimationCurve.Evaluate(tPercentTime));
                    m_rollingCurrentTime -= Time.deltaTime;
                    // While land colliders are touched, the roll timer still runs but the body
                    // neither rotates nor moves.
                    if (m_landColliders.Count == 0)
                    {
                        float tMovementPercentTime = (m_rollingTime - m_rollingMovementCurrentTime) / m_rollingTime;
                        m_dragonBodyObjectTransform.localRotation = Quaternion.Euler(0f, 0f, m_rollAngle * m_rollingDirection);
                        // Each frame adds a share of the roll offset: all of it while the curve
                        // reads 0, and none once it reads 1.
                        Vector3 tTotalMovementThisFrame = Vector3.Lerp(m_rollDisplacement, Vector3.zero, m_rollDisplacementAnimationCurve.Evaluate(tMovementPercentTime));
                        transform.localPosition += tTotalMovementThisFrame;
                        m_rollingMovementCurrentTime -= Time.deltaTime;
                    }
                }
            }

            // At 60 fps the factor is 7 / 60 ≈ 0.117, so a stick jump from 0 to 1 gives about
            // 0.117 after the first frame and about 0.22 after the second.
            float tStepLeaning = turningSpeed * Time.deltaTime;
            m_incrementalInputVector = Vector2.Lerp(m_incrementalInputVector, move, tStepLeaning);
            // Stick y is negated, so pushing the stick up lowers tVertical and raises pitch, which
            // this code treats as nose down.
            float tVertical = -m_incrementalInputVector.y;
            // Frame scale for rotation and movement steps: deltaTime times 20, about 0.333 at 60
            // fps.
            float tDeltaTimeTimes60 = Time.deltaTime * 20;

            // Braking only drives the leveling branch and the brake sound while the dragon is
            // still above the hover limit.
            bool brakingOrMaping = (isBrakingPressed || isMapShowing) && m_frontSpeed >= m_speedLimitToHover;
            // Hovering means below the hover limit and not taking off. Boosting counts as taking
            // off unless braking or touching land: at speed 0.5 with only boost held, the dragon
            // is not hovering.
            m_isHovering = (!isInCutscene && (m_frontSpeed < m_speedLimitToHover && (!isBoostPressed || isBrakingPressed || m_landColliders.Count > 0)));

            // Braking near a cutscene destination shows as hovering and braking.
            if (isInCutscene && isBrakingForEvent)
            {
                m_isHovering = true;
                brakingOrMaping = true;
            }

            AnimationCurve tActualCurve;
            float tCurvePointToUse = 0f;

            float lYouWantLessDividingValue = m_accelerationAttenuation;

            // Speed branches in priority order: braking or map, boost (not while diving), easing
            // back to glide at or above minSpeed, easing to a stop above the hover limit, then a
            // hard stop.
            if (isBrakingPressed || isMapShowing)
            {
                m_targetSpeedX = 0f;

                m_currentBoostTime = 0f;
                m_currentReturnToGlideTime = 0f;
                m_currentReturnToStopTime = 0f;

                // Braking first drops any speed above glide at once, for example from 7 to 4.5,
                // then eases toward 0.
                if (m_frontSpeed > minSpeed)
                {
                    m_frontSpeed = minSpeed;
                }

                tCurvePointToUse = m_currentBrakeTime;
                // One second of braking adds 1 / m_maxSpeedToStopTime to the curve input, or twice
                // that when braking for an event.
                m_currentBrakeTime += Time.deltaTime / (isBrakingForEvent ? m_maxSpeedToStopTime / 2 : m_maxSpeedToStopTime);
                tActualCurve = m_brakingDeaccelerationCurve;
            }
            else if (isBoostPressed && !m_isDiving)
            {
                // Boost is ignored while diving, so a dive falls through to one of the branches
                // below.
                m_targetSpeedX = m_isWeak ? minSpeed : maxSpeed;

                m_currentReturnToGlideTime = 0f;
                m_currentBrakeTime = 0f;
                m_currentReturnToStopTime = 0f;

                tCurvePointToUse = m_currentBoostTime;
                // With m_stopToMaxSpeedTime = 5, the curve input gains 0.2 per second of boost.
                m_currentBoostTime += Time.deltaTime / m_stopToMaxSpeedTime;
                tActualCurve = m_boostingAccelerationCurve;
            }
            else if (m_frontSpeed >= minSpeed)
            {
                // At or above glide speed without boost or brake, speed eases back to minSpeed
                // along the boost-to-glide curve.
                m_targetSpeedX = minSpeed;

                m_currentBrakeTime = 0f;
                m_currentBoostTime = 0f;
                m_currentReturnToStopTime = 0f;

                tCurvePointToUse = m_currentReturnToGlideTime;
                m_currentReturnToGlideTime += Time.deltaTime / m_boostToGlideTime;
                tActualCurve = m_boostingToGlidingDeaccelerationCurve;
            }
            else if (m_frontSpeed > m_speedLimitToHover)
            {
                // Between the hover limit and glide speed, speed eases toward 0 along the
                // return-to-stop curve.
                m_currentReturnToGlideTime = 0f;
                m_currentBrakeTime = 0f;
                m_currentBoostTime = 0f;

                m_targetSpeedX = 0f;

                tCurvePointToUse = m_currentReturnToStopTime;
                m_currentReturnToStopTime += Time.deltaTime / m_glideToStopTime;

                tActualCurve = m_returnToStopDeaccelerationCurve;
            }
            else
            {
                // At or below the hover limit, speed is set straight to 0 and every curve timer is
                // cleared.
                m_currentReturnToGlideTime = 0f;
                m_currentBrakeTime = 0f;
                m_currentBoostTime = 0f;

                m_targetSpeedX = 0f;
                m_currentReturnToStopTime = 0f;

                tCurvePointToUse = m_currentReturnToStopTime;
                tActualCurve = m_returnToStopDeaccelerationCurve;

                m_frontSpeed = 0f;
            }

            // Map reading holds speed at 0. In a cutscene, speed is fixed at 0 when braking for
            // the event and at 0.5 otherwise, with no curve.
            if (isMapShowing)
            {
                m_frontSpeed = 0f;
            }
            else
            {
                if (!isInCutscene)
                {
                    // For example, speed 4.5, target 7, curve value 1 and attenuation 0.02 give
                    // 4.5 + 2.5 * 0.02 = 4.55 this frame.
                    m_frontSpeed = Mathf.Lerp(m_frontSpeed, m_targetSpeedX, tActualCurve.Evaluate(tCurvePointToUse) * lYouWantLessDividingValue);
                }
                else
                {
                    if (isBrakingForEvent)
                    {
                        m_frontSpeed = 0f;
                    }
                    else
                    {
                        m_frontSpeed = 0.5f; // Not move that fast as the slow started is already doing it
                    }
                }
            }

            Vector3 tPostionBeforeDisplacement = transform.position;
            // Forward move along the model's forward: at 60 fps, speed 4.5 times the frame scale
            // 0.333 moves 1.5 units a frame. Touching land colliders stops this move.
            if (m_landColliders.Count == 0)
            {
                transform.position += m_dragonObjectTransform.forward * m_frontSpeed * tDeltaTimeTimes60;
            }

            Vector3 tEulerDisplacement = Vector3.zero;

            // m_isDiving still holds the previous frame's value here, since it is cleared and
            // recomputed below.
            if (m_isDiving)
            {
                m_currentDiveTime += Time.deltaTime;
            }

            // The rising edge of a dive plays the dive sound; SetAnimationAndSoundForState handles
            // the falling edge.
            if (!m_wasDiving && m_isDiving)
            {
                m_skyPlayer.PlayDivingSound();
                m_wasDiving = true;
            }

            // Only the steering branch below can set these again, so releasing the stick or
            // braking ends a dive and a climb.
            m_isDiving = false;
            m_isClimbing = false;
            m_isFastRotating = false;

            // With the stick released or while braking, the nose is leveled toward the horizontal,
            // leaning decays and the climb rate resets; this branch applies no angle limits.
            if (isInDeadZone || brakingOrMaping)
            {
                m_isFastRotating = true;

                // For example, 0.35 rad/s at 60 fps turns about 0.0058 radians (0.33 degrees) per
                // frame.
                float lSpeedToBackLookAt = m_releaseControlReturnSpeed * Time.deltaTime;
                Vector3 lDirectionToLook = m_dragonObjectTransform.forward;
                lDirectionToLook.y = 0;
                Vector3 lRotationToGo = Vector3.RotateTowards(m_dragonObjectTransform.forward, lDirectionToLook, lSpeedToBackLookAt, 0f);
                if (m_landColliders.Count == 0)
                {
                    m_dragonObjectTransform.rotation = Quaternion.LookRotation(lRotationToGo, transform.up);
                }
                tEulerDisplacement = m_dragonObjectTransform.localEulerAngles;

                // Wrapping to -180..180 lets the signed comparisons work; 350 becomes -10.
                tEulerDisplacement = WrapAngle(tEulerDisplacement);
                m_leaning = Mathf.Lerp(m_leaning, 0f, Time.deltaTime * 1f);
                m_climbAngleAccumulator = -1f;
            }
            else
            {
                // Active steering; leaning is blended from its value at the start of this frame.
                float tBasicStartingLeaning = m_leaning;

                tEulerDisplacement = m_dragonObjectTransform.localEulerAngles;

                tEulerDisplacement = WrapAngle(tEulerDisplacement);

                //In case we are processing this state and the Dragon is in mid dive (To regain control uding input manager)
                bool isSoftControlingDiving = false;

                //Check the height, our new rule because care about the position of the player
                if (transform.position.y < m_heightDivePreCut)
                {
                    // Below the pre-cut height, an active dive turns into a recovery.
                    if (m_isDiving)
                    {
                        m_isRecovering = true;
                    }
                    m_isDiving = false;
                    // Without pull-back input, and outside recovery, nose-down input is applied at
                    // a quarter rate. Pitch then eases toward 0, or toward climbUpAngle at half
                    // the frame scale while recovering.
                    if (tVertical <= 0f)
                    {
                        if (!m_isRecovering && tEulerDisplacement.x > -diveDownAngle / 4f)
                        {
                            tEulerDisplacement.x += (-tVertical / 4f) * tDeltaTimeTimes60;
                        }
                        tEulerDisplacement.x = Mathf.Lerp(tEulerDisplacement.x, m_isRecovering ? climbUpAngle : 0, m_isRecovering ? tDeltaTimeTimes60 / 2f : Time.deltaTime * 1f);
                    }
                    else
                    {
                        // Pull-back input keeps full pitch control even at low height.
                        isSoftControlingDiving = true;
                    }

                    // Recovery ends once pitch reaches 0 or more.
                    if (m_isRecovering && tEulerDisplacement.x >= 0f)
                    {
                        m_isRecovering = false;
                    }
                }
                else
                {
                    isSoftControlingDiving = true;
                }

                //We calculate the vertical rotation in case we are not recovering
                if (isSoftControlingDiving)
                {
                    // Nose-down input counts double: stick y = 1 at 60 fps adds 0.667 degrees a
                    // frame, while y = -1 removes 0.333.
                    tEulerDisplacement.x += tVertical >= 0f ? -tVertical * tDeltaTimeTimes60 : (-tVertical * 2f) * tDeltaTimeTimes60;
                }

                // For weak dragons, pitch is kept at or above -diveDownAngle.
                if (m_isWeak)
                {
                    m_isDiving = false;
                    if (tEulerDisplacement.x < -diveDownAngle)
                    {
                        tEulerDisplacement.x = -diveDownAngle;
                    }
                }

                //Calculate the leaning for the pivot model according to the incremental value
                tEulerDisplacement.y += m_incrementalInputVector.x * tDeltaTimeTimes60;

                // While in a cutscene or hovering, leaning decays three times faster than in the
                // released-stick branch.
                if (isInCutscene || m_isHovering)
                {
                    m_leaning = Mathf.Lerp(m_leaning, 0f, Time.deltaTime * 3f);
                }
                else
                {
                    // This is for multiplicating the effect while the player is doing a hard turn
                    float tTurnMultiplicator = 1f;
                    if (isHardManeuvering)
                    {
                        tTurnMultiplicator = Mathf.Lerp(m_hardTurningMultiplicator, 1f, m_hardTurningTime);
                        m_hardTurningTime += Time.deltaTime;
                        tTurnMultiplicator /= 2f;
                    }
                    else
                    {
                        m_hardTurningTime = 0f;
                    }

                    // The leaning target is stick x times maxPivotRotation, so x = 1 gives 45
                    // degrees, approached at deltaTime * 0.33 per frame.
                    m_leaning = Mathf.Lerp(tBasicStartingLeaning, m_incrementalInputVector.x * maxPivotRotation, Time.deltaTime * 0.33f);
                }

                // To climb or dive we have to have some minimum speed, but we as well as allow the player to do a "recovering" movement
                // When we are vertical and getting the joystick value up, the dragon wont climb (neighter dive) we know for sure this is the "recovering"
                if (m_frontSpeed >= minSpeed)
                {
                    //We only dive or climb when the speed is enough to move the rest of the dragon
                    if (tEulerDisplacement.x > diveDownAngle && tVertical < 0f)
                    {
                        // Diving needs pitch past diveDownAngle with nose-down input still held.
                        m_isDiving = true;
                    }

                    // Climbing needs pitch past -climbUpAngle with pull-back input; any frame at
                    // glide speed without a climb resets the climb rate to -1.
                    if (tEulerDisplacement.x < -climbUpAngle && tVertical > 0f)
                    {
                        m_isClimbing = true;
                    }
                    else
                    {
                        m_climbAngleAccumulator = -1f;
                    }
                }

                //When we roll to the left and its going back to the right, we want to smoothy change direction
                if ((m_incrementalInputVector.x < 0f && m_leaning < 0f) || (m_incrementalInputVector.x >= 0f && m_leaning >= 0f))
                {
                    // When stick x and leaning share a sign (zero counts as positive), the
                    // fast-turn modifier is refreshed to 1. A steady turn keeps it full, and a
                    // reversal lets it decay.
                    m_isFastRotating = true;
                    m_fastTurningModifier = 1f;
                }

                // Adds extra yaw and faster leaning while the modifier lasts. Lerp toward 0 by
                // deltaTime removes about 1.7% of it a frame at 60 fps, and it snaps to 0 below
                // Epsilon.
                if (m_fastTurningModifier > 0f)
                {
                    tEulerDisplacement.y += m_incrementalInputVector.x * m_fastTurningModifier * tDeltaTimeTimes60;
                    m_leaning = Mathf.Lerp(tBasicStartingLeaning, m_incrementalInputVector.x * maxPivotRotation, Time.deltaTime * 1.7f);
                    m_fastTurningModifier = Mathf.Lerp(m_fastTurningModifier, 0, Time.deltaTime);
                    if (m_fastTurningModifier < Mathf.Epsilon)
                    {
                        m_fastTurningModifier = 0f;
                    }
                }

                // Pitch uses the same scheme: input and pitch on the same side refresh
                // m_fastUpDownModifier to 1.
                if ((tVertical < 0f && tEulerDisplacement.x < 0f) || (tVertical >= 0f && tEulerDisplacement.x >= 0f))
                {
                    m_fastUpDownModifier = 1f;
                    m_isFastRotating = true;
                }

                if (m_fastUpDownModifier > 0f)
                {
                    tEulerDisplacement.x += tVertical >= 0f ? -tVertical * m_fastUpDownModifier * tDeltaTimeTimes60 : (-tVertical * 2f) * m_fastUpDownModifier * tDeltaTimeTimes60;
                    m_fastUpDownModifier = Mathf.Lerp(m_fastUpDownModifier, 0, Time.deltaTime);
                    if (m_fastUpDownModifier < Mathf.Epsilon)
                    {
                        m_fastUpDownModifier = 0f;
                    }
                }

                //Lets add max angles to the model rotation
                if (tEulerDisplacement.y < -maxSideRotation)
                {
                    tEulerDisplacement.y = -maxSideRotation;
                }
                else if (tEulerDisplacement.y > maxSideRotation)
                {
                    tEulerDisplacement.y = maxSideRotation;
                }

                // Pitch limits are -25 to 45 degrees with the defaults; yaw was limited just
                // above.
                if (tEulerDisplacement.x < -maxUpRotation)
                {
                    tEulerDisplacement.x = -maxUpRotation;
                }
                else if (tEulerDisplacement.x > maxDownRotation)
                {
                    tEulerDisplacement.x = maxDownRotation;
                }

                // UnwrapAngle turns negative angles back into their 0..360 form before they are
                // written.
                m_dragonObjectTransform.localEulerAngles = UnwrapAngle(tEulerDisplacement);
                if (m_landColliders.Count == 0)
                {
                    // The root turns by the smoothed stick x in degrees each frame, so 0.5 gives
                    // 30 degrees a second at 60 fps.
                    transform.Rotate(0f, m_incrementalInputVector.x, 0f);
                }
            }

            // The leveling branch doesn't turn the root, so this lets braking and map reading
            // still turn with stick x; MapReading zeroes stick y for this.
            if (brakingOrMaping || isMapShowing)
            {
                if (m_landColliders.Count == 0)
                {
                    transform.Rotate(0f, m_incrementalInputVector.x, 0f);
                }
            }

            //Add max rotation for the pivot
            if (m_leaning < -maxPivotRotation)
            {
                // Leaning limit. GetLeaning divides by maxPivotRotation, so this keeps the
                // animator value within -1..1.
                m_leaning = -maxPivotRotation;
            }
            else if (m_leaning > maxPivotRotation)
            {
                m_leaning = maxPivotRotation;
            }

            //Calculate the camera change according to the pivot rotation
            if (m_leaning < -20f || m_leaning > 20f)
            {
                // Leaning past 20 degrees either way builds camera catch-up by 0.2 times the frame
                // scale per frame, up to 1.
                m_fastCameraCatchUpModifier += 0.2f * tDeltaTimeTimes60;
                if (m_fastCameraCatchUpModifier >= 1f)
                {
                    m_fastCameraCatchUpModifier = 1f;
                }
            }

            float tCurrentCameraCatchUpSpeed = cameraCatchUpSpeed;

            // Diving or fast rotation builds it at half that rate.
            if (m_isDiving || m_isFastRotating)
            {
                m_fastCameraCatchUpModifier += 0.1f * tDeltaTimeTimes60;
                if (m_fastCameraCatchUpModifier >= 1f)
                {
                    m_fastCameraCatchUpModifier = 1f;
                }
            }

            if (m_fastCameraCatchUpModifier > 0f)
            {
                // For example, modifier 1 at 60 fps gives 0.5 + 2 * 1 * 0.333 ≈ 1.17 for this
                // frame's Slerp; the modifier then decays like the others.
                tCurrentCameraCatchUpSpeed += 2f * m_fastCameraCatchUpModifier * tDeltaTimeTimes60;
                m_fastCameraCatchUpModifier = Mathf.Lerp(m_fastCameraCatchUpModifier, 0, Time.deltaTime);
                if (m_fastCameraCatchUpModifier < Mathf.Epsilon)
                {
                    m_fastCameraCatchUpModifier = 0f;
                }
            }

            // Vertical motion needs speed above glide. Otherwise vertical speed is zeroed, so a
            // slow dragon keeps its height.
            if (m_frontSpeed > minSpeed)
            {
                float lYouWantLessDividingValue2 = 0.2f;

                // Pitch within ±10 degrees targets level flight and blends at 1.5; beyond that,
                // blending is slower at 0.2.
                if (tEulerDisplacement.x > 10f)
                {
                    // The nose-down target grows with pitch: 45 gives -8, and 22.5 gives 1 - 22.5
                    // / 45 = 0.5, so -4.
                    m_targetSpeedY = -downSpeed * (1f - (maxDownRotation - tEulerDisplacement.x) / maxDownRotation);
                }
                else if (tEulerDisplacement.x < -10f)
                {
                    // The nose-up target works the same way: -25 gives 1 - 0 / 25 = 1, so 3, and
                    // -12.5 gives 1.5.
                    m_targetSpeedY = upSpeed * (1f - (tEulerDisplacement.x + maxUpRotation) / maxUpRotation);
                }
                else
                {
                    lYouWantLessDividingValue2 = 1.5f;
                    m_targetSpeedY = 0f;
                }

                m_verticalSpeed = Mathf.Lerp(m_verticalSpeed, m_targetSpeedY, Time.deltaTime * lYouWantLessDividingValue2);

                Vector3 lTotalHeightFrame = transform.up * m_verticalSpeed * tDeltaTimeTimes60;

                // A step that would end under m_minHeight is divided by the larger of the vertical
                // speed and 2. When descending that is 2, so a -1 step becomes -0.5.
                if (transform.position.y + lTotalHeightFrame.y < m_minHeight)
                {
                    float lSafeHeightSpeedIncrement = Mathf.Max(m_verticalSpeed, 2f);
                    lTotalHeightFrame.y /= lSafeHeightSpeedIncrement;
                }
                // Touching land colliders blocks vertical moves too.
                if (m_landColliders.Count == 0)
                {
                    transform.position += lTotalHeightFrame;
                }
            }
            else
            {
                m_verticalSpeed = 0f;
            }

            // Below sea level the root is put back on it. Without pull-back input, the pitch value
            // used later in this call is leveled, while the model rotation written above stays as
            // it is.
            if (transform.position.y < m_seaLevelHeight)
            {
                Vector3 lDegradedPosition = transform.position;
                lDegradedPosition.y = m_seaLevelHeight;
                transform.position = lDegradedPosition;
                if (tVertical <= 0f)
                {
                    tEulerDisplacement.x = 0f;
                }
            }

            if (m_wingTrailRenderers != null)
            {
                for (int i = 0; i < m_wingTrailRenderers.Length; i++)
                {
                    // Trails show only at glide speed or more and not while diving.
                    m_wingTrailRenderers[i].enabled = !m_isDiving && m_frontSpeed >= minSpeed;
                }
            }

            if (m_oceanTrail != null)
            {
                // The ocean trail gets the height and whether glide speed is reached, and its
                // width follows the model yaw within ±maxSideRotation.
                m_oceanTrail.ActivateByHeightAndSpeed(transform.position.y, (m_frontSpeed >= minSpeed));
                m_oceanTrail.ChangeTrailWidth(tEulerDisplacement.y, maxSideRotation);
            }

            if (snapCameraX && snapCameraY)
            {
                m_dragonCameraMountTransform.rotation = m_dragonObjectTransform.rotation;
            }
            else if (snapCameraX)
            {
                // Yaw comes from the model; pitch and roll are kept from the mount.
                var tCameraRotation = tEulerDisplacement;
                tCameraRotation.x = m_dragonCameraMountTransform.localEulerAngles.x;
                tCameraRotation.z = m_dragonCameraMountTransform.localEulerAngles.z;
                m_dragonCameraMountTransform.localEulerAngles = UnwrapAngle(tCameraRotation);
            }
            else if (snapCameraY)
            {
                // Pitch comes from the model; yaw and roll are kept from the mount.
                var tCameraRotation = tEulerDisplacement;
                tCameraRotation.y = m_dragonCameraMountTransform.localEulerAngles.y;
                tCameraRotation.z = m_dragonCameraMountTransform.localEulerAngles.z;
                m_dragonCameraMountTransform.localEulerAngles = UnwrapAngle(tCameraRotation);
            }

            Transform tCameraLookAtTransform = m_skyPlayer.GetDragonLookAtTransform();

            // The per-frame fraction is deltaTime times the catch-up speed, so 0.5 at 60 fps turns
            // about 0.8% of the way.
            m_dragonCameraMountTransform.rotation = Quaternion.Slerp(m_dragonCameraMountTransform.rotation, tCameraLookAtTransform.rotation, Time.deltaTime * tCurrentCameraCatchUpSpeed);

            // Camera distance input. Above glide speed it is the fraction from minSpeed to
            // maxSpeed (5.75 gives 0.5); below it, how far the dragon has slowed from glide toward
            // a stop (2.25 gives 0.5).
            float speedCalculatedValue = (m_frontSpeed - minSpeed) / (maxSpeed - minSpeed);
            if (m_frontSpeed < minSpeed)
            {
                speedCalculatedValue = 1 - (m_frontSpeed / minSpeed);
            }
            else if (isBoostPressed)
            {
                speedCalculatedValue = (m_frontSpeed - minSpeed) / (maxSpeed - minSpeed);
            }

            m_flightCamera.UpdateCameraDistance(m_frontSpeed < minSpeed, isBoostPressed || m_isDiving, speedCalculatedValue);

            SetAnimationAndSoundForState(wasBrakingPressed, brakingOrMaping, m_isHovering, wasBoostPressed, isBoostPressed, isMapShowing);
        }

        #endregion //Flying State

        #region BrakingForLanding State Behaviour
        /// <summary>
        /// Runs one braking frame right away, with the stick released and event braking, so braking
        /// starts on the entry frame.
        /// </summary>
        private void BrakingForLanding_EnterState()
        {
            ProcessFlyingStateDragon(Vector3.zero, true, true, true, true, false, false, false, false);
        }

        /// <summary>
        /// Brakes at the event rate with zero stick each frame and moves to Landing once speed is
        /// under the hover limit.
        /// </summary>
        private void BrakingForLanding_Update()
        {
            ProcessFlyingStateDragon(Vector3.zero, false, true, true, true, false, false, false, false);

            if (m_frontSpeed < m_speedLimitToHover)
            {
                currentState = States.Landing;
            }
        }

        private void BrakingForLanding_ExitState()
        {

        }
        #endregion

        #region Landing State Behaviour

        /// <summary>
        /// Hides the HUD, plays the land sound, switches the camera, fires the Land trigger and
        /// raises the optional landing music event.
        /// </summary>
        private void Landing_EnterState()
        {
            DragonGlobalAccessor.DragonGameUIManager.HideSkyHubHUD();
            m_skyPlayer.PlayLandSound();
            m_flightCamera.SetCameraState(States.Landing);

            m_dragonAnimator.SetTrigger(m_animatorLandID);
            if (m_landMusicEvent != null)
            {
                m_landMusicEvent.TriggerEvent();
            }
        }

        private void Landing_Update()
        {
        }

        /// <summary>
        /// Runs on leaving Landing, for example when EndLandingAnim switches to Landed. It clears
        /// the trigger and lands in the stored final area, passing whether the hold action was 32;
        /// without an area it only logs an error.
        /// </summary>
        private void Landing_ExitState()
        {
            m_dragonAnimator.ResetTrigger(m_animatorLandID);

            if (m_finalDragonLandingArea != null)
            {
                m_finalDragonLandingArea.Land(m_landingAction == 32);
            }
            else
            {
                Debug.LogError("No landing area after landing animation");
            }
        }
        #endregion

        #region StoppingForMap State Behaviour

        /// <summary>
        /// Caps speed at the hover limit so the stop is short, hides the HUD and runs a first
        /// braking frame.
        /// </summary>
        private void StoppingForMap_EnterState()
        {
            m_frontSpeed = m_frontSpeed > m_speedLimitToHover ? m_speedLimitToHover : m_frontSpeed;
            DragonGlobalAccessor.DragonGameUIManager.HideSkyHubHUD(false);
            ProcessFlyingStateDragon(Vector3.zero, true, true, true, true, false, false, false, false);
        }

        private void StoppingForMap_Update()
        {
            Vector3 tCurrentEulerAngles = m_dragonObjectTransform.localEulerAngles;

            tCurrentEulerAngles = WrapAngle(tCurrentEulerAngles);
            // Pitch eases toward level at 20 * deltaTime, about a third of the way each frame at
            // 60 fps.
            tCurrentEulerAngles.x = Mathf.Lerp(tCurrentEulerAngles.x, 0f, Time.deltaTime * 20f);

            m_dragonObjectTransform.localEulerAngles = UnwrapAngle(tCurrentEulerAngles);

            ProcessFlyingStateDragon(Vector3.zero, true, true, true, true, false, false, false, false);

            // Map reading starts once the dragon is hovering and within 3 degrees of level; speed
            // and pitch are then set exactly to 0.
            if (m_isHovering && Mathf.Abs(tCurrentEulerAngles.x) < 3f)
            {
                m_frontSpeed = 0f;
                tCurrentEulerAngles.x = 0f;

                m_dragonObjectTransform.localEulerAngles = UnwrapAngle(tCurrentEulerAngles);
                currentState = States.MapReading;
            }
        }

        private void StoppingForMap_ExitState()
        {

        }

        #endregion //StoppingForMap State

        #region MapReading State Behaviour

        private void MapReading_EnterState()
        {
            m_flightCamera.SetCameraState(States.MapReading);
        }

        /// <summary>
        /// Only stick x is used, to turn the root. The map flag holds speed at 0, and the cutscene
        /// flag keeps hovering off.
        /// </summary>
        private void MapReading_Update()
        {
            var move = m_inputManager.move;
            move.y = 0.0f;
            m_frontSpeed = 0f;
            ProcessFlyingStateDragon(move, true, false, false, false, false, false, true, true, false);
        }

        private void MapReading_ExitState()
        {
            EnableHUD();
        }

        #endregion //MapReading State

        #region ReturnToSafeArea State Behaviour
        private void ReturningToSafeArea_EnterState()
        {
            m_flightCamera.SetCameraState(States.ReturningToSafeArea);
        }

        /// <summary>
        /// With the defaults, the band is 110..990 and the switch height is 440, half the band's
        /// width. At or below it, the dragon returns to Flying if its raw 0..360 pitch exceeds 70
        /// and it lies within 110..m_maxHeight; otherwise stick y is forced to -1. At or above it,
        /// lying within 110..m_maxHeight returns to Flying; otherwise stick y is forced to 1, which
        /// pitches the nose down.
        /// </summary>
        private void ReturningToSafeArea_Update()
        {
            Vector2 tMovementValue = m_inputManager.move;

            Vector3 tCurrentPosition = transform.position;
            float tMapLimitMinRangeValue = m_minHeight + m_heightReturnExtra;
            float tMapLimitMaxRangeValue = m_maxHeight - m_heightReturnExtra;
            float tMapHalfValue = (tMapLimitMaxRangeValue - tMapLimitMinRangeValue) / 2;

            if (tCurrentPosition.y <= tMapHalfValue)
            {
                if (m_dragonObjectTransform.localEulerAngles.x > 70 && tCurrentPosition.y >= tMapLimitMinRangeValue && tCurrentPosition.y <= m_maxHeight)
                {
                    currentState = States.Flying;
                    return;
                }
                else
                {
                    tMovementValue.y = -1f;
                }
            }
            if (tCurrentPosition.y >= tMapHalfValue)
            {
                if (tCurrentPosition.y >= tMapLimitMinRangeValue && tCurrentPosition.y <= m_maxHeight)
                {
                    currentState = States.Flying;
                    return;
                }
                else
                {
                    tMovementValue.y = 1f;
                }
            }

            // Boost is held until glide speed is reached, since vertical movement needs more than
            // glide speed.
            bool tBoost = m_frontSpeed < minSpeed;

            ProcessFlyingStateDragon(tMovementValue, false, false, false, false, false, tBoost, false, false, false);
        }

        private void ReturningToSafeArea_ExitState()
        {

        }
        #endregion //ReturnToSafeArea State

        #region ReturningToSafeAreaLimits State Behaviour

        /// <summary>
        /// Fires NeedsToReturn, switches the camera, clears the done flag and the cooldown, and
        /// sets speed just under glide speed, 4.4 with the defaults.
        /// </summary>
        private void ReturningToSafeAreaLimits_EnterState()
        {
            m_dragonAnimator.SetTrigger(m_animatorNeedsToReturnID);
            m_flightCamera.SetCameraState(States.ReturningToSafeAreaLimits);
            m_returnAnimationDone = false;

            m_interactionCurrentCooldownTime = 0f;

            // Below glide speed, vertical movement and trails stay off during the push back.
            m_frontSpeed = minSpeed - 0.1f;
            m_cameraReturnAnim = false;
        }

        /// <summary>
        /// Leaves once StopReturningToSafeArea has marked the return done and the limit trigger has
        /// been left.
        /// </summary>
        private void ReturningToSafeAreaLimits_Update()
        {
            if (m_returnAnimationDone && !m_isOutsideLimit)
            {
                currentState = States.Flying;
                m_skyPlayer.GetDragonReturnCameraTransform().localRotation = Quaternion.identity;
            }
            else
            {
                m_frontSpeed = minSpeed - 0.1f;

                ProcessFlyingStateDragon(Vector3.zero, true, false, false, false, false, false, false, false);

                // Each frame pushes the root half a unit horizontally toward the world origin,
                // independent of frame time.
                Vector3 lPointToCenter = -transform.position;
                lPointToCenter.y = 0f;
                lPointToCenter = Vector3.Normalize(lPointToCenter);

                transform.position += lPointToCenter / 2;

                // Once StartReturnCameraRotation has started it, this swings the return camera
                // from its rest rotation to facing backward over the given time, then holds it
                // there.
                if (m_cameraReturnAnim)
                {
                    Transform tCamera = m_skyPlayer.GetDragonReturnCameraTransform();
                    if (m_cameraReturnCurrentAnimTime < m_cameraReturnAnimTime)
                    {
                        tCamera.localRotation = Quaternion.Slerp(Quaternion.identity, Quaternion.LookRotation(-Vector3.forward, Vector3.up), m_cameraReturnCurrentAnimTime / m_cameraReturnAnimTime);
                        m_cameraReturnCurrentAnimTime += Time.deltaTime;
                    }
                    else
                    {
                        tCamera.localRotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the cooldown, clears the trigger and puts the return camera back at rest.
        /// </summary>
        private void ReturningToSafeAreaLimits_ExitState()
        {
            m_interactionCurrentCooldownTime = 0f;
            m_dragonAnimator.ResetTrigger(m_animatorNeedsToReturnID);
            m_skyPlayer.GetDragonReturnCameraTransform().localRotation = Quaternion.identity;
        }

        #endregion //ReturningToSafeAreaLimits State

        #region Cutscene State Behaviour

        /// <summary>
        /// Goes straight on to Cutscene.
        /// </summary>
        private void EnteringCutscene_EnterState()
        {
            currentState = States.Cutscene;
        }

        private void EnteringCutscene_Update()
        {
            Vector2 tMovementValue = Vector2.zero;
            ProcessFlyingStateDragon(tMovementValue, true, false, false, false, false, false, false, false);
        }

        private void EnteringCutscene_ExitState()
        {

        }

        /// <summary>
        /// Switches the camera to its cutscene setup and enables sky hub input.
        /// </summary>
        private void Cutscene_EnterState()
        {
            m_flightCamera.SetCameraState(States.Cutscene);
            m_inputManager.ForceEnableInputSkyHub();
        }

        private Vector3 m_cutsceneDestination;

        /// <summary>
        /// Steers toward m_cutsceneDestination by pointing the model at it, and brakes as a
        /// cutscene event once within 20 units.
        /// </summary>
        private void Cutscene_Update()
        {
            Vector2 tMovementValue = Vector2.zero;

            bool tSlowPressed = false;

            if (Vector3.Distance(transform.position, m_cutsceneDestination) < 20f)
            {
                tSlowPressed = true;
            }
            else
            {
                m_dragonObjectTransform.forward = (m_cutsceneDestination - transform.position).normalized;
            }

            // With the cutscene flag set, speed is fixed at 0.5 while travelling and at 0 once
            // braking.
            ProcessFlyingStateDragon(tMovementValue, false, false, tSlowPressed, tSlowPressed, false, false, false, true, false);
        }

        private void Cutscene_ExitState()
        {

        }

        /// <summary>
        /// After one unscaled second the coroutine returns to Flying, unless a dialogue is running.
        /// </summary>
        private void ExitingCutscene_EnterState()
        {
            DragonGlobalAccessor.DragonGame.StartCoroutine(DelayedReturnToFlightModeFromCutsceneEnd());
        }

        /// <summary>
        /// Holds boost with the stick released while waiting, so speed climbs along the boost
        /// curve.
        /// </summary>
        private void ExitingCutscene_Update()
        {
            Vector2 tMovementValue = Vector2.zero;
            ProcessFlyingStateDragon(tMovementValue, true, false, false, false, false, true, false, false, false);
        }

        private void ExitingCutscene_ExitState()
        {

        }

        /// <summary>
        /// One-shot handler: it detaches itself from the idle event before switching to Cutscene.
        /// </summary>
        private void EnteringCutsceneTransitionReady(TransitionProfile profile)
        {
            TransitionLibrary.OnTransitionShouldIdle -= EnteringCutsceneTransitionReady;
            currentState = States.Cutscene;
        }

        public void StartCutsceneMode()
        {
            currentState = States.EnteringCutscene;
        }

        private void ExitingCutsceneTransitionReady(TransitionProfile profile)
        {
            TransitionLibrary.OnTransitionShouldIdle -= ExitingCutsceneTransitionReady;
            DragonGlobalAccessor.DragonGame.StartCoroutine(DelayedReturnToFlightModeFromCutsceneEnd());
        }

        /// <summary>
        /// If a dialogue is still running, the state is left as it is; otherwise Flying resumes, at
        /// glide speed for dragons that are not weak.
        /// </summary>
        private System.Collections.IEnumerator DelayedReturnToFlightModeFromCutsceneEnd()
        {
            yield return new WaitForSecondsRealtime(1f);
            if (!Singleton<DialogueExecutor>.Instance.Executing)
            {
                currentState = States.Flying;
                if (!m_isWeak)
                {
                    m_frontSpeed = minSpeed;
                }
            }
        }

        public void ReturnToFlightModeFromCutscene()
        {
            currentState = States.ExitingCutscene;
        }

        /// <summary>
        /// Resets flight values, places the root at the start with no rotation and faces it toward
        /// destination. When not moving, the destination becomes the start itself, so
        /// Cutscene_Update finds it within 20 units and brakes at once.
        /// </summary>
        public void CutsceneMoveToStartingPositionAndCalculateDestination(Transform startingPos, Transform destination, bool isMoving)
        {
            ResetValues();
            transform.position = startingPos.position;
            transform.localRotation = Quaternion.identity;
            if (isMoving)
            {
                m_cutsceneDestination = destination.position;
            }
            else
            {
                m_cutsceneDestination = startingPos.position;
            }

            m_dragonObjectTransform.localRotation = Quaternion.identity;

            Vector3 tForward = destination.position - transform.position;
            transform.forward = tForward.normalized;
        }

        /// <summary>
        /// Enters Landing directly. The area and action are only read when Landing ends; inSafeArea
        /// becomes action 32, otherwise 33.
        /// </summary>
        public void LandFromCutscene(DragonLandingManager landingArea, bool inSafeArea)
        {
            currentState = States.Landing;
            m_finalDragonLandingArea = landingArea;
            m_landingAction = inSafeArea ? 32 : 33;
        }
        #endregion //Cutscene State

        #region Animation Events
        /// <summary>
        /// Animation event; it only acts in Spawning.
        /// </summary>
        public void EndSpawningAnim()
        {
            if (((States)currentState) == States.Spawning)
            {
                currentState = States.Flying;
            }
        }

        /// <summary>
        /// Animation event; switching to Landed ends Landing.
        /// </summary>
        public void EndLandingAnim()
        {
            currentState = States.Landed;
        }
        #endregion //Animation Events

        #region Public Methods

        /// <summary>
        /// Zeroes both speeds without changing state.
        /// </summary>
        public void StopDragon()
        {
            m_frontSpeed = 0f;
            m_verticalSpeed = 0f;
        }

        /// <summary>
        /// Ends the limit return: faces the root toward the world origin (unless touching land),
        /// restarts at glide speed with cleared input, and runs one released-stick frame. It then
        /// marks the return done, stops the camera swing and advances the dragon animator by one
        /// frame's time right away.
        /// </summary>
        public void StopReturningToSafeArea()
        {
            // We need to make sure the dragon returns that dot angle so it doesnt go to the out of the map.
            Vector3 lPointToCenter = -transform.position;
            lPointToCenter.y = 0f;
            lPointToCenter = Vector3.Normalize(lPointToCenter);

            if (m_landColliders.Count == 0)
            {
                transform.rotation = Quaternion.LookRotation(lPointToCenter, transform.up);
            }

            m_frontSpeed = minSpeed;

            m_incrementalInputVector = Vector2.zero;
            ProcessFlyingStateDragon(m_incrementalInputVector, true, false, false, false, false, false, false, false, false);

            m_returnAnimationDone = true;
            m_cameraReturnAnim = false;

            m_skyPlayer.GetDragonReturnCameraTransform().localRotation = Quaternion.identity;

            m_dragonAnimator.Update(Time.deltaTime);
        }

        /// <summary>
        /// remainingTime is the swing length in seconds; ReturningToSafeAreaLimits_Update plays the
        /// swing.
        /// </summary>
        public void StartReturnCameraRotation(float remainingTime)
        {
            m_cameraReturnAnimTime = remainingTime;
            m_cameraReturnCurrentAnimTime = 0f;
            m_cameraReturnAnim = true;
        }

        #endregion //Public Methods

        #region Private Methods

        /// <summary>
        /// Pushes flight values into the sounds and into both animators. boostPressed is the press
        /// edge and boostHolded the held state.
        /// </summary>
        private void SetAnimationAndSoundForState(bool wasBraking, bool isBraking, bool isHovering, bool boostPressed, bool boostHolded, bool isMapShowing)
        {
            float lSpeedPercent;

            // Share of speed above the hover limit: 4.5 with the defaults gives (4.5 - 1) / (7 -
            // 1) ≈ 0.58.
            if (m_frontSpeed <= m_speedLimitToHover)
            {
                lSpeedPercent = 0;
            }
            else
            {
                lSpeedPercent = (m_frontSpeed - m_speedLimitToHover) / (maxSpeed - m_speedLimitToHover);
            }

            // A fresh boost press restarts the animation boost point and plays the boost sound.
            if (boostPressed)
            {
                m_currentAnimationBoostCurvePoint = 0f;
                m_skyPlayer.PlayBoostSound();
            }

            //We use this value to control animations 
            float lVelocity = GetVelocity();
            //We use this value to set rotations on animation blend trees used in the controller
            float lLeaning = GetLeaning();

            // While climbing, the climb rate drifts from -1 toward 0 at 0.2 * deltaTime.
            if (m_isClimbing)
            {
                //Depreciate Value
                m_climbAngleAccumulator = Mathf.Lerp(m_climbAngleAccumulator, 0f, Time.deltaTime * 0.2f);
            }

            float normalizedLeaning = Mathf.Clamp01(Mathf.Abs(lLeaning));

            if (m_isDiving)
            {
                m_skyPlayer.SetParametersForDivingSound(m_currentDiveTime);
            }

            // The falling edge of a dive stops the sound and clears the dive time.
            if (m_wasDiving && !m_isDiving)
            {
                m_skyPlayer.StopDivingSound();
                m_wasDiving = false;
                m_currentDiveTime = 0;
            }

            // Brake sounds only play while not hovering: the press frame plays the sound, and
            // holding updates it with the speed share.
            if (!m_isHovering)
            {
                if (wasBraking)
                {
                    m_skyPlayer.PlayBrakeSound(lSpeedPercent);
                }
                else if (isBraking)
                {
                    m_skyPlayer.SetParameterForBrakeSound(lSpeedPercent);
                }
            }

            m_skyPlayer.SetParametersForFlightSound(lSpeedPercent, GetHeightValue(), normalizedLeaning);

            m_dragonAnimator.SetBool(m_animatorMapReading, isMapShowing);
            m_humanAnimator.SetBool(m_animatorMapReading, isMapShowing);

            // With the map open only the MapReading flag changes; the other animator parameters
            // keep their last values.
            if (isMapShowing)
            {
                return;
            }

            m_dragonAnimator.SetBool(m_animatorBrakingID, isBraking);
            m_humanAnimator.SetBool(m_animatorBrakingID, isBraking);

            m_dragonAnimator.SetBool(m_animatorIsHoveringID, isHovering);
            m_humanAnimator.SetBool(m_animatorIsHoveringID, isHovering);

            m_dragonAnimator.SetFloat(m_animatorSpeedID, lVelocity);
            m_humanAnimator.SetFloat(m_animatorSpeedID, lVelocity);

            m_dragonAnimator.SetFloat(m_animatorDirectionXID, lLeaning);
            m_humanAnimator.SetFloat(m_animatorDirectionXID, lLeaning);

            m_dragonAnimator.SetBool(m_animatorBoostingID, boostHolded);
            m_humanAnimator.SetBool(m_animatorBoostingID, boostHolded);

            m_dragonAnimator.SetBool(m_animatorDivingID, m_isDiving);
            m_humanAnimator.SetBool(m_animatorDivingID, m_isDiving);

            // Rolling is set on the dragon animator only.
            m_dragonAnimator.SetBool(m_animatorRollingID, m_rollingDirection != 0f);

            m_dragonAnimator.SetBool(m_animatorClimbingID, m_isClimbing);
            m_humanAnimator.SetBool(m_animatorClimbingID, m_isClimbing);

            m_dragonAnimator.SetFloat(m_animatorClimbingRateID, m_climbAngleAccumulator);
            m_humanAnimator.SetFloat(m_animatorClimbingRateID, m_climbAngleAccumulator);

            // Held boost raises the point at 1 / m_stopToMaxSpeedTime per second, up to 1;
            // otherwise it eases toward 1.
            if (boostHolded)
            {
                m_currentAnimationBoostCurvePoint += Time.deltaTime / m_stopToMaxSpeedTime;
                if (m_currentAnimationBoostCurvePoint > 1f)
                {
                    m_currentAnimationBoostCurvePoint = 1f;
                }
            }
            else
            {
                m_currentAnimationBoostCurvePoint = Mathf.Lerp(m_currentAnimationBoostCurvePoint, 1f, Time.deltaTime);
            }
        }
        #endregion //Private Methods

        #region Collider Behaviour
        /// <summary>
        /// Ignored before spawning and outside Flying.
        /// </summary>
        void OnTriggerEnter(Collider col)
        {
            if (!m_isReady)
            {
                return;
            }
            if (((States)currentState) != States.Flying)
            {
                return;
            }
            if ((col != null) && (col.gameObject != null))
            {
                // Entering a landing trigger stores its area and shows the landing options.
                if (col.gameObject.layer == m_landingLayer)
                {
                    m_currentDragonLandingArea = col.GetComponent<DragonLandingManager>();
                    EnableHUD();
                }
                else if (col.gameObject.layer == m_cloudsLayer)
                {
                    // The counter is clamped at 0 first; the first cloud starts the effect.
                    if (m_insideCloudsCount < 0)
                    {
                        m_insideCloudsCount = 0;
                    }
                    if (m_insideCloudsCount == 0)
                    {
                        m_skyPlayer.PlayCloudsVFX(true);
                    }
                    m_insideCloudsCount++;
                }
                else if (col.gameObject.layer == m_limitsLayer && m_frontSpeed > 0.01f)
                {
                    currentState = States.ReturningToSafeAreaLimits;
                    m_isOutsideLimit = true;
                }
            }
        }

        /// <summary>
        /// There is no readiness or state check here, so exits are handled in every state.
        /// </summary>
        void OnTriggerExit(Collider col)
        {
            if ((col != null) && (col.gameObject != null))
            {
                if (col.gameObject.layer == m_landingLayer)
                {
                    // Leaving a landing area drops the pending hold registrations for both IDs and
                    // the completion handler; m_finalDragonLandingArea is kept.
                    m_inputManager.UnregisterForDelegates(OnButtonPressHoldCompleteHandler);
                    m_inputManager.UnregisterForButtonHold(32);
                    m_inputManager.UnregisterForButtonHold(33);
                    m_currentDragonLandingArea = null;
                    DragonGlobalAccessor.DragonGameUIManager.HideSkyHubHUD(true);
                }
                else if (col.gameObject.layer == m_cloudsLayer)
                {
                    // Leaving the last cloud stops the effect, and the counter is not left
                    // negative.
                    m_insideCloudsCount--;
                    if (m_insideCloudsCount <= 0)
                    {
                        m_skyPlayer.StopCloudsVFX();
                        m_insideCloudsCount = 0;
                    }
                }
                else if (col.gameObject.layer == m_limitsLayer)
                {
                    // Clearing this lets ReturningToSafeAreaLimits end.
                    m_isOutsideLimit = false;
                }
            }
        }

        /// <summary>
        /// Picks up a landing area or limit overlap that began while not Flying, once Flying
        /// resumes.
        /// </summary>
        void OnTriggerStay(Collider col)
        {
            if (!m_isReady)
            {
                return;
            }
            if (((States)currentState) == States.Flying && col != null && col.gameObject != null)
            {
                if (m_currentDragonLandingArea == null && col.gameObject.layer == m_landingLayer)
                {
                    m_currentDragonLandingArea = col.GetComponent<DragonLandingManager>();
                    EnableHUD();
                }
                else if (col.gameObject.layer == m_limitsLayer && m_frontSpeed > 0.01f)
                {
                    currentState = States.ReturningToSafeAreaLimits;
                    m_isOutsideLimit = true;
                }
            }
        }

        /// <summary>
        /// Does nothing outside a landing area.
        /// </summary>
        private void EnableHUD()
        {
            if (m_currentDragonLandingArea != null)
            {
                var tSafeScene = m_currentDragonLandingArea.GetSafeAreaScene();
                var tBossScene = m_currentDragonLandingArea.GetDungeonOrBossScene();
                bool tIsSafeAreaAvailable = m_currentDragonLandingArea.IsSafeAreaAvailable();
                bool tIsDungeonAvailable = m_currentDragonLandingArea.IsDungeonBossAvailable();

                DragonGlobalAccessor.DragonGameUIManager.EnableSkyHubHUDWithArea(tSafeScene, tBossScene, tIsSafeAreaAvailable, tIsDungeonAvailable);
            }
        }

        /// <summary>
        /// Only acts in Flying. It stores the hold action and brakes first if the dragon is faster
        /// than the hover limit or diving; otherwise it lands directly.
        /// </summary>
        private void OnButtonPressHoldCompleteHandler(int actionID)
        {
            if (((States)currentState) == States.Flying)
            {
                m_inputManager.UnregisterForDelegates(OnButtonPressHoldCompleteHandler); //Unregister for dragon landing

                if (m_finalDragonLandingArea != null)
                {
                    m_landingAction = actionID;
                    if (m_frontSpeed > m_speedLimitToHover || m_isDiving)
                    {
                        currentState = States.BrakingForLanding;
                    }
                    else
                    {
                        currentState = States.Landing;
                    }
                }
            }
        }

        /// <summary>
        /// Maps each angle into -180..180: 350 gives -10, 370 gives 10, and -370 stays -10 because
        /// % keeps the sign.
        /// </summary>
        private Vector3 WrapAngle(Vector3 eulerAngles)
        {
            eulerAngles.x %= 360.0f;
            if (eulerAngles.x > 180.0f)
            {
                eulerAngles.x -= 360.0f;
            }

            eulerAngles.y %= 360.0f;
            if (eulerAngles.y > 180.0f)
            {
                eulerAngles.y -= 360.0f;
            }

            eulerAngles.z %= 360.0f;
            if (eulerAngles.z > 180.0f)
            {
                eulerAngles.z -= 360.0f;
            }
            return eulerAngles;
        }

        /// <summary>
        /// Turns a negative x or y into its 0..360 form: -10 gives 350, and -370 gives 350. Angles
        /// that are not negative pass through.
        /// </summary>
        private Vector3 UnwrapAngle(Vector3 eulerAngles)
        {
            if (eulerAngles.x < 0)
            {
                eulerAngles.x = -eulerAngles.x % 360;
                eulerAngles.x = 360 - eulerAngles.x;
            }

            if (eulerAngles.y < 0)
            {
                eulerAngles.y = -eulerAngles.y % 360;
                eulerAngles.y = 360 - eulerAngles.y;
            }

            if (eulerAngles.y < 0)
            {
                eulerAngles.y = -eulerAngles.y % 360;
                eulerAngles.y = 360 - eulerAngles.y;
            }

            return eulerAngles;
        }

        /// <summary>
        /// Height within the limits as 0..1: with the defaults, y = 550 gives 450 / 900 = 0.5;
        /// outside the limits the value clamps.
        /// </summary>
        private float GetHeightValue()
        {
            float rawValue = transform.position.y - m_minHeight;
            return Mathf.Clamp01(rawValue / (m_maxHeight - m_minHeight));
        }

        private float GetVelocity()
        {
            float tValue = m_animationBoostingCurve.Evaluate(m_currentAnimationBoostCurvePoint);
            tValue = (tValue * 2f) - 1;
            return tValue;
        }

        /// <summary>
        /// Stays within -1..1, because m_leaning is clamped to ±maxPivotRotation.
        /// </summary>
        private float GetLeaning()
        {
            float tValue = (m_leaning / maxPivotRotation);
            return tValue;
        }

        /// <summary>
        /// Entries with a null collider are skipped. The contact timer restarts only when the first
        /// entry is added, and the same collider can be listed twice.
        /// </summary>
        public void AddLandCollider(SkyColliderInfo col)
        {
            if (col.collider != null)
            {
                if (m_landColliders.Count == 0)
                {
                    m_timeSincestartingColliding = 0f;
                }
                m_landColliders.Add(col);
            }
        }

        private void OnTeleportTransitionIdle(TransitionProfile profile)
        {
            // Unsubscribe first so this handler runs only once per started fade.
            TransitionLibrary.OnTransitionIdle -= OnTeleportTransitionIdle;
            // Clears the contact timer, lifts the player 500 units and finishes the fade.
            m_timeSincestartingColliding = 0f;
            Vector3 tDistanceToMove = new Vector3(0f, 500f, 0f);
            transform.position = transform.position + tDistanceToMove;
            TransitionLibrary.FinishTransition(profile);
        }

        /// <summary>
        /// Called only while hovering with land colliders listed, and counts contact time. Before
        /// the limit, it pushes the player away from the mean collision point at 22 units per
        /// second with speed zeroed. On the frame it crosses the limit, it starts a fade and
        /// subscribes OnTeleportTransitionIdle for the lift.
        /// </summary>
        private void MovePlayerAwayFromColliders()
        {
            Vector3 lTotalValue = Vector3.zero;
            int lTotalAmount = 0;

            m_timeSincestartingColliding += Time.deltaTime;

            if (m_timeSincestartingColliding >= m_timeBeforeSafeTeleport)
            {
                // True only on the frame the time first reaches the limit, so the fade starts once
                // per contact period.
                if (m_timeSincestartingColliding - Time.deltaTime < m_timeBeforeSafeTeleport)
                {
                    TransitionProfile tTransitionAnim = TransitionLibrary.GetProfileFromIdentifier("Fade");
                    TransitionLibrary.OnTransitionIdle += OnTeleportTransitionIdle;
                    TransitionLibrary.StartTransition(tTransitionAnim, LoadingScreenType.FRONTEND);
                }

            }
            else
            {
                // For example, points (0,0,10) and (0,0,20) average to (0,0,15).
                for (int i = 0; i < m_landColliders.Count; i++)
                {
                    if (m_landColliders[i].collider != null)
                    {
                        lTotalValue += m_landColliders[i].collisionPoint;
                        lTotalAmount++;
                    }
                }
                lTotalValue /= lTotalAmount;
                float tPushBackSpeed = 22f;
                m_frontSpeed = 0f;
                Vector3 lPointToCenter = transform.position - lTotalValue;
                lPointToCenter = lPointToCenter.normalized;
                transform.position += lPointToCenter * tPushBackSpeed * Time.deltaTime;
            }
        }

        /// <summary>
        /// Removes the first entry with this collider. If none matches, it logs and removes the
        /// first entry whose collider reads as null. Returns true whenever the list is empty
        /// afterwards, and false for a null argument or while entries remain.
        /// </summary>
        public bool RemoveLandCollider(Collider col)
        {
            // ReferenceEquals skips Unity's overloaded null test, so a destroyed collider object
            // still goes through the search.
            if (!ReferenceEquals(col, null))
            {
                int foundIndex = -1;
                for (int i = 0; i < m_landColliders.Count; i++)
                {
                    if (col == m_landColliders[i].collider)
                    {
                        foundIndex = i;
                        break;
                    }
                }
                if (foundIndex != -1)
                {
                    m_landColliders.RemoveAt(foundIndex);
                }
                else
                {
                    Debug.LogError("DragonFlightController: Tried to remove a collider that wasn't there " + col.name);
                    for (int i = 0; i < m_landColliders.Count; i++)
                    {
                        if (m_landColliders[i].collider == null)
                        {
                            foundIndex = i;
                            break;
                        }
                    }
                    if (foundIndex != -1)
                    {
                        Debug.LogError("DragonFlightController: remove a collider was null");
                        m_landColliders.RemoveAt(foundIndex);
                    }
                }
                if (m_landColliders.Count == 0)
                {
                    Debug.Log("DragonFlightController: clean of land colliders");
                    return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Restores the player's vsync choice if flight changed it, clears readiness, stops sounds,
        /// clouds and rumble, and drops the hold registrations.
        /// </summary>
        protected override void OnDisable()
        {
            if (m_hasChangedVSync && GlobalAccessor.PlayerConfig != null)
            {
                var settings = GlobalAccessor.PlayerConfig.GetCurrentVideoSettings();
                if (settings != null)
                {
                    // Vsync on maps to 60 fps, and off maps to uncapped (-1).
                    QualitySettings.vSyncCount = settings.vSync ? 1 : 0;
                    Application.targetFrameRate = settings.vSync ? 60 : -1;
                }
            }

            m_isReady = false;
            base.OnDisable();
            if (m_skyPlayer != null)
            {
                m_skyPlayer.StopAllSounds();
                m_skyPlayer.StopCloudsVFX(true);
            }

            if (m_inputManager != null)
            {
                m_inputManager.StopSkyHubBoostRumble();
                m_inputManager.StopRumble();
                m_inputManager.UnregisterForDelegates(OnButtonPressHoldCompleteHandler);
                m_inputManager.UnregisterForButtonHold(32);
                m_inputManager.UnregisterForButtonHold(33);
            }
        }
    }
}
