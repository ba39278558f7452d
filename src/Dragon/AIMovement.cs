/*
 * Drives a character's NavMeshAgent from a small state machine. Callers switch the state through
 * methods such as FollowPlayer, Combat, Patrol, Flee, Dialog and LeavingRegionWithMovement. Update
 * then runs a routine for that state, which samples a point on the NavMesh and sets the agent's
 * destination, throttled by one shared repath timer. Dodge, rush and knockback suspend those
 * routines while they run, and rotate-toward-target and stand-still requests are reference
 * counted, so nested Start/End pairs clear their flag only when the last one ends. LeavingRegion
 * and Dialog lock out most other requests and walk to m_characterDestination until a callback
 * fires on arrival.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Unity adds the required components when this one is added, so the GetComponent calls in
    /// Awake for these four types find a component; AIStateMachineBody is not among them.
    /// </summary>
    [RequireComponent(typeof(NavMeshAgent))]
    [RequireComponent(typeof(CharacterAnimatorController))]
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(CharacterStatus))]
    public class AIMovement : BaseObject
    {
        /// <summary>
        /// Only Follow, Patrol, Combat and Flee have per-frame movement routines in Update, and
        /// LeavingRegion and Dialog share the transition routine; for Idle and Airstrike, Update
        /// issues no new destinations.
        /// </summary>
        public enum State
        {
            Follow,
            Combat,
            LeavingRegion,
            Patrol,
            Idle,
            Flee,
            Dialog,
            Airstrike,


        }
        /// <summary>
        /// Serialized so the inspector can show it; the state methods below assign it and also run
        /// the setup each state needs.
        /// </summary>
        [SerializeField]
        [ReadOnly]
        private State m_currentState = State.Idle;

        public State CurrentState
        {
            get { return m_currentState; }
            //avoid setting through here

            set { m_currentState = value; }
        }
        /// <summary>
        /// Companions skip friendly avoidance, stay within m_maxDistanceToCompanionDuringCombat of
        /// their companion in combat, ignore SetMovementState while this component is disabled, and
        /// return to Follow after an airstrike.
        /// </summary>
        [SerializeField]
        private bool m_isCompanion = false;
        [SerializeField]
        private MovementProperties m_movementProperties;
        /// <summary>
        /// When false, Update does nothing at all, not even animator flags, and
        /// EnableAgentOnNavmesh leaves the agent detached.
        /// </summary>
        [SerializeField]
        private bool m_usingNavmesh = true;
        /// <summary>
        /// Minimum seconds between SetDestination calls; the routines that repath return early
        /// while m_repathTimer is below it, and each successful repath resets the timer to zero.
        /// </summary>
        [SerializeField]
        private float m_repathUpdateRate = 0.5f;
        private float m_repathTimer = 0f;
        //Follow

        //distanceToStartFollowTarget has to be a bigger number than m_distanceToMoveAwayFromFollowTarget
        [Header("Follow")]
        [SerializeField]
        private float m_distanceToStartFollowTarget = 3.0f;
       
        [SerializeField]
        private float m_distanceToMoveAwayFromFollowTarget = 3.0f;

        //Flee

        [Header("Flee")]
        [SerializeField]
        private float m_distanceToFlee = 5.0f;
        /// <summary>
        /// Flee counts as finished once the character is within this distance of the flee point;
        /// Awake squares it into the field below.
        /// </summary>
        [SerializeField]
        private float m_minDistanceToFleePos = 2.0f;
        private float m_minDistanceToFleePosSqr;
        //Combat

        [Header("Combat")]
        [SerializeField]
        [Tooltip("Distance from enemy when it counts it as close enough to attack")]
        private float m_closeAttackDistance = 2.0f;
        /// <summary>
        /// Squared copies of the distances are computed once in Awake, so comparisons use
        /// sqrMagnitude without a square root; changing an unsquared field at runtime does not
        /// update them.
        /// </summary>
        private float m_closeAttackDistanceSqr;
        [SerializeField]
        [Tooltip("Distance from enemy that the bot tries to reach to attack from an angle compared to the player")]
        private float m_combatAngleDistance = 3.0f;

        [SerializeField]
        [Tooltip("Distance from enemy when it counts it as close enough to Charge attack")]
        private float m_chargeAttackDistance = 4.0f;
        private float m_chargeattackDistanceSqr;

        /// <summary>
        /// Midpoint of the angle-attack distance and the close-attack distance: with the defaults
        /// (3 + 2) / 2 = 2.5, squared 6.25. UpdateCombat uses it as the boundary between
        /// approaching the flank point and closing in.
        /// </summary>
        private float m_BetweenpointeOFAngleAttackDistanceAndAttackDistance;
        private float m_BetweenpointeOFAngleAttackDistanceAndAttackDistanceSqr;

        private float m_enemyRadius = 1.0f;
        private AIStateMachineBody m_aiBody;

        /// <summary>
        /// Both angles feed the integer Random.Range, so a roll is at least the minimum and below
        /// the maximum, and equal values give exactly that value; 90 is subtracted before the roll
        /// is used as a yaw. SetupFlee also draws its flee directions from this range.
        /// </summary>
        [SerializeField]
        [Tooltip("0 is infront to the right of the enemy")]
        [Range(0, 360)]
        private int m_minAttackAngle;
        [Tooltip("0 is infront to the right of the enemy")]
        [SerializeField]
        [Range(0, 360)]
        private int m_maxAttackAngle;
        /// <summary>
        /// Seconds since the attack angle was last rolled; ReachAngleAttackPos rolls a new one once
        /// it passes m_attackAngleUpdateRate.
        /// </summary>
        private float m_attackAngleTimer = 0.0f;
        [SerializeField]
        private float m_attackAngleUpdateRate = 3.0f;
        //Friendly Avoidance

        [Header("Friendly Avoidance")]
        [SerializeField]
        [Tooltip("How close to friendly characters is acceptable")]
        private float m_minDistanceToFriendly = 3.0f;
        private float m_minDistanceToFriendlySqr;
        /// <summary>
        /// Weight of the unit direction to the target against the unit avoidance direction in
        /// SetupMoveAwayFromFriendly; with 2 the pull toward the target is twice the push away from
        /// friendlies.
        /// </summary>
        [SerializeField]
        [Tooltip("How many more times high priority does the target take when moving away from friendly then the friendly")]
        private float m_priorityOnTargetComparedToAvoidance = 2.0f;
        //Companion Distances

        [Header("Companion Distances")]
        [SerializeField]
        private float m_maxDistanceToCompanionDuringCombat = 5.0f;
        /// <summary>
        /// Vector to the companion, refreshed each combat frame for companions before the leash
        /// check.
        /// </summary>
        private float m_maxDistanceToCompanionDuringCombatSqr;
        private Vector3 m_directionToCompanion;
        //Dodge

        [Header("Dodge")]
        [SerializeField]
        private float m_dodgeMoveDistance = 2.0f;
        //Rush
        [SerializeField]
        private float m_rushMoveDistance = 8.0f;

        //Rotation limit

        [Header("Rotation limit")]
        [SerializeField]
        private float m_rotationTriggerLowerLimit = 5.0f;

        //Stats

        [Header("Stats")]
        [SerializeField]
        [ReadOnly]
        private bool m_setup = false;

        /// <summary>
        /// While dodging, rushing or being knocked back, Update runs none of the per-state
        /// routines, so the agent keeps the destination those actions set.
        /// </summary>
        [SerializeField]
        [ReadOnly]
        private bool m_isDodging = false;
        [SerializeField]
        [ReadOnly]
        private bool m_isRushing = false;
        [SerializeField]
        [ReadOnly]
        private bool m_isBeingKnockedBack = false;
        [SerializeField]
        [ReadOnly]
        private bool m_isToCloseToFriendly = false;
        [SerializeField]
        [ReadOnly]
        private bool m_isStandingStill = false;
        /// <summary>
        /// Counts outstanding StartStandStill calls; m_isStandingStill clears only when
        /// EndStandStill brings it back to zero, and it is clamped so extra End calls never leave
        /// it negative.
        /// </summary>
        [SerializeField]
        [ReadOnly]
        private int m_standStillCount = 0;

        [SerializeField]
        [ReadOnly]
        protected bool m_isRotatingTowardTarget = false;
        /// <summary>
        /// Same counting scheme, shared by rotate-toward-target and dialog look-ats;
        /// StartRotateTowardTarget also takes a stand-still count that EndRotateTowardTarget gives
        /// back.
        /// </summary>
        [SerializeField]
        [ReadOnly]
        private int m_rotatingTowardTargetCount = 0;


        [SerializeField]
        [NavMeshAgentID]
        private int m_agentTypeID;
        protected NavMeshAgent m_agent;

        /// <summary>
        /// Callbacks from SetCharacterDestination and LookAt, each invoked with its stored instance
        /// once and then cleared.
        /// </summary>
        private YieldableEvent.OnEventCompletedHandler m_destinationReachedCallback;
        private YieldableEvent.OnEventCompletedHandler m_lookatReachedCallBack;
        private YieldableEvent m_destinationYieldableEventInstance;
        private YieldableEvent m_lookatYieldableEventInstance;

        /// <summary>
        /// Transform that combat, follow and manual rotation steer toward; SetCharacterDestination
        /// points it at this character itself.
        /// </summary>
        protected Transform m_targetTransform;

        /// <summary>
        /// Goal of the LeavingRegion and Dialog states, checked by UpdateTranstion on each repath;
        /// Teleport also writes it so a warped character counts as arrived.
        /// </summary>
        public Vector3 m_characterDestination;
        /// <summary>
        /// Goal point for Patrol and Flee; Vector3.zero makes UpdatePatrol treat the patrol as
        /// done.
        /// </summary>
        private Vector3 m_targerPostion;

        /// <summary>
        /// Facing this frame and last frame, used by UpdateIsRotating to measure turn speed.
        /// </summary>
        private Vector3 m_currentForward;
        private Vector3 m_prevForward;
        private float m_currentAngularVelocity;

        /// <summary>
        /// Last computed flank point beside the target, and its yaw in degrees relative to the
        /// target's forward.
        /// </summary>
        private Vector3 m_angleOfAttackPostion;
        private int m_angleOfAttack;

        private Vector3 m_rushPosition;
        private Vector3 m_moveDirection;
        private CharacterAnimatorController m_animatorController;
        private Rigidbody m_rigidBody;
        private CharacterStatus m_status;

        /// <summary>
        /// Set once ReachAngleAttackPos finds the character at the flank point, after which
        /// UpdateCombat closes in instead; EndStandStill, EndDodge and SetupCombat clear it so the
        /// flank is approached again.
        /// </summary>
        private bool m_reachedCombatAnglePosition = false;

        /// <summary>
        /// Polled through HasReachedGoal; set when patrol, flee or close combat has arrived, or
        /// when a patrol point cannot be reached.
        /// </summary>
        private bool m_reachedGoal = false;
        public float CloseAttackDistance
        {
            get { return m_closeAttackDistance; }
        }

        /// <summary>
        /// The agent's own area mask, used when putting the agent back on the NavMesh; destination
        /// sampling uses GetAreamMaskWalkable instead.
        /// </summary>
        public int GetAreamMask
        {
            get
            {
                return m_agent.areaMask;
            }
        }
        /// <summary>
        /// Builds a bitmask with one bit per area index for the areas named Walkable and
        /// AvoidIfPossible, so destination samples land only on those areas; for example indices 0
        /// and 3 give 1 + 8 = 9.
        /// </summary>
        public int GetAreamMaskWalkable
        {
            get
            {
                int walkable = 0;
                walkable += 1 << NavMesh.GetAreaFromName("Walkable");
                walkable += 1 << NavMesh.GetAreaFromName("AvoidIfPossible");

                return walkable;
            }
        }

        public bool ReachedGoal
        {
            get
            {
                return m_reachedGoal;
            }

            set
            {
                m_reachedGoal = value;
            }
        }

        public float DistanceToStartFollowTarget
        {
            get
            {
                return m_distanceToStartFollowTarget;
            }

            set
            {
                m_distanceToStartFollowTarget = value;
            }
        }

        public float DistanceToMoveAwayFromFollowTarget
        {
            get
            {
                return m_distanceToMoveAwayFromFollowTarget;
            }

            set
            {
                m_distanceToMoveAwayFromFollowTarget = value;
            }
        }

        /// <summary>
        /// Caches components, computes the squared distances, rolls the first attack angle and puts
        /// the agent into Run speeds; ISSetup reports that this has run.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_aiBody                = GetComponent<AIStateMachineBody>();
            m_agent                 = GetComponent<NavMeshAgent>();
            m_animatorController    = GetComponent<CharacterAnimatorController>();
            m_rigidBody             = GetComponent<Rigidbody>();
            m_status                = GetComponent<CharacterStatus>();
            
            // Follow needs a band between the two distances in which the character stays put; if
            // the move-away distance is not smaller, it is forced one unit lower, so the defaults
            // of 3 and 3 become 3 and 2.
            if (DistanceToStartFollowTarget <= DistanceToMoveAwayFromFollowTarget)
            {
                DistanceToMoveAwayFromFollowTarget = DistanceToStartFollowTarget - 1.0f;
            }
            m_minDistanceToFleePosSqr = m_minDistanceToFleePos * m_minDistanceToFleePos;
            m_closeAttackDistanceSqr = m_closeAttackDistance * m_closeAttackDistance;
            m_chargeattackDistanceSqr = m_chargeAttackDistance * m_chargeAttackDistance;
            m_BetweenpointeOFAngleAttackDistanceAndAttackDistance = (m_combatAngleDistance + m_closeAttackDistance) / 2;
            m_BetweenpointeOFAngleAttackDistanceAndAttackDistanceSqr = m_BetweenpointeOFAngleAttackDistanceAndAttackDistance * m_BetweenpointeOFAngleAttackDistanceAndAttackDistance;
            m_minDistanceToFriendlySqr = m_minDistanceToFriendly * m_minDistanceToFriendly;
            m_maxDistanceToCompanionDuringCombatSqr = m_maxDistanceToCompanionDuringCombat * m_maxDistanceToCompanionDuringCombat;

            // With both angle fields left at 0 this gives -90.
            m_angleOfAttack = -90 + Random.Range(m_minAttackAngle, m_maxAttackAngle);
            m_attackAngleTimer = 0.0f;
            m_agent.autoTraverseOffMeshLink = true;

            if (m_movementProperties != null)
            {
                m_agent.speed = m_movementProperties.runSpeed;
            }

            m_prevForward = transform.forward;

            SetMovementState(MovementState.Run);

            m_setup = true;
        }

        /// <summary>
        /// Gives every MovementStateBehaviour on the animator a reference back to this component;
        /// OnEnable repeats it each time the component is enabled.
        /// </summary>
        public void SetupAnimator()
        {
            if (m_animatorController != null)
            {
                MovementStateBehaviour[] behaviors = m_animatorController.Animator.GetBehaviours<MovementStateBehaviour>();
                for (int i = 0, count = behaviors.Length; i < count; i++)
                {
                    behaviors[i].AIMovement = this;
                }
            }
        }

        /// <summary>
        /// Each counter is zeroed and then ended once more: the End call takes it to -1, clamps it
        /// to 0 and clears its flag, and EndStandStill also re-attaches the agent unless the state
        /// is LeavingRegion or Dialog. This drops rotation, stand-still, knockback and dodge states
        /// left from before the component was disabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            
            SetupAnimator();

            DragonGame game = DragonGlobalAccessor.DragonGame;

            m_rotatingTowardTargetCount = 0;
            EndRotateTowardTarget();
            m_standStillCount = 0;
            m_isBeingKnockedBack = false;
            if (m_animatorController != null)
            {
                m_animatorController.SetBeingKnockedBack(false);
            }
            EndDodge();
            EndRush();
            EndStandStill();
        }

        /// <summary>
        /// Keeps the agent from moving or turning the transform while disabled;
        /// EnableAgentOnNavmesh turns both back on.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
           
            m_agent.updatePosition = false;
            m_agent.updateRotation = false;
        }

        public void DisableUpdateAgent()
        {
            m_agent.updatePosition = false;
            m_agent.updateRotation = false;
        }

        /// <summary>
        /// Advances the repath and attack-angle timers, measures turning, then runs at most one
        /// movement routine. Rotation toward a target takes precedence over movement, and a
        /// stand-still blocks the per-state routines.
        /// </summary>
        void Update()
        {
            m_repathTimer += Time.deltaTime;
            m_attackAngleTimer += Time.deltaTime;

            if (m_usingNavmesh)
            {
                UpdateIsRotating();

                // LeavingRegion and Dialog are driven only by UpdateTranstion and bypass the
                // dodge, rush and knockback checks.
                if (m_currentState == State.LeavingRegion || m_currentState == State.Dialog)
                {

                    UpdateTranstion();

                    //dialog only update rotation before arriving to position, after that lookAts will handle it
                    if (m_currentState != State.LeavingRegion && m_isRotatingTowardTarget)
                    {
                        UpdateLookAtTargetDialog();

                    }
                    if (m_animatorController != null && m_movementProperties != null)
                    {
                        // A squared speed above 0.5, about 0.71 units per second, counts as
                        // moving.
                        m_animatorController.UpdateIsMoving(m_agent.velocity.sqrMagnitude > 0.5f);
                    }
                }
                else if (!m_isDodging && !m_isRushing && !m_isBeingKnockedBack)
                {

                    if (m_isRotatingTowardTarget)
                    {
                        UpdateRotatingTowardTarget();

                    }
                    else if (m_currentState == State.Follow && !m_isStandingStill)
                    {
                        UpdateFollow();

                    }
                    else if (m_currentState == State.Patrol && !m_isStandingStill)
                    {
                        UpdatePatrol();

                    }
                    else if (m_currentState == State.Combat && !m_isStandingStill)
                    {
                        UpdateCombat();

                    }
                    else if (m_currentState == State.Flee && !m_isStandingStill)
                    {
                        UpdateFlee();
                    }
                }
                if (m_animatorController != null && m_movementProperties != null)
                {
                    if (m_usingNavmesh)
                    {
                        m_animatorController.UpdateIsMoving(m_agent.velocity.sqrMagnitude > 0.5f);
                    }
                    else
                    {
                        m_animatorController.UpdateIsMoving(true);
                    }
                }
            }
        }

        /// <summary>
        /// Turns this component on or off; when turning on, the agent starts with the given
        /// velocity.
        /// </summary>
        public void EnableMovement(bool enableState, Vector3 velocity)
        {
            enabled = enableState;
            if (enableState)
            {
                m_agent.velocity = velocity;
            }
        }
        /// <summary>
        /// Picks the rush destination m_rushMoveDistance ahead of the given point along the
        /// character's facing, snapped to walkable NavMesh within 5 units, or the raw point if none
        /// is found. It must run before Rush, which only sends the agent to the stored point.
        /// </summary>
        public void startRush(Vector3 position)
        {
            NavMeshHit hit;
            if (NavMesh.SamplePosition(position + transform.forward * m_rushMoveDistance, out hit, 5.0f, GetAreamMaskWalkable))
            {
                m_rushPosition = hit.position;
                m_animatorController.WantToSprint(true);
            }
            else
            {
                Debug.LogError("Could not find a rush point so go to the defualt one");
                m_rushPosition = position + transform.forward * m_rushMoveDistance ;
            }
        }

        /// <summary>
        /// Rush speeds apply and m_isRushing halts the state routines until EndRush; the repath
        /// timer restarts, so the first routine after the rush waits a full interval.
        /// </summary>
        public void Rush()
        {
            if (m_currentState != State.LeavingRegion && m_currentState != State.Dialog)
            {
                m_isRushing = true;

                SetMovementState(MovementState.Rush);

                m_agent.SetDestination(m_rushPosition);
                m_repathTimer = 0.0f;
            }
        }

        /// <summary>
        /// SetMovementState(Run) turns the sprint wish off, and the next call turns it back on.
        /// </summary>
        public void EndRush()
        {
            if (m_currentState != State.LeavingRegion && m_currentState != State.Dialog)
            {
                m_isRushing = false;
                SetMovementState(MovementState.Run);
                m_animatorController.WantToSprint(true);
            }
        }

        /// <summary>
        /// Both counts rise; in LeavingRegion or Dialog the flags stay unset, but a later End call
        /// is still needed to balance the counts.
        /// </summary>
        public void StartRotateTowardTarget()
        {
            m_rotatingTowardTargetCount++;
            StartStandStill();

            if (m_currentState != State.LeavingRegion && m_currentState != State.Dialog && m_rotatingTowardTargetCount > 0)
            {
                m_isRotatingTowardTarget = true;

            }
        }

        /// <summary>
        /// Unlike StartRotateTowardTarget it takes no stand-still count and sets the flag in any
        /// state; turning agent rotation off keeps the agent from undoing the manual turn in
        /// UpdateLookAtTargetDialog.
        /// </summary>
        public void StartLookAtDialog()
        {
            m_rotatingTowardTargetCount++;
            if (m_rotatingTowardTargetCount > 0)
            {
                m_agent.updateRotation = false;
                m_isRotatingTowardTarget = true;

            }
        }

        /// <summary>
        /// Agent rotation is handed back only when the last look-at ends, and the look-at callback
        /// is dropped at the same time.
        /// </summary>
        public void EndLookAtDialog()
        {
            m_rotatingTowardTargetCount--;
            if (m_rotatingTowardTargetCount <= 0)
            {
                m_agent.updateRotation = true;
                m_rotatingTowardTargetCount = 0;
                m_isRotatingTowardTarget = false;
                m_lookatReachedCallBack = null;
                m_lookatYieldableEventInstance = null;

            }
        }
        /// <summary>
        /// With both updates off, the agent no longer moves or turns the transform; EndStandStill
        /// restores them through EnableAgentOnNavmesh once the count returns to zero.
        /// </summary>
        public void StartStandStill()
        {
            m_standStillCount++;
            if (m_currentState != State.LeavingRegion && m_currentState != State.Dialog && m_standStillCount > 0)
            {
                m_isStandingStill = true;
                m_agent.updatePosition = false;
                m_agent.updateRotation = false;
            }

        }

        public void EndRotateTowardTarget()
        {
            m_rotatingTowardTargetCount--;
            EndStandStill();
            if (m_rotatingTowardTargetCount <= 0)
            {
                m_rotatingTowardTargetCount = 0;
                m_isRotatingTowardTarget = false;
            }
        }

        /// <summary>
        /// Clearing m_reachedCombatAnglePosition makes combat head for a fresh flank point after
        /// any pause.
        /// </summary>
        public void EndStandStill()
        {
            m_standStillCount--;
            if (m_standStillCount <= 0)
            {

                m_standStillCount = 0;
                m_isStandingStill = false;
                m_reachedCombatAnglePosition = false;
                if (m_currentState != State.LeavingRegion && m_currentState != State.Dialog)
                {
                    EnableAgentOnNavmesh();
                }

            }
        }

        /// <summary>
        /// Direction 1 dodges backward, 2 to the left (yaw 270), 3 to the right (yaw 90), and any
        /// other value forward, by m_dodgeMoveDistance along the facing turned by that yaw. The
        /// agent moves without turning, so the character keeps its facing. m_isDodging stays set
        /// until EndDodge. If no NavMesh point lies within 5 units, only the speeds and the flag
        /// change.
        /// </summary>
        public void Dodge(int direction)
        {
            if (m_currentState != State.LeavingRegion && m_currentState != State.Dialog)
            {
                SetMovementState(MovementState.Dodge);

                m_isDodging = true;

                Quaternion moveQuat = Quaternion.Euler(new Vector3(0, 0, 0));
                if (direction == 1)
                {
                    moveQuat = Quaternion.Euler(new Vector3(0, 180, 0));
                }
                else if (direction == 2)
                {
                    moveQuat = Quaternion.Euler(new Vector3(0, 270, 0));
                }
                else if (direction == 3)
                {
                    moveQuat = Quaternion.Euler(new Vector3(0, 90, 0));
                }

                // A knockback or stand-still can leave the agent detached, so it is re-attached
                // before a destination is set.
                if (!m_agent.isOnNavMesh || !m_agent.enabled || !m_agent.updatePosition || !m_agent.updateRotation)
                {
                    EnableAgentOnNavmesh();
                }
                NavMeshHit hit;
                if (NavMesh.SamplePosition(transform.position + moveQuat * (transform.forward * m_dodgeMoveDistance), out hit, 5.0f, GetAreamMaskWalkable))
                {
                    m_agent.updateRotation = false;
                    m_agent.updatePosition = true;
                    m_agent.SetDestination(hit.position);
                    m_repathTimer = 0.0f;
                }
            }
        }

        /// <summary>
        /// The first hit starts the knockback coroutine; hits that arrive while it runs only add
        /// their impulse to the same rigidbody, lengthening the slide the coroutine waits out.
        /// </summary>
        public void Knockback(Vector3 direction, float knockbackForce)
        {

            if (!m_isBeingKnockedBack)
            {
                StartCoroutine(KnockbackMovement(direction, knockbackForce));
                
            }
            else
            {
                m_rigidBody.AddForce(direction * knockbackForce, ForceMode.Impulse);
            }
        }

        /// <summary>
        /// With the rigidbody stopped, a running knockback ends on its next speed check.
        /// </summary>
        public void ResetKnockback()
        {
            m_rigidBody.velocity = Vector3.zero;
        }

        /// <summary>
        /// The agent is detached so physics moves the body, and the loop waits frame by frame until
        /// speed falls to 0.1 units per second or less. The agent is put back on the NavMesh only
        /// if this component is still enabled.
        /// </summary>
        IEnumerator KnockbackMovement(Vector3 direction, float knockbackForce)
        {
            m_agent.updatePosition = false;
            m_agent.updateRotation = false;
            m_isBeingKnockedBack = true;
            m_rigidBody.AddForce(direction * knockbackForce, ForceMode.Impulse);

            m_animatorController.SetBeingKnockedBack(true);

            m_animatorController.SetBeingKnockedBack(true);

            while (m_rigidBody.velocity.magnitude > 0.1)
            {
                yield return null;
            }

            m_animatorController.SetBeingKnockedBack(false);
            if (enabled)
            {
                EnableAgentOnNavmesh();
            }

            m_isBeingKnockedBack = false;
        }

        /// <summary>
        /// Setting the repath timer to the full rate lets the state routine called here pass its
        /// throttle and repath at once rather than leaving the agent at the dodge point;
        /// ReachedGoal and the flank flag are cleared after it.
        /// </summary>
        public void EndDodge()
        {
            SetMovementState(MovementState.Run);
            m_isDodging = false;
            m_agent.updateRotation = true;

            m_repathTimer = m_repathUpdateRate;

            if (m_currentState == State.Follow)
            {
                UpdateFollow();
            }
            else if (m_currentState == State.Patrol)
            {
                UpdatePatrol();
            }
            else if (m_currentState == State.Combat)
            {
                UpdateCombat();
            }

            m_reachedCombatAnglePosition = false;
            ReachedGoal = false;
        }


        /// <summary>
        /// Only Dialog and LeavingRegion are accepted as the state, and this character becomes its
        /// own target. Dropping to Idle first ends any current Dialog or LeavingRegion, so during a
        /// non-zero delay the character stays Idle and other state methods are accepted. An
        /// inactive object returns early, as Unity cannot start a coroutine on it.
        /// </summary>
        public void SetCharacterDestination(float duration, Transform destination, YieldableEvent.OnEventCompletedHandler destinationReachedCallback, YieldableEvent instance, State state)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            m_currentState = AIMovement.State.Idle;
            m_targetTransform = transform;
            m_targerPostion = transform.position;

            m_destinationReachedCallback = destinationReachedCallback;
            m_destinationYieldableEventInstance = instance;

            if (duration != 0f)
            {
                StartCoroutine(SetCharacterDestination(duration, destination, state));
            }
            else
            {
                SetCharacterDestination(destination, state);
            }
        }
     
        /// <summary>
        /// Replaces any earlier look-at: StopLookAts clears the counter, so the new look-at starts
        /// from a count of one.
        /// </summary>
        public void LookAt(Transform destination)
        {
            StopLookAts();
            m_targetTransform = destination;
            StartLookAtDialog();
        }

        /// <summary>
        /// Same as above, plus a callback that UpdateLookAtTargetDialog fires once the facing is
        /// within 10 degrees.
        /// </summary>
        public void LookAt(Transform destination, YieldableEvent.OnEventCompletedHandler lookingAtReachedCallback, YieldableEvent instance)
        {
            StopLookAts();
            m_lookatReachedCallBack = lookingAtReachedCallback;
            m_lookatYieldableEventInstance = instance;
            m_targetTransform = destination;
            StartLookAtDialog();
        }

        public void StopLookAt()
        {
            EndLookAtDialog();
        }

        public void StopLookAts()
        {
            // EndLookAtDialog lowers the counter the loop reads, so this runs until the count
            // reaches zero. Once the count reaches zero, all state is reset.
            while (m_rotatingTowardTargetCount > 0)
            {
                EndLookAtDialog();
            }
        }

        /// <summary>
        /// The destination is written after entering the state, replacing the current position that
        /// Dialog stores.
        /// </summary>
        private void SetCharacterDestination(Transform destination, State state)
        {
            if (state == State.Dialog)
            {
                Dialog();
            }
            else if (state == State.LeavingRegion)
            {
                LeavingRegionWithMovement();
            }
            else
            {
                Debug.LogError("Wrong state to pass in");
            }
            m_characterDestination = destination.position;
        }

        /// <summary>
        /// The destination transform is read after the wait, so a moving destination is used where
        /// it is at that moment.
        /// </summary>
        private IEnumerator SetCharacterDestination(float duration, Transform destination, State state)
        {
            yield return new WaitForSeconds(duration);

            SetCharacterDestination(destination, state);
        }

        public void SetTargetTransform(Transform target)
        {
            m_targetTransform = target;
        }

        /// <summary>
        /// The inner check runs only for an agent already enabled and on the NavMesh, re-attaching
        /// one whose position or rotation updates were switched off; SetupFollow then targets the
        /// current exploration player.
        /// </summary>
        public void FollowPlayer()
        {
            if (m_currentState != State.LeavingRegion && m_currentState != State.Dialog)
            {
                m_currentState = State.Follow;
                if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh && enabled)
                {
                    if (!m_agent.isOnNavMesh || !m_agent.enabled || !m_agent.updatePosition || !m_agent.updateRotation)
                    {
                        EnableAgentOnNavmesh();
                    }
                }

                SetupFollow();
            }
        }

        /// <summary>
        /// Speeds reset to Run only when entering combat, so a repeat call with a new target keeps
        /// the active movement state.
        /// </summary>
        public void Combat(Transform target, int navMeshID)
        {
            if (m_currentState != State.LeavingRegion && m_currentState != State.Dialog)
            {
                if (m_currentState != State.Combat)
                {
                    m_currentState = State.Combat;
                    SetMovementState(MovementState.Run);
                }

                SetupCombat(target, navMeshID);
            }
        }

        /// <summary>
        /// SetupPatrol replaces the stored point with its NavMesh sample, or marks the goal reached
        /// when none lies within 5 units.
        /// </summary>
        public void Patrol(Vector3 position)
        {
            if (m_currentState != State.LeavingRegion && m_currentState != State.Dialog)
            {
                m_currentState = State.Patrol;
                m_targerPostion = position;
                SetupPatrol(position);
            }
        }

        public void Idle()
        {
            if (m_currentState != State.LeavingRegion && m_currentState != State.Dialog)
            {
                m_currentState = State.Idle;

            }
        }

        /// <summary>
        /// No guard here: leaving a region overrides every state, Dialog included.
        /// </summary>
        public void LeavingRegionWithMovement()
        {
            m_currentState = State.LeavingRegion;
            SetupLeavingRegion();
        }

        /// <summary>
        /// Called by UpdateTranstion on arrival; it sets the state without running SetupFollow.
        /// </summary>
        public void LeavingRegionFinished()
        {
            m_currentState = State.Follow;
        }

        /// <summary>
        /// Started from another state, the dialog goal is the current position, so the character
        /// stays put; entered while leaving a region, the region-exit goal is kept and the
        /// character keeps walking to it.
        /// </summary>
        public void Dialog()
        {
            if (m_currentState != State.LeavingRegion)
            {
                m_characterDestination = transform.position;
            }

            m_currentState = State.Dialog;
            SetupDialog();
        }

        public void DialogFinished()
        {
            m_currentState = State.Idle;
            StopLookAts();
        }

        /// <summary>
        /// The status flag and state change without a guard, so an airstrike can interrupt Dialog
        /// or LeavingRegion.
        /// </summary>
        public void Airstrike()
        {
            m_status.IsAirstrike = true;
            m_currentState = State.Airstrike;
        }

        public void EndAirstrike()
        {
            m_status.IsAirstrike = false;
            if (m_isCompanion)
            {
                m_currentState = State.Follow;
                SetupFollow();
            }
            else
            {
                m_currentState = State.Idle;
            }
         
        }
        /// <summary>
        /// Only LeavingRegion blocks a flee, so a flee can replace Dialog.
        /// </summary>
        public void Flee(Vector3 position)
        {
            if (m_currentState != State.LeavingRegion )
            {
                m_currentState = State.Flee;
                SetupFlee(position);
            }
        }

        public bool HasReachedGoal()
        {
            return ReachedGoal;
        }

        /// <summary>
        /// Squared comparison against m_chargeAttackDistance; false when there is no target.
        /// </summary>
        public bool InChargeDistance()
        {
            if (m_targetTransform != null)
            {
                return (transform.position - m_targetTransform.position).sqrMagnitude < m_chargeattackDistanceSqr;
            }
            return false;
        }

        public bool ISSetup()
        {
            return m_setup;
        }

        /// <summary>
        /// Records the state on CharacterStatus and copies the matching speed, acceleration and
        /// turn rate from MovementProperties onto the agent. Run and every state without its own
        /// branch use run values and switch the sprint wish off; Sprint and Rush switch it on,
        /// while Strafe and Dodge leave it as is. A disabled companion ignores the call.
        /// </summary>
        public void SetMovementState(MovementState state)
        {
            if (m_isCompanion)
            {

                if (!enabled)
                {
                    return;
                }
            }
            m_status.movementState = state;
            if (state == MovementState.Strafe)
            {
                m_agent.speed = m_movementProperties.strafeSpeed;
                m_agent.acceleration = m_movementProperties.strafeAcceleration;
                m_agent.angularSpeed = m_movementProperties.strafeAngularSpeed;
            }
            else if (state == MovementState.Sprint)
            {
                m_agent.speed = m_movementProperties.sprintSpeed;
                m_agent.acceleration = m_movementProperties.sprintAcceleration;
                m_agent.angularSpeed = m_movementProperties.sprintAngularSpeed;
                m_animatorController.WantToSprint(true);
            }
            else if (state == MovementState.Rush)
            {
                m_agent.speed = m_movementProperties.rushSpeed;
                m_agent.acceleration = m_movementProperties.rushAcceleration;
                m_agent.angularSpeed = m_movementProperties.rushAngularSpeed;
                m_animatorController.WantToSprint(true);
            }
            else if (state == MovementState.Dodge)
            {
                m_agent.speed = m_movementProperties.dodgeSpeed;
                m_agent.acceleration = m_movementProperties.dodgeAcceleration;
                m_agent.angularSpeed = m_movementProperties.dodgeAngularSpeed;
            }
            else
            {
                m_agent.speed = m_movementProperties.runSpeed;
                m_agent.acceleration = m_movementProperties.runAcceleration;
                m_agent.angularSpeed = m_movementProperties.runAngularSpeed;
                m_animatorController.WantToSprint(false);
            }
        }

    
        /// <summary>
        /// Re-attaches the agent at the nearest point on its own area mask within 5 units by moving
        /// the transform there and warping the agent, after which the agent drives position again.
        /// Rotation comes back only when no manual turn toward a target is active. If sampling
        /// fails, the navmesh is off or this component is disabled, position updates stay off.
        /// </summary>
        private void EnableAgentOnNavmesh()
        {
            m_agent.updatePosition = false;


            NavMeshHit hit;
            if (m_usingNavmesh && enabled)
            {
                if (NavMesh.SamplePosition(transform.position, out hit, 5.0f, GetAreamMask))
                {
                    m_agent.transform.position = hit.position;
                    m_agent.enabled = true;

                    m_agent.Warp(hit.position);

                    m_agent.updatePosition = true;
                    if (!m_isRotatingTowardTarget)
                    {
                        m_agent.updateRotation = true;
                    }
                }
            }
        }

        /// <summary>
        /// Clears whatever could hold the agent: dodge and rush flags, both counters (zeroed, then
        /// ended once more to clear their flags) and knockback velocity. The state is already
        /// LeavingRegion, so EndStandStill does not re-attach the agent and the check below does.
        /// ResetPath drops the old destination; UpdateTranstion sets the new one once the repath
        /// timer allows.
        /// </summary>
        void SetupLeavingRegion()
        {
            SetMovementState(MovementState.Run);
            m_isDodging = false;
            m_isRushing = false;
            m_rotatingTowardTargetCount = 0;
            EndRotateTowardTarget();
            m_standStillCount = 0;
            EndStandStill();
            ResetKnockback();
            if (!m_agent.isOnNavMesh || !m_agent.enabled || !m_agent.updatePosition || !m_agent.updateRotation)
            {
                EnableAgentOnNavmesh();
            }

            m_agent.ResetPath();
        }

        /// <summary>
        /// Same reset as SetupLeavingRegion, except knockback velocity is left alone and the
        /// agent's velocity is zeroed so the character halts at once.
        /// </summary>
        void SetupDialog()
        {
            SetMovementState(MovementState.Run);
            m_isDodging = false;
            m_isRushing = false;
            m_rotatingTowardTargetCount = 0;
            EndRotateTowardTarget();
            m_standStillCount = 0;
            EndStandStill();
            if (!m_agent.isOnNavMesh || !m_agent.enabled || !m_agent.updatePosition || !m_agent.updateRotation)
            {
                EnableAgentOnNavmesh();
            }
            m_agent.ResetPath();
            m_agent.velocity = Vector3.zero;
        }

        /// <summary>
        /// ReachedGoal is reset so callers wait for the new point; with the timer zeroed,
        /// UpdatePatrol first repaths one interval later.
        /// </summary>
        void SetupPatrol(Vector3 position)
        {
            ReachedGoal = false;
            NavMeshHit hit;
            if (m_usingNavmesh && NavMesh.SamplePosition(position, out hit, 5.0f, GetAreamMaskWalkable))
            {
                m_targerPostion = hit.position;
                m_repathTimer = 0.0f;
            }
            else
            {
                Debug.Log("Invalid patrol position " + gameObject.name);
                ReachedGoal = true;
            }
        }

        /// <summary>
        /// Each try turns the character's forward by a yaw from the attack angle range and goes
        /// m_distanceToFlee from the given position; angles of 0 and 90 allow 91 tries. On success
        /// the agent heads for the sampled point, but m_targerPostion keeps the unsampled point,
        /// which UpdateFlee measures arrival against. If every try fails, no destination is set and
        /// m_targerPostion stays the given position.
        /// </summary>
        void SetupFlee(Vector3 position)
        {
            SetMovementState(MovementState.Sprint);
            
            m_targerPostion = position;
            bool found = false;
            if (m_usingNavmesh )
            {

                // This loops until a sample succeeds or the attempts run out, all within one
                // frame. The attempt count follows the width of the angle range.
                int attempts = Mathf.Abs(m_maxAttackAngle - m_minAttackAngle) + 1;
                while (!found && attempts-- > 0)
                {
                    Vector3 pointFleeTo = m_targerPostion + Quaternion.Euler(new Vector3(0, Random.Range(m_minAttackAngle, m_maxAttackAngle), 0)) * transform.forward * m_distanceToFlee;

                    if (!m_agent.isOnNavMesh || !m_agent.enabled || !m_agent.updatePosition || !m_agent.updateRotation)
                    {
                        EnableAgentOnNavmesh();
                    }
                    NavMeshHit hit;
                    if (NavMesh.SamplePosition(pointFleeTo, out hit, 5.0f, GetAreamMaskWalkable))
                    {
                        m_agent.SetDestination(hit.position);
                        m_repathTimer = 0.0f;

                        m_targerPostion = pointFleeTo;
                        found = true;
                    }
                }
            }
        }

        /// <summary>
        /// Targets the exploration player DragonGame reports at the time of the call; it is not
        /// refreshed later.
        /// </summary>
        void SetupFollow()
        {
            DragonGame game = DragonGlobalAccessor.DragonGame;
            m_targetTransform = game.GetCurrentExplorationPlayer().transform;
        }

        /// <summary>
        /// The enemy radius comes from the NavMesh agent settings for the given agent type ID and
        /// sets how close ReachCloseAttackPos approaches.
        /// </summary>
        void SetupCombat(Transform target , int navMeshID)
        {
            m_targetTransform = target;
            SetEnemyRadius(navMeshID);
            ReachedGoal = false;
            m_reachedCombatAnglePosition = false;
        }

        /// <summary>
        /// Turn speed in degrees per second from the angle between this frame's and last frame's
        /// forward: 1 degree over a 1/60 s frame is 60 degrees per second, above the default limit
        /// of 5, so the animator is told the character is rotating.
        /// </summary>
        void UpdateIsRotating()
        {
            m_currentForward = transform.forward;
            m_currentAngularVelocity = Vector3.Angle(m_currentForward, m_prevForward) / Time.deltaTime;
            if (m_animatorController != null)
            {
                m_animatorController.UpdateIsRotating(m_currentAngularVelocity > m_rotationTriggerLowerLimit);

            }
            m_prevForward = m_currentForward;
        }
        void SetEnemyRadius(int navMeshID)
        {
            m_enemyRadius = NavMesh.GetSettingsByID(navMeshID).agentRadius;
        }

        /// <summary>
        /// Companions never count as crowded; this character's own entry is skipped by comparing
        /// transforms, and a null entry is logged and skipped.
        /// </summary>
        bool isToCloseToFriendly()
        {
            if (m_isCompanion)
            {
                return false;
            }
            List<AIStateMachineBody> spawnables = AISpawner.GetLiveSpawnables();
            if (spawnables != null)
            {
                for (int i = 0; i < spawnables.Count; i++)
                {
                    if (spawnables[i] != null)
                    {
                        if ((transform.position - spawnables[i].transform.position).sqrMagnitude < m_minDistanceToFriendlySqr &&
                            transform != spawnables[i].transform)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        Debug.LogError("Null from AI Pool ");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sums the offsets from every live spawnable closer than m_minDistanceToFriendly,
        /// normalizes the sum, optionally adds the weighted target direction and moves
        /// m_minDistanceToFriendly along the result. Example: a push along +x and the target along
        /// +z with weight 2 give (1, 0, 2), about (0.45, 0, 0.89) normalized, times 3 units. This
        /// character's own entry adds a zero offset, and with no friendly near, the zero sum stays
        /// zero after Normalize, leaving only the target pull.
        /// </summary>
        void SetupMoveAwayFromFriendly(bool targetTransfrom)
        {
            List<AIStateMachineBody> spawnables = AISpawner.GetLiveSpawnables();
            Vector3 vectorToFriendly = new Vector3();

            if (m_isCompanion)
            {
                return;
            }

            for (int i = 0; i < spawnables.Count; i++)
            {
                if (spawnables[i] != null)
                {
                    Vector3 friendlyToFriendlyDirection = transform.position - spawnables[i].transform.position;
                    if (friendlyToFriendlyDirection.sqrMagnitude < m_minDistanceToFriendlySqr)
                    {
                        vectorToFriendly += friendlyToFriendlyDirection;
                    }
                }
                else
                {
                    Debug.LogError("Null from AI Pool");
                }
            }
            vectorToFriendly.Normalize();
            if (targetTransfrom)
            {
                vectorToFriendly += (m_targetTransform.position - transform.position).normalized * m_priorityOnTargetComparedToAvoidance;
            }

            if (!m_agent.isOnNavMesh || !m_agent.enabled || !m_agent.updatePosition || !m_agent.updateRotation)
            {
                EnableAgentOnNavmesh();
            }
            Vector3 pointTomoveTo = transform.position + vectorToFriendly.normalized * m_minDistanceToFriendly;

            NavMeshHit hit;
            if (NavMesh.SamplePosition(pointTomoveTo, out hit, 5.0f, GetAreamMaskWalkable))
            {
                m_agent.SetDestination(hit.position);
                m_repathTimer = 0.0f;
                m_isToCloseToFriendly = true;
                m_repathTimer = 0.0f;
            }
        }

        /// <summary>
        /// Runs once per repath interval. Within 0.5 units of m_characterDestination it fires the
        /// destination callback once and ends the state: LeavingRegion switches to Follow and calls
        /// Follow(false) on the body cast to AIStateMachineBodyCompanion, while Dialog goes Idle.
        /// Otherwise it re-attaches the agent if needed and heads for the destination sampled on
        /// walkable NavMesh.
        /// </summary>
        void UpdateTranstion()
        {
            if (m_repathTimer < m_repathUpdateRate)
            {
                return;
            }
            if (Vector3.SqrMagnitude(transform.position - m_characterDestination) < 0.5f * 0.5f)
            {
                if (m_destinationReachedCallback != null)
                {
                    m_destinationReachedCallback(m_destinationYieldableEventInstance);
                    m_destinationReachedCallback = null;
                }
                if (m_currentState == State.LeavingRegion)
                {
                    LeavingRegionFinished();
                    ((AIStateMachineBodyCompanion)m_aiBody).Follow(false);
                }
                else if (m_currentState == State.Dialog)
                {
                    DialogFinished();
                }
            }
            else
            {
                if (!m_agent.enabled || !m_agent.isOnNavMesh || !m_agent.updatePosition)
                {
                    EnableAgentOnNavmesh();
                }

                NavMeshHit hit;

                if (NavMesh.SamplePosition(m_characterDestination, out hit, 5.0f, GetAreamMaskWalkable))
                {
                    m_agent.SetDestination(hit.position);
                    m_repathTimer = 0.0f;
                }
                else
                {
                    Debug.LogError("Could not find path : " + name);
                }
        }
        }

        /// <summary>
        /// With distances of 3 and 2: beyond 3 units it repaths to the target, sprinting once the
        /// squared distance exceeds 9 × 1.2 = 10.8 (about 3.29 units) and running below that.
        /// Inside 2 units it steps to 2.2 units from the target along the target-to-character line.
        /// Between 2 and 3 units it keeps its current destination.
        /// </summary>
        void UpdateFollow()
        {
            if (m_repathTimer < m_repathUpdateRate)
            {
                return;
            }
            Vector3 enemyToCharacter = transform.position - m_targetTransform.position;

            if (!m_agent.isOnNavMesh || !m_agent.enabled || !m_agent.updatePosition || !m_agent.updateRotation)
            {
                EnableAgentOnNavmesh();
            }
            NavMeshHit hit;

            if (enemyToCharacter.sqrMagnitude > DistanceToStartFollowTarget * DistanceToStartFollowTarget)
            {
                if (enemyToCharacter.sqrMagnitude > DistanceToStartFollowTarget* DistanceToStartFollowTarget * 1.2f)
                {
                    SetMovementState(MovementState.Sprint);
                }
                else
                {
                    SetMovementState(MovementState.Run);

                }

                if (NavMesh.SamplePosition(m_targetTransform.position, out hit, 5.0f, GetAreamMaskWalkable))
                {
                    m_agent.SetDestination(hit.position);
                    m_repathTimer = 0.0f;
                }
            }
            else if (enemyToCharacter.sqrMagnitude < DistanceToMoveAwayFromFollowTarget * DistanceToMoveAwayFromFollowTarget)
            {
                //Move out of the way only get here if you are walking not running
                if (NavMesh.SamplePosition(m_targetTransform.position + (enemyToCharacter.normalized * (DistanceToMoveAwayFromFollowTarget * 1.1f)), out hit, 5.0f, GetAreamMaskWalkable))
                {
                    m_agent.SetDestination(hit.position);
                    m_repathTimer = 0.0f;
                }
            }
        }

        /// <summary>
        /// A zero patrol point counts as done at once. Otherwise the squared distance is compared
        /// with the agent radius as is, so a radius of 0.5 ends the patrol within about 0.71 units.
        /// While farther away it repaths once per interval and gives up, marking the goal reached,
        /// when the point has no NavMesh sample, SetDestination fails or the path is partial or
        /// invalid.
        /// </summary>
        void UpdatePatrol()
        {
            Vector3 enemyToCharacter;
            if (m_targerPostion != Vector3.zero)
            {
                enemyToCharacter = transform.position - m_targerPostion;
            }
            else
            {
                enemyToCharacter = Vector3.zero;
            }
            if (!m_agent.isOnNavMesh || !m_agent.enabled || !m_agent.updatePosition || !m_agent.updateRotation)
            {
                EnableAgentOnNavmesh();
            }
            if (enemyToCharacter.sqrMagnitude > m_agent.radius)
            {
                if (m_repathTimer < m_repathUpdateRate)
                {
                    return;
                }

                if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                {
                    NavMeshHit hit;
                    if (NavMesh.SamplePosition(m_targerPostion, out hit, 5.0f, GetAreamMaskWalkable))
                    {
                        if (!m_agent.SetDestination(hit.position))
                        {
                            ReachedGoal = true;
                        }

                        if (m_agent.pathStatus == NavMeshPathStatus.PathPartial || m_agent.pathStatus == NavMeshPathStatus.PathInvalid)
                        {
                            ReachedGoal = true;
                        }
                        m_repathTimer = 0.0f;
                    }
                    else
                    {
                        Debug.Log("Invalid patrol position " + gameObject.name);
                        ReachedGoal = true;
                    }
                }
                else
                {
                    ReachedGoal = true;
                }
                
            }
            else
            {
                //Patrol is done
                ReachedGoal = true;
            }
        }

        /// <summary>
        /// Only checks arrival, since SetupFlee set the path once; with the default 2 units the
        /// threshold is a squared distance of 4.005.
        /// </summary>
        void UpdateFlee()
        {
            if ((transform.position - m_targerPostion).sqrMagnitude < m_minDistanceToFleePosSqr + 0.005f)
            {
                ReachedGoal = true;
            }
        }

        /// <summary>
        /// Turns the facing by at most one frame of the agent's angular speed, converted to radians
        /// for RotateTowards: 120 degrees per second at 60 frames gives 2 degrees, about 0.035 rad.
        /// The target direction takes the current forward's y, so a level facing turns about the
        /// vertical axis only.
        /// </summary>
        protected virtual void UpdateRotatingTowardTarget()
        {
            if (m_targetTransform != null)
            {
                Vector3 directionToTarget = m_targetTransform.position - transform.position;
                float singleStep = m_agent.angularSpeed * Time.deltaTime * Mathf.Deg2Rad;

                directionToTarget.y = transform.forward.y;
                Vector3 rotatedVector = Vector3.RotateTowards(transform.forward, directionToTarget, singleStep, 0.0f);
                transform.forward = rotatedVector;
            }
        }

        /// <summary>
        /// Same turn as UpdateRotatingTowardTarget. With a callback set and the facing within 10
        /// degrees, the callback fires and StopLookAt ends this look-at; without a callback the
        /// turning goes on until StopLookAt or StopLookAts is called.
        /// </summary>
        protected virtual void UpdateLookAtTargetDialog()
        {
            if (m_targetTransform != null)
            {
                Vector3 directionToTarget = m_targetTransform.position - transform.position;
                float singleStep = m_agent.angularSpeed * Time.deltaTime * Mathf.Deg2Rad;

                directionToTarget.y = transform.forward.y;
                Vector3 rotatedVector = Vector3.RotateTowards(transform.forward, directionToTarget, singleStep, 0.0f);
                transform.forward = rotatedVector;

                if (m_lookatReachedCallBack != null && Vector3.Angle(transform.forward, directionToTarget) < 10.0f)
                {
                    m_lookatReachedCallBack.Invoke(m_lookatYieldableEventInstance);
                    StopLookAt();
                }
            }
        }
            /// <summary>
            /// Picks one action per frame in priority order: keep moving away from friendlies
            /// (rechecked once per repath interval), start moving away when crowded and still
            /// beyond the midpoint distance, return to a companion beyond its leash, head for the
            /// flank point until reached, then close in. A missing target ends combat as Idle with
            /// the goal reached.
            /// </summary>
            void UpdateCombat()
        {
            if (m_targetTransform != null)
            {
                Vector3 enemyToCharacter = transform.position - m_targetTransform.position;

                if (m_isCompanion)
                {
                    m_directionToCompanion = ((AIStateMachineBodyCompanion)m_aiBody).Companion.transform.position - transform.position;
                }
                if (m_isToCloseToFriendly)
                {
                    if (m_repathTimer < m_repathUpdateRate)
                    {
                        return;
                    }
                    if (!isToCloseToFriendly())
                    {
                        m_isToCloseToFriendly = false;
                    }
                    else
                    {
                        SetupMoveAwayFromFriendly(true);
                    }
                }
                else if (isToCloseToFriendly() && enemyToCharacter.sqrMagnitude >= m_BetweenpointeOFAngleAttackDistanceAndAttackDistanceSqr)
                {
                    SetupMoveAwayFromFriendly(true);
                }
                else if (m_isCompanion && m_directionToCompanion.sqrMagnitude > m_maxDistanceToCompanionDuringCombatSqr) 
                {
                    ReachCompanion();
                }
                else if (!m_reachedCombatAnglePosition &&
                   enemyToCharacter.sqrMagnitude >= m_BetweenpointeOFAngleAttackDistanceAndAttackDistanceSqr )
                {
                    ReachAngleAttackPos(enemyToCharacter);
                }
                else
                {
                    ReachCloseAttackPos(enemyToCharacter);
                }
            }
            else
            {
                m_currentState = AIMovement.State.Idle;
                ReachedGoal = true;
            }
        }

        /// <summary>
        /// Throttled repath to the companion's position on walkable NavMesh; an agent that is
        /// inactive or off the NavMesh is re-attached instead, and the repath waits for a later
        /// frame.
        /// </summary>
        void ReachCompanion()
        {
            if (m_repathTimer < m_repathUpdateRate)
            {
                return;
            }

            if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
            {
                NavMeshHit hit;
                if (NavMesh.SamplePosition(((AIStateMachineBodyCompanion)m_aiBody).Companion.transform.position, out hit, 5.0f, GetAreamMaskWalkable))
                {
                    m_agent.SetDestination(hit.position);
                    m_repathTimer = 0.0f;
                }
            }
            else if (!m_agent.isOnNavMesh || !m_agent.enabled || !m_agent.updatePosition || !m_agent.updateRotation)
            {
                EnableAgentOnNavmesh();
            }
        }
        /// <summary>
        /// Flank point = target position + target forward turned by m_angleOfAttack and scaled by
        /// m_combatAngleDistance; a roll of 90 gives yaw 0, a point 3 units straight in front of
        /// the target. The angle is rerolled every m_attackAngleUpdateRate seconds and the point
        /// recomputed each repath, so it follows a moving target. Coming within the midpoint
        /// distance of the target, or within the agent radius (compared squared) of the last flank
        /// point, marks the flank reached.
        /// </summary>
        void ReachAngleAttackPos(Vector3 directionToTarget)
        {
            Vector3 angleOfAttackToPosition = transform.position - m_angleOfAttackPostion;
            if (directionToTarget.sqrMagnitude > m_BetweenpointeOFAngleAttackDistanceAndAttackDistanceSqr &&
            angleOfAttackToPosition.sqrMagnitude > m_agent.radius)
            {
                if (m_attackAngleTimer > m_attackAngleUpdateRate)
                {
                    m_angleOfAttack = -90 + Random.Range(m_minAttackAngle, m_maxAttackAngle); ;
                    m_attackAngleTimer = 0.0f;
                }
                if (m_repathTimer < m_repathUpdateRate)
                {
                    return;
                }

                m_angleOfAttackPostion = m_targetTransform.position + Quaternion.Euler(new Vector3(0, m_angleOfAttack, 0)) * m_targetTransform.forward * m_combatAngleDistance;

                if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                {
                    NavMeshHit hit;
                    if (NavMesh.SamplePosition(m_angleOfAttackPostion, out hit, 5.0f, GetAreamMaskWalkable))
                    {
                        m_agent.SetDestination(hit.position);
                        m_repathTimer = 0.0f;
                    }
                }
               else if (!m_agent.isOnNavMesh || !m_agent.enabled || !m_agent.updatePosition || !m_agent.updateRotation)
                {
                    EnableAgentOnNavmesh();
                }
            }
            else
            {
                m_reachedCombatAnglePosition = true;
            }
        }

        /// <summary>
        /// Beyond close-attack range it aims at the point on the target-to-character line that is
        /// both radii from the target's centre, so the two just touch; radii of 1 and 0.5 give 1.5
        /// units. Within range it hands over to CloseCombatMovement. A detached agent is only
        /// re-attached that frame.
        /// </summary>
        void ReachCloseAttackPos(Vector3 directionToTarget)
        {
            if (!m_agent.isOnNavMesh || !m_agent.enabled || !m_agent.updatePosition || !m_agent.updateRotation)
            {
                EnableAgentOnNavmesh();
            }
            else if (directionToTarget.sqrMagnitude > m_closeAttackDistanceSqr)
            {
                ReachedGoal = false;

                if (m_repathTimer < m_repathUpdateRate)
                {
                    return;
                }

                NavMeshHit hit;
                if (NavMesh.SamplePosition(m_targetTransform.position + directionToTarget.normalized * (m_enemyRadius + m_agent.radius), out hit, 5.0f, GetAreamMaskWalkable))
                {
                    m_agent.SetDestination(hit.position);
                    m_repathTimer = 0.0f;
                }
            }
            else
            {
                CloseCombatMovement();
            }
        }

        /// <summary>
        /// Marks the goal reached and turns toward the target by one frame's step; agent rotation
        /// is off during the manual turn and back on after it. Unlike the other turning methods,
        /// the direction keeps its vertical part.
        /// </summary>
        void CloseCombatMovement()
        {
            ReachedGoal = true;
            m_agent.updateRotation = false;

            Vector3 directionToTarget = m_targetTransform.position - transform.position;

            float singleStep = m_agent.angularSpeed * Time.deltaTime * Mathf.Deg2Rad;
            Vector3 rotatedVector = Vector3.RotateTowards(transform.forward, directionToTarget, singleStep, 0.0f);
            transform.rotation = Quaternion.LookRotation(rotatedVector);
            m_agent.updateRotation = true;

        }

        /// <summary>
        /// Warps the agent and sets m_characterDestination to the same point, so a running
        /// LeavingRegion or Dialog finds itself arrived on its next repath; this overload also
        /// copies the target's rotation.
        /// </summary>
        public void Teleport(Transform target)
        {
            m_characterDestination = target.transform.position;
            m_agent.transform.rotation = target.rotation;

            m_agent.Warp(target.transform.position);

        }
        public void Teleport(Vector3 pos)
        {
            m_characterDestination = pos;

            m_agent.Warp(pos);
        }
    }
}
