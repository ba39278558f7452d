/*
 * Drives a character's Unity Animator from gameplay code and applies the animator's root motion to
 * the character. Awake caches the Animator, Rigidbody, SurfaceTracker and CharacterStatus, hooks
 * the airstrike events and snapshots the controller's parameter list. Most public methods then
 * check a parameter hash against that snapshot with HasParameter before setting or reading it, so
 * one component can drive controllers that define different subsets of parameters. OnAnimatorMove
 * turns each frame's root-motion delta into Rigidbody velocity or a direct position change, scaled
 * by the status movement-speed modifier, and holds back translation while SetBeingKnockedBack is
 * on. Some parameters also serve as stored state that other code reads back, such as AI State,
 * CombatPattern, Can Block and the boss room interaction flags.
 */
using UnityEngine;
using UnityEngine.AI;


namespace Sellaren.Dragon
{
    /// <summary>
    /// Manages both ally and enemy character animation
    /// </summary>
    public class CharacterAnimatorController : MonoBehaviour
    {
        /// <summary>
        /// Fetches the Animator lazily on first access, so other components can reach it even if
        /// they ask before this component's Awake has run; afterwards the cached field is returned.
        /// Methods inside this class use m_animator directly rather than going through this
        /// property.
        /// </summary>
        public Animator Animator
        {
            get
            {
                if( m_animator == null )
                {
                    m_animator = GetComponent<Animator>();
                }

                return m_animator;
            }
        }

        #region Animation Tags
        /// <summary>
        /// Parameter hashes are computed once per instance from the parameter names, and the
        /// methods below pass these ints instead of strings. A hash only has an effect if the
        /// controller defines a parameter with exactly that name, so renaming a parameter in the
        /// controller means changing the string here too.
        /// </summary>
        private int m_animIsMovingID = Animator.StringToHash( "Is Moving" );
        private int m_animIsRotatingID = Animator.StringToHash( "Is Rotating" );

        private int m_animMoveDirectionXID = Animator.StringToHash( "Move Direction X" );
        private int m_animMoveDirectionZID = Animator.StringToHash( "Move Direction Z" );

        /// <summary>
        /// The protected hashes here and below can be reached from subclasses, so they can drive
        /// the same attack, sprint and block parameters directly.
        /// </summary>
        protected int m_animCanAttackID = Animator.StringToHash( "Can Attack" );
        private int m_animAttackID = Animator.StringToHash( "Attack" );
        private int m_animChargeAttackID = Animator.StringToHash( "Charge Attack" );
        private int m_animComboLevelID = Animator.StringToHash( "Combo Level" );

        private int m_animCombatPatternID = Animator.StringToHash("CombatPattern");
        private int m_animWeaponTypeID = Animator.StringToHash("Weapon Type");


        protected int m_animWantToSprintID = Animator.StringToHash( "Want To Sprint" );
        protected int m_animSprintID = Animator.StringToHash( "Sprint" );
        protected int m_animWantToBlockID = Animator.StringToHash( "Want To Block" );
        protected int m_animCanBlockID = Animator.StringToHash( "Can Block" );
        protected int m_animBlockID = Animator.StringToHash( "Block" );
        private int m_animDodgeDirectionID = Animator.StringToHash( "Dodge Direction" );

        /// <summary>
        /// TakeHit and TakeHitFlinch write the hit direction, heaviness and block-state values
        /// together; Hit Given and Hit Player are raised separately by TriggerHitGivenAnimation and
        /// triggerHitPlayer.
        /// </summary>
        private int m_animHitID = Animator.StringToHash( "Hit" );
        private int m_animFlinchID = Animator.StringToHash("Flinch");
        private int m_animBlockedHitStateID = Animator.StringToHash( "Blocked Hit State" );
        private int m_animIsHeavyHitID = Animator.StringToHash( "Is Heavy Hit" );
        private int m_animHitDirectionXID = Animator.StringToHash( "Hit Direction X" );
        private int m_animHitDirectionZID = Animator.StringToHash( "Hit Direction Z" );
        private int m_animAttackDeflectedID = Animator.StringToHash( "Attack Deflected" );
        private int m_animHitByCharacterID = Animator.StringToHash( "Hit By Character" );
        private int m_animHitGivenID = Animator.StringToHash( "Hit Given" );
        private int m_animExhaustedID = Animator.StringToHash( "Exhausted" );


        private int m_animKnockOutID = Animator.StringToHash( "Knock Out" );
        private int m_animReviveID = Animator.StringToHash( "Revive" );
        private int m_animCheckpointReviveID = Animator.StringToHash( "Checkpoint Revive" );

        private int m_animIsTrappedID = Animator.StringToHash( "Is Trapped" );

        private int m_animIsAirstrikeID = Animator.StringToHash( "Is Airstrike" );
        private int m_animCallAirstrikeID = Animator.StringToHash( "Call Airstrike" );

        private int m_animSpawnTrapID = Animator.StringToHash( "Spawn Trap" );

        /// <summary>
        /// Holds an AIStateMachineBody.AIState cast to int; this class keeps the AI state only in
        /// this animator parameter, and GetCurrentAIState reads it back from there.
        /// </summary>
        private int m_animAISTATEID = Animator.StringToHash( "AI State" );

        private int m_animSetFreeID = Animator.StringToHash( "Set Free" );
        private int m_animFreeID = Animator.StringToHash("Free");

		private int m_animIsVisableID = Animator.StringToHash("Is Visable");

        private int m_animApplyStatusEffectID = Animator.StringToHash( "Apply Status Effect" );
        private int m_animStatusEffectID = Animator.StringToHash( "Status Effect" );
        private int m_animShockedID = Animator.StringToHash( "Shocked" );
        private int m_animIsStunnedID = Animator.StringToHash( "Is Stunned" );

        private int m_animEmoteID = Animator.StringToHash( "Emote" );
        private int m_animEmoteTypeID = Animator.StringToHash( "Emote Type" );
        private int m_animCelebrateID = Animator.StringToHash( "Celebrate" );

        /// <summary>
        /// Bools and triggers come in matching sets of three, picked by a zero-based vial index in
        /// SetVialBroken.
        /// </summary>
        private int m_animVialDestroyedID = Animator.StringToHash( "Vial Destroyed" );
        private int m_animVialBroken1ID = Animator.StringToHash("Vial Broken 1");
        private int m_animVialBroken2ID = Animator.StringToHash("Vial Broken 2");
        private int m_animVialBroken3ID = Animator.StringToHash("Vial Broken 3");
        private int m_animVialBrokenTrigger1ID = Animator.StringToHash("Vial Broken Trigger 1");
        private int m_animVialBrokenTrigger2ID = Animator.StringToHash("Vial Broken Trigger 2");
        private int m_animVialBrokenTrigger3ID = Animator.StringToHash("Vial Broken Trigger 3");

        /// <summary>
        /// Ten bools picked by a zero-based index from 0 to 9 in SetBossRoomInteraction and
        /// GetBossRoomInteraction.
        /// </summary>
        private int m_animBossRoomInteraction1ID = Animator.StringToHash("Boss Room Interaction 1");
        private int m_animBossRoomInteraction2ID = Animator.StringToHash("Boss Room Interaction 2");
        private int m_animBossRoomInteraction3ID = Animator.StringToHash("Boss Room Interaction 3");
        private int m_animBossRoomInteraction4ID = Animator.StringToHash("Boss Room Interaction 4");
        private int m_animBossRoomInteraction5ID = Animator.StringToHash("Boss Room Interaction 5");
        private int m_animBossRoomInteraction6ID = Animator.StringToHash("Boss Room Interaction 6");
        private int m_animBossRoomInteraction7ID = Animator.StringToHash("Boss Room Interaction 7");
        private int m_animBossRoomInteraction8ID = Animator.StringToHash("Boss Room Interaction 8");
        private int m_animBossRoomInteraction9ID = Animator.StringToHash("Boss Room Interaction 9");
        private int m_animBossRoomInteraction10ID = Animator.StringToHash("Boss Room Interaction 10");

        private int m_animReenterID = Animator.StringToHash("Re-enter");
        private int m_animHitPlayerID = Animator.StringToHash("Hit Player");
        private int m_animChainBrokeID = Animator.StringToHash("Chain Broke");

        /// <summary>
        /// These values reach the Blocked Hit State integer as 0, 1 or 2, so their numbering has to
        /// match the conditions used in the animator controller.
        /// </summary>
        public enum BlockAnimState { None = 0, Blocked = 1, Broken = 2 }

        #endregion

        /// <summary>
        /// Assigned in Awake or on first use of the Animator property; most methods assume it is
        /// already set when they run.
        /// </summary>
        protected Animator m_animator;
        private Rigidbody m_rigidbody;
        /// <summary>
        /// Provides the knocked-out flag checked by the airstrike handler and the movement-speed
        /// modifier applied to root motion.
        /// </summary>
        protected CharacterStatus m_status;

        /// <summary>
        /// True when the GameObject's tag is AI at Awake time; a later change of tag is not picked
        /// up.
        /// </summary>
        private bool m_isAI;
        /// <summary>
        /// While true, OnAnimatorMove still applies root rotation but skips root translation, so
        /// whatever moves the character during knockback is not overwritten every frame.
        /// </summary>
        private bool m_beingKnockedBack;

        protected SurfaceTracker m_surfaceTracker;

        protected DragonGame m_game;
        protected DragonInputManager m_input;

        /// <summary>
        /// Snapshot of the controller's parameters taken by SetupAnimator. Every HasParameter guard
        /// reads this array, so if the runtime controller is swapped the guards use the old list
        /// until SetupAnimator runs again.
        /// </summary>
        protected AnimatorControllerParameter[] m_animatorParameters;

        /// <summary>
        /// Caches sibling components, records whether this is an AI by its tag, subscribes to the
        /// airstrike events and snapshots the parameters. The snapshot must exist before any
        /// guarded method runs, so a derived class that overrides Awake needs to call this base
        /// version.
        /// </summary>
        protected virtual void Awake()
        {
            m_animator = GetComponent<Animator>();
            m_rigidbody = GetComponent<Rigidbody>();
            m_surfaceTracker = GetComponent<SurfaceTracker>();
            m_status = GetComponent<CharacterStatus>();

            m_isAI = CompareTag( "AI" );

            AirstrikeEvents.OnAirstrikeBegin += OnAirstrikeBegin;
            AirstrikeEvents.OnAirstrikeFinished += OnAirstrikeFinished;
            // The stop-being-afraid event reuses the finished handler, so either event clears Is
            // Airstrike.
            AirstrikeEvents.OnAirstrikeStopBeingAfraid += OnAirstrikeFinished;
            
            SetupAnimator();
        }

        /// <summary>
        /// Removes the same three handlers that Awake added, so the airstrike events stop calling
        /// into a destroyed component; overrides should call this base version.
        /// </summary>
        protected virtual void OnDestroy()
        {
            AirstrikeEvents.OnAirstrikeBegin -= OnAirstrikeBegin;
            AirstrikeEvents.OnAirstrikeFinished -= OnAirstrikeFinished;
            AirstrikeEvents.OnAirstrikeStopBeingAfraid -= OnAirstrikeFinished;
        }

        /// <summary>
        /// Fires Call Airstrike and sets Is Airstrike on any character except an AI that is already
        /// knocked out, which is left untouched. A knocked-out character without the AI tag is not
        /// filtered and still reacts.
        /// </summary>
        private void OnAirstrikeBegin(Airstrike airstrike)
        {
            if( m_isAI && m_status.IsKnockedOut ) { return; }

            if( m_animatorParameters.HasParameter( m_animCallAirstrikeID ) )
            {
                m_animator.SetTrigger( m_animCallAirstrikeID );
            }
            if( m_animatorParameters.HasParameter( m_animIsAirstrikeID ) )
            {
                m_animator.SetBool( m_animIsAirstrikeID, true );
            }
        }

        /// <summary>
        /// Clears only the Is Airstrike bool; Call Airstrike is a trigger and is not reset here.
        /// </summary>
        private void OnAirstrikeFinished()
        {
            if( m_animatorParameters.HasParameter( m_animIsAirstrikeID ) )
            {
                m_animator.SetBool( m_animIsAirstrikeID, false );
            }
        }

        /// <summary>
        /// The global game and input references are fetched in Start, after every object's Awake
        /// has run. This class never reads them itself; they are protected for subclasses.
        /// </summary>
        void Start()
        {
            m_game = DragonGlobalAccessor.DragonGame;
            m_input = DragonGlobalAccessor.DragonInputManager;
        }


        /// <summary>
        /// Public so callers can refresh the cached parameter list after assigning a different
        /// runtime controller to the Animator.
        /// </summary>
        public void SetupAnimator()
        {
            m_animatorParameters = m_animator.parameters;
        }

        /// <summary>
        /// Because this callback exists, Unity passes root motion to this method instead of
        /// applying it to the transform itself. Rotation is applied on every call, even during
        /// knockback or on frames with no translation.
        /// </summary>
        void OnAnimatorMove()
        {
            transform.rotation = transform.rotation * m_animator.deltaRotation;

            // Returning on a zero delta leaves the Rigidbody velocity untouched on frames without
            // root translation, instead of writing zero into it.
            if( m_animator.deltaPosition == Vector3.zero || m_beingKnockedBack ) { return; }

            if( m_rigidbody != null )
            {
                // Converts this frame's translation into a speed: 0.05 units moved over a 0.02 s
                // frame gives 2.5 units per second.
                Vector3 velocity = m_animator.deltaPosition / Time.deltaTime;

                if( m_surfaceTracker.HasGround )
                {
                    // On ground the velocity is flattened onto the surface plane, so root motion
                    // follows slopes instead of pushing into or away from them.
                    velocity = Vector3.ProjectOnPlane( velocity, m_surfaceTracker.CurrentSurfaceNormal );
                }
                else
                {
                    // Velocity is rewritten every frame, so this gives a constant 9.8 units per
                    // second downward while airborne, not an accelerating fall.
                    velocity.y -= 9.8f;
                }

                // The movement-speed modifier scales the result: with a modifier of 1.2, the 2.5
                // units per second above becomes 3.0.
                m_rigidbody.velocity = velocity * m_status.GetModifier( ItemBonusStat.MovementSpeed );
            }
            else
            {
                // Without a Rigidbody the delta is added to the position directly, scaled by the
                // same modifier, with no surface projection and no downward term.
                transform.position += m_animator.deltaPosition * m_status.GetModifier( ItemBonusStat.MovementSpeed );
            }
        }

        /// <summary>
        /// Nothing in this class changes the flag on its own, so the caller has to set it back to
        /// false when knockback ends for root translation to resume.
        /// </summary>
        public void SetBeingKnockedBack( bool beingKnockedBack )
        {
            m_beingKnockedBack = beingKnockedBack;
        }

        #region Movement

        /// <summary>
        /// Is Moving and Is Rotating keep their last value until the caller changes them again.
        /// </summary>
        public void UpdateIsMoving( bool isMoving )
        {
            if( m_animatorParameters.HasParameter( m_animIsMovingID ) )
            {
                m_animator.SetBool( m_animIsMovingID, isMoving );
            }
        }

        public void UpdateIsRotating( bool isRotating )
        {
            if( m_animatorParameters.HasParameter( m_animIsRotatingID ) )
            {
                m_animator.SetBool( m_animIsRotatingID, isRotating );
            }
        }

        #endregion // Movement

        #region Attack - Combos

        /// <summary>
        /// Sets the combo step and fires Attack together, then clears Charge Attack so a leftover
        /// charge state is not combined with the combo step. Attack only fires when both Combo
        /// Level and Attack exist; the charge reset is guarded on its own.
        /// </summary>
        public void ComboAttack( int comboLevel )
        {
            if( m_animatorParameters.HasParameter( m_animComboLevelID ) && 
                m_animatorParameters.HasParameter( m_animAttackID ) )
            {
                m_animator.SetInteger( m_animComboLevelID, comboLevel );
                m_animator.SetTrigger( m_animAttackID );
            }

            if( m_animatorParameters.HasParameter( m_animChargeAttackID ) )
            {
                m_animator.SetBool( m_animChargeAttackID, false );
            }
        }

        /// <summary>
        /// Fires Attack without changing Combo Level, so the step left by the last ComboAttack,
        /// BeginChargeAttack or EndAttack stays in effect.
        /// </summary>
        public void Attack()
        {
            if( m_animatorParameters.HasParameter( m_animComboLevelID ) )
            {
                m_animator.SetTrigger( m_animAttackID );
            }
        }

        /// <summary>
        /// Sets the charge bool and resets the combo step to 0. Passing true fires Attack at once;
        /// passing false clears any Attack trigger still waiting from earlier input, since Unity
        /// triggers stay set until a transition consumes them.
        /// </summary>
        public void BeginChargeAttack( bool setAttackTrigger )
        {
            if( m_animatorParameters.HasParameter( m_animChargeAttackID ) )
            {
                m_animator.SetBool( m_animChargeAttackID, true );
                m_animator.SetInteger( m_animComboLevelID, 0 );

                if( setAttackTrigger )
                {
                    m_animator.SetTrigger( m_animAttackID );
                }
                else
                {
                    m_animator.ResetTrigger( m_animAttackID );
                }
            }
        }

        /// <summary>
        /// Makes the same parameter changes as BeginChargeAttack(true), but only when both Attack
        /// and Charge Attack exist.
        /// </summary>
        public void ExecuteChargeAttack()
        {
            if( m_animatorParameters.HasParameter( m_animAttackID ) &&
                m_animatorParameters.HasParameter( m_animChargeAttackID ) )
            {
                m_animator.SetBool( m_animChargeAttackID, true );
                m_animator.SetInteger( m_animComboLevelID, 0 );
                m_animator.SetTrigger( m_animAttackID );
            }
        }

        /// <summary>
        /// Clears the charge bool. By default a pending Attack trigger survives so a queued attack
        /// can still play; passing true discards it as well.
        /// </summary>
        public void CancelChargeAttack( bool resetAttackTrigger = false )
        {
            if( m_animatorParameters.HasParameter( m_animAttackID ) &&
                m_animatorParameters.HasParameter( m_animChargeAttackID ) )
            {
                if( resetAttackTrigger )
                {
                    m_animator.ResetTrigger( m_animAttackID );
                }

                m_animator.SetBool( m_animChargeAttackID, false );
            }
        }

        /// <summary>
        /// Empty hook for subclasses; nothing in this class calls it.
        /// </summary>
        public virtual void OnStartAttack()
        {
            
        }

        /// <summary>
        /// Puts the attack parameters back at rest: no pending Attack, combo step 0, no charge and
        /// no pending Hit Given. Overrides should call this base version so these resets still
        /// happen.
        /// </summary>
        public virtual void EndAttack()
        {
            if( m_animatorParameters.HasParameter( m_animAttackID ) && 
                m_animatorParameters.HasParameter( m_animComboLevelID ) )
            {
                m_animator.ResetTrigger( m_animAttackID );
                m_animator.SetInteger( m_animComboLevelID, 0 );
            }

            if( m_animatorParameters.HasParameter( m_animChargeAttackID ) )
            {
                m_animator.SetBool( m_animChargeAttackID, false );
            }

            if( m_animatorParameters.HasParameter( m_animHitGivenID ) )
            {
                m_animator.ResetTrigger( m_animHitGivenID );
            }
        }

        #endregion // Attack - Combos

        #region Blocking

        /// <summary>
        /// Block fires once to enter blocking while Want To Block stays true to hold it;
        /// StopBlocking reverses both, clearing the trigger in case no transition consumed it.
        /// </summary>
        public void Block()
        {
            if( m_animatorParameters.HasParameter( m_animBlockID ) &&
                m_animatorParameters.HasParameter( m_animWantToBlockID ) )
            {
                m_animator.SetTrigger( m_animBlockID );
                m_animator.SetBool( m_animWantToBlockID, true );
            }
        }

        public void StopBlocking()
        {
            if( m_animatorParameters.HasParameter( m_animBlockID ) &&
                m_animatorParameters.HasParameter( m_animWantToBlockID ) )
            {
                m_animator.ResetTrigger( m_animBlockID );
                m_animator.SetBool( m_animWantToBlockID, false );
            }
        }

        /// <summary>
        /// Reads Can Block back from the animator, so the answer is whatever the controller last
        /// holds for that bool; a controller without the parameter never allows blocking.
        /// </summary>
        public bool CanBlock()
        {
            if( m_animatorParameters.HasParameter( m_animCanBlockID ) )
            {
                return m_animator.GetBool( m_animCanBlockID );
            }

            return false;
        }

        #endregion // Blocking

        #region Sprint and Dodge

        /// <summary>
        /// Dodging reuses the sprint parameters: Sprint fires, Want To Sprint goes true and Dodge
        /// Direction receives the caller's integer unchanged. All three parameters must exist,
        /// otherwise nothing is set.
        /// </summary>
        public void Dodge( int direction )
        {
            if( m_animatorParameters.HasParameter( m_animSprintID ) && 
                m_animatorParameters.HasParameter( m_animWantToSprintID ) &&
                m_animatorParameters.HasParameter( m_animDodgeDirectionID ) )
            {
                m_animator.SetTrigger( m_animSprintID );
                m_animator.SetBool( m_animWantToSprintID, true );
                m_animator.SetInteger( m_animDodgeDirectionID, direction );
            }
        }

        /// <summary>
        /// Clears both sprint parameters; Dodge Direction keeps its last value until the next
        /// Dodge.
        /// </summary>
        public void EndDodge()
        {
            if( m_animatorParameters.HasParameter( m_animSprintID ) &&
                m_animatorParameters.HasParameter( m_animWantToSprintID ) )
            {
                m_animator.ResetTrigger( m_animSprintID );
                m_animator.SetBool( m_animWantToSprintID, false );
            }
        }

        /// <summary>
        /// When sprinting is requested, any pending Sprint trigger, such as one left by Dodge, is
        /// cleared first so only the bool is set; when sprinting stops, only the bool changes.
        /// </summary>
        public void WantToSprint( bool doWeWantToSprint )
        {
            if( m_animatorParameters.HasParameter( m_animSprintID ) &&
                m_animatorParameters.HasParameter( m_animWantToSprintID ) )
            {
                if( doWeWantToSprint )
                {
                    m_animator.ResetTrigger( m_animSprintID );
                }

                m_animator.SetBool( m_animWantToSprintID, doWeWantToSprint );
            }
        }

        #endregion // Sprint and Dodge

        #region Utility / Hit Reaction / KO
        /// <summary>
        /// Returns normalizedTime of the current state on the given layer; the whole part counts
        /// completed loops, so 1.25 means a quarter of the way through the second loop. This reads
        /// animator state rather than a parameter, so no guard is used.
        /// </summary>
        public float GetCurrentStateNormalisedTime( int layerIndex = 0 )
        {
            return m_animator.GetCurrentAnimatorStateInfo( layerIndex ).normalizedTime;
        }

        /// <summary>
        /// True while the given layer is blending between two states; layer 0 is the base layer.
        /// </summary>
        public bool IsInTransition( int layerIndex = 0 )
        {
            return m_animator.IsInTransition( layerIndex );
        }

        /// <summary>
        /// Writes the two direction floats as passed in; they keep those values until the next
        /// call.
        /// </summary>
        public void UpdateMoveDirection( float xDirection, float zDirection )
        {
            if( m_animatorParameters.HasParameter( m_animMoveDirectionXID ) )
            {
                m_animator.SetFloat( m_animMoveDirectionXID, xDirection );
                m_animator.SetFloat( m_animMoveDirectionZID, zDirection );
            }
        }

        /// <summary>
        /// Stores the AI state as its enum's integer value, so controller transitions can test it
        /// and GetCurrentAIState can read it back.
        /// </summary>
        public void SetAIState( AIStateMachineBody.AIState newState )
        {
            if( m_animatorParameters.HasParameter( m_animAISTATEID ) )
            {
                m_animator.SetInteger( m_animAISTATEID, ( int )newState );
            }
        }

        /// <summary>
        /// Falls back to Idle when the GameObject is inactive or the controller has no AI State
        /// parameter, so callers always receive a defined state.
        /// </summary>
        public AIStateMachineBody.AIState GetCurrentAIState()
        {
            if( gameObject.activeSelf && m_animatorParameters.HasParameter( m_animAISTATEID ) )
            {
                return ( AIStateMachineBody.AIState )m_animator.GetInteger( m_animAISTATEID );
            }

            return AIStateMachineBody.AIState.Idle;
        }

        /// <summary>
        /// Spawn Trap stays as set until the caller passes false.
        /// </summary>
        public void SetSpawnTrap( bool state )
        {
            if( m_animatorParameters.HasParameter( m_animSpawnTrapID ) )
            {
                m_animator.SetBool( m_animSpawnTrapID, state );
            }
        }

        /// <summary>
        /// Exhausted stays as set until the caller passes false.
        /// </summary>
        public void SetExhausted( bool isExhausted )
        {
            if( m_animatorParameters.HasParameter( m_animExhaustedID ) )
            {
                m_animator.SetBool( m_animExhaustedID, isExhausted );
            }
        }

        /// <summary>
        /// Stores the pattern number unchanged for the controller and for GetCombatPattern to read
        /// back.
        /// </summary>
        public void SetCombatPattern(int pattern)
        {
            if( m_animatorParameters.HasParameter( m_animCombatPatternID ) )
            {
                m_animator.SetInteger( m_animCombatPatternID, pattern );
            }
        }

        /// <summary>
        /// Returns -1 when the controller has no CombatPattern parameter, otherwise the value last
        /// stored.
        /// </summary>
        public int GetCombatPattern()
        {
            if( m_animatorParameters.HasParameter( m_animCombatPatternID ) )
            {
                return m_animator.GetInteger( m_animCombatPatternID );
            }
            return -1;
        }

        /// <summary>
        /// Clears Hit Given and Hit Player, each under its own guard, so a controller that defines
        /// only one of them still has that one reset.
        /// </summary>
        public void ResetTriggerHitGivenAnimation()
        {
            if( m_animatorParameters.HasParameter(m_animHitGivenID) )
            {
                m_animator.ResetTrigger( m_animHitGivenID );
            }

            if(m_animatorParameters.HasParameter(m_animHitPlayerID))
            {
                m_animator.ResetTrigger(m_animHitPlayerID);
            }
        }

        /// <summary>
        /// Clears a Hit trigger that no transition has consumed yet.
        /// </summary>
        public void ResetTriggerHitAnimation()
        {
            if(m_animatorParameters.HasParameter(m_animHitID))
            {
                m_animator.ResetTrigger(m_animHitID);
            }
        }

        /// <summary>
        /// Clears a pending Knock Out trigger.
        /// </summary>
        public void ResetTriggerDeathAnimation()
        {
            if(m_animatorParameters.HasParameter(m_animKnockOutID))
            {
                m_animator.ResetTrigger(m_animKnockOutID);
            }
        }

        /// <summary>
        /// Fires Hit Given, which EndAttack and ResetTriggerHitGivenAnimation clear again.
        /// </summary>
        public void TriggerHitGivenAnimation()
        {
            if( m_animatorParameters.HasParameter( m_animHitGivenID ) )
            {
                m_animator.SetTrigger( m_animHitGivenID );
            }
        }

        /// <summary>
        /// Fires Hit alone without writing direction, heaviness or block state, so the values from
        /// the last TakeHit or TakeHitFlinch are still the ones in place.
        /// </summary>
        public void SetHitTrigger()
        {
            if( m_animatorParameters.HasParameter( m_animHitID ) )
            {
                m_animator.SetTrigger( m_animHitID );
            }
        }

        /// <summary>
        /// Writes the hit's direction, heaviness and block outcome and fires Hit in one call, so
        /// transitions taken on Hit see values for this hit rather than a previous one. The
        /// defaults describe a light, unblocked hit with zero direction.
        /// </summary>
        public void TakeHit( float xHitDirection = 0f, float zHitDirection = 0f, bool isHeavyHit = false, BlockAnimState blockedState = BlockAnimState.None )
        {
            if( m_animatorParameters.HasParameter( m_animBlockedHitStateID ) )
            {
                m_animator.SetBool( m_animIsHeavyHitID, isHeavyHit );
                m_animator.SetInteger( m_animBlockedHitStateID, ( int )blockedState );
                m_animator.SetFloat( m_animHitDirectionXID, xHitDirection );
                m_animator.SetFloat( m_animHitDirectionZID, zHitDirection );
                m_animator.SetTrigger( m_animHitID );
            }
        }

        /// <summary>
        /// Writes the same four values as TakeHit but fires Flinch instead of Hit.
        /// </summary>
        public void TakeHitFlinch(float xHitDirection = 0f, float zHitDirection = 0f, bool isHeavyHit = false, BlockAnimState blockedState = BlockAnimState.None)
        {
            if(m_animatorParameters.HasParameter(m_animFlinchID))
            {
                m_animator.SetBool(m_animIsHeavyHitID, isHeavyHit);
                m_animator.SetInteger(m_animBlockedHitStateID, (int)blockedState);
                m_animator.SetFloat(m_animHitDirectionXID, xHitDirection);
                m_animator.SetFloat(m_animHitDirectionZID, zHitDirection);
                m_animator.SetTrigger(m_animFlinchID);
            }
        }

        /// <summary>
        /// Stores the ExplorationCharacterType as its integer value for the controller to test.
        /// </summary>
        public void SetHitByCharacter( ExplorationCharacterType characterType )
        {
            if( m_animatorParameters.HasParameter( m_animHitByCharacterID ) )
            {
                m_animator.SetInteger( m_animHitByCharacterID, ( int )characterType );
            }
        }

        /// <summary>
        /// Fires Attack Deflected on this character's animator.
        /// </summary>
        public void AttackWasBlocked()
        {
            if( m_animatorParameters.HasParameter( m_animAttackDeflectedID ) )
            {
                m_animator.SetTrigger( m_animAttackDeflectedID );
            }
        }

        public void ResetTriggerHit()
        {
            if( m_animatorParameters.HasParameter( m_animHitID ) && m_animator != null)
            {
                m_animator.ResetTrigger( m_animHitID );
            }
        }

        /// <summary>
        /// Clears any pending Revive first, so a revive queued earlier cannot play straight after
        /// the knock-out, then fires Knock Out and sets AI State to DoNothing. Both Knock Out and
        /// AI State must exist, otherwise nothing changes.
        /// </summary>
        public void TriggerKOAnimation()
        {
            if( m_animatorParameters.HasParameter( m_animKnockOutID ) && m_animatorParameters.HasParameter( m_animAISTATEID ) )
            {
                m_animator.ResetTrigger( m_animReviveID );
                m_animator.SetTrigger( m_animKnockOutID );
                m_animator.SetInteger( m_animAISTATEID, ( int )AIStateMachineBody.AIState.DoNothing );
            }
        }

        /// <summary>
        /// Is Trapped stays as set until called again with the other value.
        /// </summary>
        public void SetTrappedState( bool isTrapped )
        {
            if( m_animatorParameters.HasParameter( m_animIsTrappedID ) )
            {
                m_animator.SetBool( m_animIsTrappedID, isTrapped );
            }
        }

        /// <summary>
        /// Revive and Checkpoint Revive are separate triggers; TriggerKOAnimation clears only
        /// Revive.
        /// </summary>
        public void TriggerReviveAnimation()
        {
            if( m_animatorParameters.HasParameter( m_animReviveID ) )
            {
                m_animator.SetTrigger( m_animReviveID );
            }
        }

        public void TriggerCheckpointRevive()
        {
            if( m_animatorParameters.HasParameter( m_animCheckpointReviveID ) )
            {
                m_animator.SetTrigger( m_animCheckpointReviveID );
            }
        }

        /// <summary>
        /// Passes the weapon type integer to the controller unchanged.
        /// </summary>
        public void SetWeaponType( int weaponType )
        {
            if( m_animatorParameters.HasParameter( m_animWeaponTypeID ) )
            {
                m_animator.SetInteger( m_animWeaponTypeID, weaponType );
            }
        }
        #endregion // Utility / Hit Reaction / KO

        /// <summary>
        /// Fires Vial Destroyed when the controller defines it.
        /// </summary>
        public void TriggerVialDestroyed()
        {
            if( m_animatorParameters.HasParameter( m_animVialDestroyedID ) )
            {
                m_animator.SetTrigger( m_animVialDestroyedID );
            }
        }

        /// <summary>
        /// Maps a zero-based vial index onto the one-based parameter names: vial 0 uses Vial Broken
        /// 1 and Vial Broken Trigger 1, vial 2 uses set 3. The trigger fires whatever value is, so
        /// SetVialBroken(1, false) clears Vial Broken 2 yet still fires Vial Broken Trigger 2. Any
        /// other index logs an error and changes nothing.
        /// </summary>
        public void SetVialBroken(int vial, bool value = true)
        {
            if(vial == 0)
            {
                if(m_animatorParameters.HasParameter(m_animVialBroken1ID))
                    m_animator.SetBool(m_animVialBroken1ID, value);

                if(m_animatorParameters.HasParameter(m_animVialBrokenTrigger1ID))
                    m_animator.SetTrigger(m_animVialBrokenTrigger1ID);
            }
            else if(vial == 1)
            {
                if(m_animatorParameters.HasParameter(m_animVialBroken2ID))
                    m_animator.SetBool(m_animVialBroken2ID, value);

                if(m_animatorParameters.HasParameter(m_animVialBrokenTrigger2ID))
                    m_animator.SetTrigger(m_animVialBrokenTrigger2ID);
            }
            else if(vial == 2)
            {
                if(m_animatorParameters.HasParameter(m_animVialBroken3ID))
                    m_animator.SetBool(m_animVialBroken3ID, value);

                if(m_animatorParameters.HasParameter(m_animVialBrokenTrigger3ID))
                    m_animator.SetTrigger(m_animVialBrokenTrigger3ID);
            }
            else
            {
                Debug.LogError("No vial to trigger animations on");
            }
        }

        /// <summary>
        /// Fires Apply Status Effect and stores the effect's integer value. Is Stunned becomes true
        /// only for Stunned and false for every other effect, so applying any other effect also
        /// clears the stun flag.
        /// </summary>
        public void TriggerStatusEffect( StatusEffect effect )
        {
            if( m_animatorParameters.HasParameter( m_animApplyStatusEffectID ) )
            {
                m_animator.SetTrigger( m_animApplyStatusEffectID );
                m_animator.SetInteger( m_animStatusEffectID, ( int )effect );
                m_animator.SetBool( m_animIsStunnedID, effect == StatusEffect.Stunned );
            }
        }

        /// <summary>
        /// Fires Shocked; ResetShockEffect clears it again if no transition has consumed it yet.
        /// </summary>
        public void TriggerShockEffect()
        {
            if( m_animatorParameters.HasParameter( m_animShockedID ) )
            {
                m_animator.SetTrigger( m_animShockedID );
            }
        }

        public void ResetShockEffect()
        {
            if( m_animatorParameters.HasParameter( m_animShockedID ) )
            {
                m_animator.ResetTrigger( m_animShockedID );
            }
        }

        /// <summary>
        /// Clears Is Stunned, the flag TriggerStatusEffect sets for Stunned.
        /// </summary>
        public void EndStunnedEffect()
        {
            if( m_animatorParameters.HasParameter( m_animShockedID ) )
            {
                m_animator.SetBool( m_animIsStunnedID, false );
            }
        }

        /// <summary>
        /// Scales playback on every layer. Root motion comes from the playing animation, so 0.5
        /// roughly halves the movement OnAnimatorMove applies and 0 freezes both.
        /// </summary>
        public void SetAnimatorSpeed( float newSpeed )
        {
            m_animator.speed = newSpeed;
        }

        /// <summary>
        /// Emote and Emote Type are set by separate calls, so each keeps its value while the other
        /// changes.
        /// </summary>
        public void SetEmote( bool emote )
        {
            if( m_animatorParameters.HasParameter( m_animEmoteID ) )
            {
                m_animator.SetBool( m_animEmoteID, emote );
            }
        }

        public void SetEmoteType( int emoteType )
        {
            if( m_animatorParameters.HasParameter( m_animEmoteTypeID ) )
            {
                m_animator.SetInteger( m_animEmoteTypeID, emoteType );
            }
        }

        /// <summary>
        /// Fires Celebrate when the controller defines it.
        /// </summary>
        public void Celebrate()
        {
            if( m_animatorParameters.HasParameter( m_animCelebrateID ) )
            {
                m_animator.SetTrigger( m_animCelebrateID );
            }
        }

        /// <summary>
        /// Fires Set Free and sets Free true when Set Free exists; Free is also set by itself when
        /// the controller has Free but not Set Free.
        /// </summary>
        public void triggerFree()
        {
            if(m_animatorParameters.HasParameter(m_animSetFreeID))
            {
                m_animator.SetTrigger( m_animSetFreeID);
                m_animator.SetBool( m_animFreeID, true);
            }

            if (m_animatorParameters.HasParameter(m_animFreeID))
            {
                m_animator.SetBool(m_animFreeID, true);
            }
        }

        /// <summary>
        /// Passes the visibility flag into Is Visable.
        /// </summary>
        public void SetIsVisable(bool visable)
        {
            if( m_animatorParameters.HasParameter( m_animIsVisableID ) )
            {
                m_animator.SetBool( m_animIsVisableID, visable );
            }
        }

        /// <summary>
        /// Maps zero-based interaction 0 to 9 onto Boss Room Interaction 1 to 10, e.g. interaction
        /// 3 sets Boss Room Interaction 4. Any other index logs an error and changes nothing.
        /// </summary>
        public void SetBossRoomInteraction(bool value, int interaction)
        {
            if(interaction == 0)
            {
                if( m_animatorParameters.HasParameter( m_animBossRoomInteraction1ID ) )
                {
                    m_animator.SetBool( m_animBossRoomInteraction1ID, value );
                }
            }
            else if(interaction == 1)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction2ID))
                {
                    m_animator.SetBool(m_animBossRoomInteraction2ID, value);
                }
            }
            else if(interaction == 2)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction3ID))
                {
                    m_animator.SetBool(m_animBossRoomInteraction3ID, value);
                }
            }
            else if(interaction == 3)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction4ID))
                {
                    m_animator.SetBool(m_animBossRoomInteraction4ID, value);
                }
            }
            else if(interaction == 4)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction5ID))
                {
                    m_animator.SetBool(m_animBossRoomInteraction5ID, value);
                }
            }
            else if(interaction == 5)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction6ID))
                {
                    m_animator.SetBool(m_animBossRoomInteraction6ID, value);
                }
            }
            else if(interaction == 6)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction7ID))
                {
                    m_animator.SetBool(m_animBossRoomInteraction7ID, value);
                }
            }
            else if(interaction == 7)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction8ID))
                {
                    m_animator.SetBool(m_animBossRoomInteraction8ID, value);
                }
            }
            else if(interaction == 8)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction9ID))
                {
                    m_animator.SetBool(m_animBossRoomInteraction9ID, value);
                }
            }
            else if(interaction == 9)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction10ID))
                {
                    m_animator.SetBool(m_animBossRoomInteraction10ID, value);
                }
            }
            else
            {
                Debug.LogError("No interaction");
            }

        }

        /// <summary>
        /// Reads the same flags with the same zero-based mapping. Returns false when the animator
        /// is missing, the index is outside 0 to 9 (which also logs an error) or the controller
        /// lacks that parameter, so false does not tell an unset flag from a missing one.
        /// </summary>
        public bool GetBossRoomInteraction(int interaction)
        {
            if(m_animator == null) { return false; }

            if(interaction == 0)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction1ID))
                {
                    return m_animator.GetBool(m_animBossRoomInteraction1ID);
                }
                return false;
            }
            else if(interaction == 1)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction2ID))
                {
                    return m_animator.GetBool(m_animBossRoomInteraction2ID);
                }
                return false;
            }
            else if(interaction == 2)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction3ID))
                {
                    return m_animator.GetBool(m_animBossRoomInteraction3ID);
                }
                return false;
            }
            else if(interaction == 3)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction4ID))
                {
                    return m_animator.GetBool(m_animBossRoomInteraction4ID);
                }
                return false;
            }
            else if(interaction == 4)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction5ID))
                {
                    return m_animator.GetBool(m_animBossRoomInteraction5ID);
                }
                return false;
            }
            else if(interaction == 5)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction6ID))
                {
                    return m_animator.GetBool(m_animBossRoomInteraction6ID);
                }
                return false;
            }
            else if(interaction == 6)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction7ID))
                {
                    return m_animator.GetBool(m_animBossRoomInteraction7ID);
                }
                return false;
            }
            else if(interaction == 7)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction8ID))
                {
                    return m_animator.GetBool(m_animBossRoomInteraction8ID);
                }
                return false;
            }
            else if(interaction == 8)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction9ID))
                {
                    return m_animator.GetBool(m_animBossRoomInteraction9ID);
                }
                return false;
            }
            else if(interaction == 9)
            {
                if(m_animatorParameters.HasParameter(m_animBossRoomInteraction10ID))
                {
                    return m_animator.GetBool(m_animBossRoomInteraction10ID);
                }
                return false;
            }
            else
            {
                Debug.LogError("No interaction");
                return false;
            }
        }

        /// <summary>
        /// Fires Chain Broke when the controller defines it.
        /// </summary>
        public void TriggerChainBroken()
        {
            if(m_animatorParameters.HasParameter(m_animChainBrokeID))
            {
                m_animator.SetTrigger(m_animChainBrokeID);
            }
        }

        /// <summary>
        /// Fires Hit Player, which ResetTriggerHitGivenAnimation clears together with Hit Given.
        /// </summary>
        public void triggerHitPlayer()
        {
            if(m_animatorParameters.HasParameter(m_animHitPlayerID))
            {
                m_animator.SetTrigger(m_animHitPlayerID);
            }
        }

        /// <summary>
        /// Fires Re-enter when the controller defines it; like the other single-trigger methods, it
        /// does nothing otherwise.
        /// </summary>
        public void TriggerReenter()
        {
            if(m_animatorParameters.HasParameter(m_animReenterID))
                m_animator.SetTrigger(m_animReenterID);
        }
    }
}
