/*
 * Moves a puzzle block node by node along a MoveTrack when the human exploration player hits it
 * with a hammer. OnHit filters hits by angle, distance and weapon, then snaps the push to a
 * cardinal direction, and DirectionalPush asks the track for the neighbouring node. Movement runs
 * as a routine in UpdateFunction, called each FixedUpdate: OnShouldMove lerps toward the
 * destination node, and OnNodeReached either stops, keeps going, or starts a fall on a Drop node.
 * Trigger events bind the block to a track and a node, and SetNode keeps node occupancy in step
 * with the node fields. Elemental hits change the block's state through an
 * ElementInteractionHandler, a timer can revert that state, and the changed flag picks which sound
 * variants play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class MovableBlock : PuzzleBlock, IDestructible
    {
        public enum AnimationStyle
        {
            Jitter
        }


        public delegate void OnBlockMovingHandler(MovableBlock block);

        /// <summary>
        /// The track the block is bound to. It is null until OnTriggerEnter finds a MoveTrack, and
        /// again after ExitTrack.
        /// </summary>
        public MoveTrack MoveTrack
        {
            get { return m_currentMoveTrack; }
        }
        /// <summary>
        /// Subclasses override this with their element. ShouldContinue and UpdateCurrentTile read
        /// it.
        /// </summary>
        public override ElementalType Element
        {
            get { return ElementalType.Standard; }
        }
        /// <summary>
        /// OnHit accepts a push only in Idle, so a moving or falling block ignores further hammer
        /// hits.
        /// </summary>
        private enum MovementState
        {
            Idle,
            Moving,
            Falling
        }
        /// <summary>
        /// Signature of the per-physics-step routine held in UpdateFunction: OnShouldMove while
        /// moving, OnShouldFall while falling.
        /// </summary>
        private delegate void UpdateHandler();

        [HeaderAttribute("Breaking Settings")]
        [SerializeField] float m_timeToBreak = 1f;
        [HeaderAttribute("Filtering")]
        [SerializeField] float m_maxHitDistance;
        [SerializeField] float m_maxHitAngle;
        /// <summary>
        /// Timed triggers fired when the human hits the block with a weapon other than the hammer.
        /// </summary>
        [SerializeField] [HideInInspector] List<TimedEvent.TimedTrigger> m_onWrongWeaponEvents;
        /// <summary>
        /// Casting -1 sets every flag bit, so by default GetNode may return a node of any type.
        /// </summary>
        [EnumFlags] [SerializeField] NodeElementalType m_traversableNodes = (NodeElementalType)(-1);
        [SpaceAttribute(20)]
        [SerializeField] float m_moveSpeed;
        /// <summary>
        /// Seconds before a non-Standard elemental state reverts to Standard. At zero or below, no
        /// revert timer is started.
        /// </summary>
        [SerializeField] private float m_elementalStateResetDelay;
        [SerializeField] VFXObject m_vfxMovementPrefab;
        [SerializeField] VFXObject m_vfxStopPrefab;
        [SerializeField] VFXObject m_vfxHitPrefab;
        /// <summary>
        /// When true, FixedUpdate applies the block's element to the tile under it.
        /// </summary>
        [SerializeField] bool m_affectsTrack;
        [SerializeField] VFXObject m_vfxWrongWeaponHitPrefab;
        [SerializeField] VFXObject m_vfxExplosionPrefab;

        [HeaderAttribute("Standard Block State Movement Sounds")]
        [SerializeField] PostFabricEvent m_sndMoveLoopStandardEvent;
        [SerializeField] PostFabricEvent m_sndMoveEndStandardEvent;
        [SerializeField] PostFabricEvent m_sndMoveFallStandardEvent;
        [SerializeField] PostFabricEvent m_sndMoveLandStandardEvent;

        [HeaderAttribute("Changed Block State Movement Sounds")]
        [SerializeField] PostFabricEvent m_sndMoveLoopChangedEvent;
        [SerializeField] PostFabricEvent m_sndMoveEndChangedEvent;
        [SerializeField] PostFabricEvent m_sndMoveFallChangedEvent;
        [SerializeField] PostFabricEvent m_sndMoveLandChangedEvent;

        [HeaderAttribute("Idle Block Sounds")]
        [SerializeField] PostFabricEvent m_sndIdleLoopEvent;
        /// <summary>
        /// Flips which state plays the idle loop: when true the loop plays only while the state is
        /// changed, when false only while it is standard.
        /// </summary>
        [SerializeField] bool m_sndIsIdleChanged;

        [HeaderAttribute("Block Interact Sounds")]
        [SerializeField] PostFabricEvent m_sndHitHammerEvent;
        [SerializeField] PostFabricEvent m_sndHitSwordEvent;
        [SerializeField] PostFabricEvent m_sndHitAxeEvent;

        /// <summary>
        /// Distance at which a falling block counts as landed. Awake squares it so OnShouldFall can
        /// compare sqrMagnitude.
        /// </summary>
        private float m_groundingThreshold = 0.05f;
        /// <summary>
        /// Set while the move loop sound is playing, so a continued push does not restart it.
        /// </summary>
        private bool m_sndBlkMoving;
        /// <summary>
        /// Set from the start of a fall until landing. StopMovingSnd skips the end sound while it
        /// is set, and OnShouldFall plays the land sound only if it is set.
        /// </summary>
        private bool m_sndBlkFalling;
        /// <summary>
        /// True while the elemental state is non-Standard under a running revert delay. It picks
        /// the Changed sound variants.
        /// </summary>
        private bool m_sndStateChanged;
        private bool m_sndIdlePlaying;

        MoveTrack m_currentMoveTrack;
        MoveTrackNode m_nodeCurrent;
        MoveTrackNode m_nodeDestination;
        /// <summary>
        /// Zero means use m_moveSpeed. It is cleared on every node reached.
        /// </summary>
        float m_overrideSpeed = 0;
        /// <summary>
        /// Fixed time that MovementProgress measures from. GetLerpStartTime may set it in the past
        /// so a move can resume partway.
        /// </summary>
        float m_moveStartTime;
        /// <summary>
        /// Nodes still to travel in this push. It drops by one per node, so after an ice slide it
        /// can go negative.
        /// </summary>
        float m_movementDepth = 0;
        MovementState m_movementState = MovementState.Idle;
        Rigidbody m_rigidbody;
        LayerMask m_groundingMask;
        /// <summary>
        /// Point found by OnStartFalling's downward raycast, where the falling block is snapped
        /// when it lands.
        /// </summary>
        Vector3 m_groundingDestination = Vector3.zero;
        float m_sqrGroundingThreshold;

        ElementInteractionHandler m_interactionHandler;
        GenericTimer m_timer;
        Material m_material;
        VFXObject m_vfxMovement;
        VFXObject m_vfxHit;

        /// <summary>
        /// Unit XZ vector of the current push, always snapped to a cardinal direction by
        /// GetPushDirection. It also orients spawned VFX.
        /// </summary>
        Vector3 m_movementDirection;

        //Breaking/Healing Methods
        [SerializeField] private Mesh m_breakMesh;
        [SerializeField] private Mesh m_normalMesh;
        [SerializeField] private MeshFilter m_meshFilter;

        [SerializeField] VFXObject m_VFXBreakType;
        VFXObject m_breakVFX;
        /// <summary>
        /// Assigned with = rather than +=, so only one routine runs at a time. Null means nothing
        /// runs.
        /// </summary>
        event UpdateHandler UpdateFunction;
        readonly int m_animJitterID = Animator.StringToHash("Jitter");
        readonly int m_animJitterDirectionID = Animator.StringToHash("JitterDirection");
        /// <summary>
        /// Dereferences m_currentMoveTrack, so it is only valid while the block is bound to a
        /// track.
        /// </summary>
        float MovementProgress
        {
            // Progress is elapsed fixed time scaled by block speed and track
            // speed, so it can exceed 1. With speed 2 and track speed 1, 0.6s elapsed gives 1.2,
            // which makes OnShouldMove snap to the destination.
            get { return ((Time.fixedTime - m_moveStartTime) / 1f) * MoveSpeed * m_currentMoveTrack.GetMoveSpeed(); }
        }
        float MoveSpeed
        {
            get { return m_overrideSpeed > 0 ? m_overrideSpeed : m_moveSpeed; }
        }
        /// <summary>
        /// Decides whether the block keeps going after reaching a node. It does while push depth
        /// remains, while it stands on an Ice node that is not Decreased, or while the block itself
        /// is Ice and not Decreased. A standard block pushed with depth 1 stops after one node, but
        /// on a non-Decreased ice node it slides until GetNode returns null.
        /// </summary>
        bool ShouldContinue
        {
            get { return m_movementDepth > 0 || (m_nodeCurrent.CurrentElement == NodeElementalType.Ice && m_nodeCurrent.CurrentState != ElementalState.Decreased) || (Element == ElementalType.Ice && m_blockState != ElementalState.Decreased); }
        }

        /// <summary>
        /// Plays the pooled explosion VFX at the block's position, if one is configured, then
        /// destroys the whole GameObject.
        /// </summary>
        public void DestroyInstance()
        {
            if (m_vfxExplosionPrefab != null)
            {
                VFXObject vfx = VFXPool.Instance.GetFromPool(m_vfxExplosionPrefab);
                if (vfx != null)
                {
                    vfx.transform.position = this.transform.position;
                    vfx.Play();
                }
            }
            Destroy(this.gameObject);
        }

        #region Breaking/Healing
        /// <summary>
        /// Both node fields go through SetNode so their nodes are vacated and not left occupied. A
        /// pending revert timer is stopped so it cannot restore state after the reset.
        /// </summary>
        public override void ResetBlock()
        {
            base.ResetBlock();
            SetNode(ref m_nodeCurrent, null);
            SetNode(ref m_nodeDestination, null);
            m_moveStartTime = 00.0f;
            m_movementState = MovementState.Idle;
            m_groundingDestination = Vector3.zero;
            m_currentMoveTrack = null;
            if (m_timer.IsRunning)
            {
                m_timer.Stop();
            }
        }

        /// <summary>
        /// Undoes BreakBlock's visual change by restoring the normal mesh.
        /// </summary>
        public void HealBlock()
        {
            if (m_meshFilter != null)
                m_meshFilter.mesh = m_normalMesh;
        }

        public void BreakBlock()
        {
            StartCoroutine(Breaking());
        }
        /// <summary>
        /// Waits one frame, then adds each frame's deltaTime until m_timeToBreak is reached, so
        /// even a zero time takes two frames. At the end it shows the break VFX and swaps in the
        /// broken mesh.
        /// </summary>
        protected IEnumerator Breaking()
        {
            float currentTimePast = 0;

            yield return null;
            bool Broken = false;

            while (!Broken)
            {
                yield return null;
                currentTimePast += Time.deltaTime;
                if (m_timeToBreak <= currentTimePast)
                {
                    Broken = true;
                    ShowBreakVFX();
                    m_meshFilter.mesh = m_breakMesh;
                }
            }
        }

        void ShowBreakVFX()
        {
            // Without a pool or a prefab there is nothing to spawn, so it logs and returns.
            if (!VFXPool.HasInstance || m_VFXBreakType == null)
            {
                Debug.LogError("SHOW VFX ERROR");
                return;
            }

            m_breakVFX = VFXPool.Instance.GetFromPool(m_VFXBreakType, true);
            if (m_breakVFX != null)
            {
                m_breakVFX.transform.position = this.transform.position;
                m_breakVFX.transform.localRotation = Quaternion.identity;
                m_breakVFX.Play();
            }
            else if (m_VFXBreakType != null)
            {
                Debug.LogError("VFX IS NULL" + m_VFXBreakType.name);
            }
            else
            {
                Debug.LogError("Prefab IS NULL");
            }

        }
        #endregion

        /// <summary>
        /// Direction runs from the attacker to the block, and both limits are strict. Example: an
        /// attacker 2 units away facing the block gives angle 0 and distanceSqr 4, which passes
        /// with m_maxHitAngle 30 and m_maxHitDistance 3 (9). Zero limits reject every hit.
        /// </summary>
        protected bool ValidHitAngle(DamageInfo damageInfo)
        {
            Vector3 direction = this.transform.position - damageInfo.ownerOfAttack.position;
            float angle = Vector3.Angle(direction, damageInfo.ownerOfAttack.forward);
            float distanceSqr = direction.sqrMagnitude;
            return angle < m_maxHitAngle && distanceSqr < (m_maxHitDistance * m_maxHitDistance);
        }

        public override void OnHit(Transform sender, int damage, DamageInfo damageInfo)
        {
            base.OnHit(sender, damage, damageInfo);

            Player player = null;
            // Only the current exploration player's hits are handled. The call fills in player.
            if (DragonGlobalAccessor.DragonGame.IsCurrentExplorationPlayer(sender.gameObject, ref player))
            {
                if (player.CharacterType == ExplorationCharacterType.Human && !Locked && m_movementState == MovementState.Idle)
                {
                    if (!ValidHitAngle(damageInfo))
                    {
                        return;
                    }

                    if (player.CurrentWeaponType == PlayerWeaponType.Hammer)
                    {
                        // Direction is computed here so that the hit VFX below can be offset from
                        // it.
                        m_movementDirection = GetPushDirection(sender);
                        Push(sender, 1, false);

                        if (m_vfxHitPrefab != null)
                        {
                            m_vfxHit = GetVFXObject(m_vfxHitPrefab);
                            // One unit up and one unit opposite the push, which places the effect
                            // on the side the hit came from.
                            m_vfxHit.transform.position = this.transform.position + Vector3.up - m_movementDirection;
                            m_vfxHit.Play();
                        }
                        ActionSoundEvent(ref m_sndHitHammerEvent, AudioAction.Play);
                    }
                    else
                    {
                        player.GetCombatHandler().CharacterAnimatorController.AttackWasBlocked();
                        // Hammer was handled above. Any weapon besides Axe or Sword plays no hit
                        // sound here.
                        switch (player.CurrentWeaponType)
                        {
                            case PlayerWeaponType.Axe:
                                ActionSoundEvent(ref m_sndHitAxeEvent, AudioAction.Play);
                                break;
                            case PlayerWeaponType.Sword:
                                ActionSoundEvent(ref m_sndHitSwordEvent, AudioAction.Play);
                                break;
                        }

                        if (m_vfxWrongWeaponHitPrefab != null)
                        {
                            m_vfxHit = GetVFXObject(m_vfxWrongWeaponHitPrefab);
                            m_vfxHit.transform.position = this.transform.position + Vector3.up - m_movementDirection;
                            m_vfxHit.Play();
                        }
                        if (m_onWrongWeaponEvents != null)
                        {
                            EventManager.Instance.CallTimedTriggers(m_onWrongWeaponEvents, null, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the push direction from sender's position and the number of nodes to travel, then
        /// starts a non-interrupting push.
        /// </summary>
        public void Push(Vector3 sender, int depth = 1)
        {
            m_movementDirection = GetPushDirection(sender);
            m_movementDepth = depth;
            Push(sender, false);
        }

        /// <summary>
        /// Entry point for other objects. It forwards to the position overload, which sets
        /// m_movementDirection from sender again.
        /// </summary>
        public void Push(Transform sender, int depth = 1, bool calculateDirection = true)
        {
            if (calculateDirection)
            {
                m_movementDirection = GetPushDirection(sender);
            }
            Push(sender.position, depth);
        }

        /// <summary>
        /// Jitter sets the animator's direction integer from the given vector, then fires the
        /// Jitter trigger.
        /// </summary>
        public void TriggerAnimation(AnimationStyle style, Vector3 direction)
        {
            switch (style)
            {
                case AnimationStyle.Jitter:
                    int jitterDirection = GetJitterValue(direction);
                    m_animator.SetInteger(m_animJitterDirectionID, jitterDirection);
                    m_animator.SetTrigger(m_animJitterID);
                    break;
            }
        }


        #region Initialisation

        protected override void Awake()
        {
            base.Awake();
            // The fall raycast looks only at the Navigation layer for ground.
            m_groundingMask = LayerMask.GetMask("Navigation");
            m_sqrGroundingThreshold = m_groundingThreshold * m_groundingThreshold;
            m_rigidbody = GetComponent<Rigidbody>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Starts or stops the idle loop to match the current sound state.
            IdleSnd();
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            StopAllAudio();
        }

        /// <summary>
        /// The timer and interaction handler are created here, so elemental hits and ResetBlock
        /// rely on Start having run. The call with Standard sets the initial state, and because it
        /// is Standard no revert timer starts.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            m_timer = new GenericTimer();
            this.m_interactionHandler = new ElementInteractionHandler(DragonGlobalAccessor.DragonGame.ProjectileBlockInteractionMatrix);
            this.m_interactionHandler.OnInteractionHandled += OnInteractionHandled;
            OnInteractionHandled(ElementalState.Standard);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (this.m_interactionHandler != null)
            {
                // Unsubscribes so the handler keeps no callback into a destroyed block.
                this.m_interactionHandler.OnInteractionHandled -= OnInteractionHandled;
            }
        }

        #endregion

        #region Update Methods

        protected void FixedUpdate()
        {
            // Runs whichever movement routine is installed. While idle, UpdateFunction is null.
            FireDelegate(UpdateFunction);
            if (m_affectsTrack)
            {
                UpdateCurrentTile();
            }
        }

        /// <summary>
        /// Every fixed step, an elemental block in Standard state pushes its element onto the tile
        /// of its current node.
        /// </summary>
        protected void UpdateCurrentTile()
        {
            if (Element != ElementalType.Standard
             && m_nodeCurrent != null
             && m_nodeCurrent.Tile != null
             && State == ElementalState.Standard)
            {
                m_nodeCurrent.Tile.HandleInteraction(Element);
            }
        }

        #endregion

        #region Interaction Handlers

        /// <summary>
        /// Each elemental hit is resolved from the block's element and the incoming one. The
        /// resulting state comes back through OnInteractionHandled.
        /// </summary>
        protected override void OnIceHit(Transform sender, int damage)
        {
            m_interactionHandler.ProcessInteraction(Element, ElementalType.Ice);
        }

        protected override void OnFireHit(Transform sender, int damage)
        {
            m_interactionHandler.ProcessInteraction(Element, ElementalType.Fire);
        }

        protected override void OnElectricityHit(Transform sender, int damage)
        {
            m_interactionHandler.ProcessInteraction(Element, ElementalType.Electricity);
        }

        #endregion

        /// <summary>
        /// back maps to 0, left to 1, forward to 2 and right to 3. Any other vector, a diagonal for
        /// example, also gives 0.
        /// </summary>
        private int GetJitterValue(Vector3 direction)
        {
            int jitterDirection = 0;
            if (direction == Vector3.back)
            {
                jitterDirection = 0;
            }
            else if (direction == Vector3.left)
            {
                jitterDirection = 1;
            }
            else if (direction == Vector3.forward)
            {
                jitterDirection = 2;
            }
            else if (direction == Vector3.right)
            {
                jitterDirection = 3;
            }
            return jitterDirection;
        }

        void SetMovementState(MovementState movementState)
        {
            m_movementState = movementState;
        }

        Vector3 GetPushDirection(Transform sender)
        {
            return GetPushDirection(sender.position);
        }

        /// <summary>
        /// Flattens the vector from sender to block onto XZ and takes its unsigned angle from
        /// forward. Rotating forward by +angle about Y tests whether that angle lies clockwise,
        /// otherwise the sign is negative. The angle then rounds to the nearest 90 degrees, with
        /// exactly 45 rounding down. Example: block at (1,0,0.5) and sender at the origin give
        /// about 63.4 degrees, which matches clockwise, so sign +1. The remainder 63.4 is over 45,
        /// so 90 is used and the result is right (1,0,0).
        /// </summary>
        Vector3 GetPushDirection(Vector3 sender)
        {
            Vector3 direction = Vector3.Scale(this.transform.position - sender, new Vector3(1, 0, 1)).normalized;
            float angle = Vector3.Angle(Vector3.forward, direction);
            int rotation = (Quaternion.Euler(new Vector3(0, angle)) * Vector3.forward) == direction ? 1 : -1;
            float locAngle = angle % 90;
            float locOffset = locAngle > 45 ? 90 : 0;
            float alignedAngle = angle - locAngle + locOffset;

            return Quaternion.Euler(new Vector3(0, rotation * alignedAngle)) * Vector3.forward; ;
        }

        /// <summary>
        /// Pushes along m_movementDirection, which must already be set. The position argument does
        /// not affect the result.
        /// </summary>
        void Push(Vector3 sender, bool interrupt)
        {
            DirectionalPush(m_movementDirection, interrupt);
        }

        /// <summary>
        /// Requires the block to be bound to a track, since m_currentMoveTrack is used without a
        /// null check. A move starts only if a traversable neighbour exists and no destination is
        /// held, or when interrupt releases the held destination first. Otherwise only the stop
        /// effects and sound play.
        /// </summary>
        void DirectionalPush(Vector3 direction, bool interrupt)
        {
            MoveTrackNode node = m_currentMoveTrack.GetNode(m_nodeCurrent, direction, m_traversableNodes);

            if (node != null)
            {
                if (m_nodeDestination == null || interrupt)
                {
                    if (m_nodeDestination != null && interrupt)
                    {
                        SetNode(ref m_nodeDestination, null);
                    }
                    OnStartMoving(node);
                    return;
                }
            }
            OnStopMoving();
        }

        /// <summary>
        /// Fraction of the node-to-node distance already covered, subtracted from the current fixed
        /// time. Example: a block halfway along, with both speed factors at 1, starts with
        /// MovementProgress 0.5 rather than jumping back. A block sitting on its node gives 0.
        /// </summary>
        float GetLerpStartTime()
        {
            float octile = (this.transform.position - m_nodeCurrent.WorldPosition).magnitude / (m_nodeDestination.WorldPosition - m_nodeCurrent.WorldPosition).magnitude;
            return Time.fixedTime - octile;
        }

        #region Movement Event Wrappers

        /// <summary>
        /// The destination is occupied before GetLerpStartTime runs, because that method reads
        /// m_nodeDestination. Movement VFX and loop sound start only if not already active, so a
        /// chained push keeps them going.
        /// </summary>
        private void OnStartMoving(MoveTrackNode destinationNode)
        {
            m_movementState = MovementState.Moving;
            SetNode(ref m_nodeDestination, destinationNode);
            m_moveStartTime = GetLerpStartTime();
            UpdateFunction = OnShouldMove;

            if (m_vfxMovement == null)
            {
                m_vfxMovement = GetVFXObject(m_vfxMovementPrefab);
            }
            if (!m_sndBlkMoving)
            {
                StartMovingSnd();
            }
        }

        void OnNodeReached()
        {
            // The previous node is kept so a continued push can compute its direction from it to
            // the block's new position, which gives the same cardinal direction again.
            MoveTrackNode currentNode = m_nodeCurrent;
            
            // Vacates the old node and occupies the reached one. m_nodeDestination is then cleared
            // directly rather than through SetNode, because that would vacate the node now held as
            // current.
            SetNode(ref m_nodeCurrent, m_nodeDestination);
            m_nodeDestination = null;
            m_movementDepth--;
            m_overrideSpeed = 0;
            m_movementState = MovementState.Idle;

            // On a Drop node the block leaves the track and falls. OnStopMoving runs after
            // OnStartFalling has set the falling flag, so the move loop stops without its end
            // sound.
            if (m_nodeCurrent.CurrentElement == NodeElementalType.Drop)
            {
                ExitTrack();
                m_movementState = MovementState.Falling;
                OnStartFalling();
                OnStopMoving();
            }
            else if (ShouldContinue)
            {
                // Example: a push of depth 2 reaches its first node with depth 1 and continues
                // here, then stops at the second node unless ice keeps it going.
                Push(currentNode.WorldPosition, (int)m_movementDepth);
            }
            else
            {
                UpdateFunction = null;
                OnStopMoving();
            }
        }

        /// <summary>
        /// Stops and releases the looping movement effect, then spawns and plays the stop effect at
        /// the block.
        /// </summary>
        private void OnStopMoving()
        {
            if (m_vfxMovement != null)
            {
                m_vfxMovement.Stop();
                m_vfxMovement = null;
            }
            GetVFXObject(m_vfxStopPrefab);
            StopMovingSnd();
        }

        void OnShouldMove()
        {
            if (m_nodeDestination != null)
            {
                // Lerps while progress is at most 1. Past that it snaps to the destination so no
                // overshoot is drawn, then handles arrival.
                if (MovementProgress <= 1)
                {
                    this.transform.position = Vector3.Lerp(m_nodeCurrent.WorldPosition, m_nodeDestination.WorldPosition, MovementProgress);
                }
                else
                {
                    this.transform.position = m_nodeDestination.WorldPosition;
                    OnNodeReached();
                }
            }
        }

        /// <summary>
        /// Installs OnShouldFall, then casts up to 50 units down on the Navigation layer, skipping
        /// the block's own transform. If no hit is found it logs, and the block falls toward
        /// whatever m_groundingDestination already holds.
        /// </summary>
        private void OnStartFalling()
        {

            StartFallSnd();
            m_sndBlkFalling = true;
            UpdateFunction = OnShouldFall;
            RaycastHit[] hits = Physics.RaycastAll(new Ray(this.transform.position, Vector3.down), 50, m_groundingMask);
            bool isFound = false;

            if (hits != null && hits.Length > 0)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    if (hits[i].transform != this.transform)
                    {
                        isFound = true;
                        m_groundingDestination = hits[i].point;
                        break;
                    }
                }
            }

            if (!isFound)
            {
                Debug.LogError("No suitable surface located for a movable block to land on.");
            }

            // A fixed downward velocity rather than gravity, so the fall runs at constant speed.
            m_rigidbody.velocity = Vector3.down * 9.8f;
        }

        void OnShouldFall()
        {
            // Velocity is set again every step to hold the constant speed.
            m_rigidbody.velocity = Vector3.down * 9.8f;
            // Landing is a distance test against the precomputed squared threshold. The block is
            // then snapped to the exact ground point.
            if ((m_groundingDestination - this.transform.position).sqrMagnitude < m_sqrGroundingThreshold)
            {
                UpdateFunction = null;
                this.transform.position = m_groundingDestination;
                SetMovementState(MovementState.Idle);
                if (m_sndBlkFalling)
                {
                    StartLandSnd();
                }
            }
        }

        #endregion

        #region Collision Event Wrappers

        /// <summary>
        /// Binds the block to the first MoveTrack trigger it enters and occupies the node under its
        /// position. While it is bound, other tracks are ignored.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            MoveTrack track = other.gameObject.GetComponent<MoveTrack>();
            if (track != null)
            {
                if (m_currentMoveTrack == null)
                {
                    m_currentMoveTrack = track;
                    Vector3 trackPos = m_currentMoveTrack.GetTrackPositionFromWorldPosition(this.transform.position);
                    SetNode(ref m_nodeCurrent, m_currentMoveTrack.GetNodeAtPosition(trackPos));
                }
                else if (track != m_currentMoveTrack)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Leaving the bound track releases the current node and unbinds the block.
        /// </summary>
        private void OnTriggerExit(Collider other)
        {
            MoveTrack track = other.gameObject.GetComponent<MoveTrack>();
            if (track == m_currentMoveTrack)
            {
                ExitTrack();
            }
        }

        /// <summary>
        /// Clears only the current node and the track. The destination field is left as is.
        /// </summary>
        private void ExitTrack()
        {
            SetNode(ref m_nodeCurrent, null);
            m_currentMoveTrack = null;
        }

        /// <summary>
        /// Every node assignment goes through here so the old node is vacated and the new one
        /// occupied. Passing null just vacates.
        /// </summary>
        private void SetNode(ref MoveTrackNode targetNode, MoveTrackNode node)
        {
            if (targetNode != null)
            {
                targetNode.Vacate(this);
            }

            targetNode = node;

            if (targetNode != null)
            {
                targetNode.Occupy(this);
            }
        }

        #endregion

        #region Reversion Methods

        /// <summary>
        /// The timer restarts on each new non-Standard state, so repeated hits extend it. Example:
        /// with a delay of 5, hits at t=0 and t=3 revert the block at t=8. The revert call passes
        /// Standard, so it does not start another timer.
        /// </summary>
        private void OnInteractionHandled(ElementalState newState)
        {
            SetState(newState);

            if (m_blockState != ElementalState.Standard && m_elementalStateResetDelay > 0)
            {
                m_sndStateChanged = true;
                IdleSnd();

                if (m_timer.IsRunning)
                {
                    m_timer.Stop();
                }

                m_timer.Start(m_elementalStateResetDelay, () =>
                {
                    OnInteractionHandled(ElementalState.Standard);
                    m_sndStateChanged = false;
                    IdleSnd();
                });
            }
        }


        #endregion

        #region VFX

        /// <summary>
        /// Takes a pooled instance, parents it at the block's origin, points its right axis along
        /// the push direction and plays it. It returns null when the pool has none.
        /// </summary>
        VFXObject GetVFXObject(VFXObject prefab)
        {
            VFXObject vfx = VFXPool.Instance.GetFromPool(prefab);
            if (vfx != null)
            {
                vfx.transform.parent = this.transform;
                vfx.transform.localPosition = Vector3.zero;
                vfx.transform.right = m_movementDirection;
                vfx.Play();
            }
            return vfx;
        }

        #endregion

        #region Block Sounds

        /// <summary>
        /// Stops all nine sound events, used when the block is disabled.
        /// </summary>
        private void StopAllAudio()
        {
            ActionSoundEvent(ref m_sndMoveLoopStandardEvent, AudioAction.Stop);
            ActionSoundEvent(ref m_sndMoveEndStandardEvent, AudioAction.Stop);
            ActionSoundEvent(ref m_sndMoveFallStandardEvent, AudioAction.Stop);
            ActionSoundEvent(ref m_sndMoveLandStandardEvent, AudioAction.Stop);
            ActionSoundEvent(ref m_sndMoveLoopChangedEvent, AudioAction.Stop);
            ActionSoundEvent(ref m_sndMoveEndChangedEvent, AudioAction.Stop);
            ActionSoundEvent(ref m_sndMoveFallChangedEvent, AudioAction.Stop);
            ActionSoundEvent(ref m_sndMoveLandChangedEvent, AudioAction.Stop);
            ActionSoundEvent(ref m_sndIdleLoopEvent, AudioAction.Stop);
        }

        #region Core Block States
        /// <summary>
        /// Plays the idle loop when the changed flag matches m_sndIsIdleChanged. Otherwise it stops
        /// the loop, but only if it was started.
        /// </summary>
        private void IdleSnd()
        {
            if (m_sndIsIdleChanged)
            {
                if (m_sndStateChanged)
                {
                    ActionSoundEvent(ref m_sndIdleLoopEvent, AudioAction.Play);
                    m_sndIdlePlaying = true;
                }
                else if (m_sndIdlePlaying)
                {
                    ActionSoundEvent(ref m_sndIdleLoopEvent, AudioAction.Stop);
                }
            }
            else
            {
                if (!m_sndStateChanged)
                {
                    ActionSoundEvent(ref m_sndIdleLoopEvent, AudioAction.Play);
                    m_sndIdlePlaying = true;
                }
                else if (m_sndIdlePlaying)
                {
                    ActionSoundEvent(ref m_sndIdleLoopEvent, AudioAction.Stop);
                }
            }
        }
        #endregion

        #region Movement State

        /// <summary>
        /// The loop variant is chosen from the state when movement starts.
        /// </summary>
        private void StartMovingSnd()
        {
            m_sndBlkMoving = true;

            if (!m_sndStateChanged)
            {
                ActionSoundEvent(ref m_sndMoveLoopStandardEvent, AudioAction.Play);
            }
            else
            {
                ActionSoundEvent(ref m_sndMoveLoopChangedEvent, AudioAction.Play);
            }
        }

        private void StopMovingSnd()
        {
            m_sndBlkMoving = false;

            // During a fall only the loop stops, and landing plays its own sound later.
            if (m_sndBlkFalling)
            {
                if (!m_sndStateChanged)
                {
                    ActionSoundEvent(ref m_sndMoveLoopStandardEvent, AudioAction.Stop);
                }
                else
                {
                    ActionSoundEvent(ref m_sndMoveLoopChangedEvent, AudioAction.Stop);
                }
            }
            else
            {
                if (!m_sndStateChanged)
                {
                    // Both loop variants are stopped because the state may have changed since the
                    // loop started. The end sound follows the current state.
                    ActionSoundEvent(ref m_sndMoveLoopStandardEvent, AudioAction.Stop);
                    ActionSoundEvent(ref m_sndMoveLoopChangedEvent, AudioAction.Stop);
                    ActionSoundEvent(ref m_sndMoveEndStandardEvent, AudioAction.Play);
                }
                else
                {
                    ActionSoundEvent(ref m_sndMoveLoopStandardEvent, AudioAction.Stop);
                    ActionSoundEvent(ref m_sndMoveLoopChangedEvent, AudioAction.Stop);
                    ActionSoundEvent(ref m_sndMoveEndChangedEvent, AudioAction.Play);
                }
            }          
        }

        private void StartFallSnd()
        {
            if (!m_sndStateChanged)
            {
                ActionSoundEvent(ref m_sndMoveFallStandardEvent, AudioAction.Play);
            }
            else
            {
                ActionSoundEvent(ref m_sndMoveFallChangedEvent, AudioAction.Play);
            }
        }

        private void StartLandSnd()
        {
            // Clears the falling flag so a later stop plays its normal end sound.
            m_sndBlkFalling = false;

            if (!m_sndStateChanged)
            {
                ActionSoundEvent(ref m_sndMoveLandStandardEvent, AudioAction.Play);
            }
            else
            {
                ActionSoundEvent(ref m_sndMoveLandChangedEvent, AudioAction.Play);
            }
        }
        #endregion

        #endregion
    }
}
