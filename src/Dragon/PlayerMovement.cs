/*
 * Moves the player by setting its Rigidbody velocity each physics step, based on movement input,
 * the current MovementState and combat state. It also handles auto-targeting, fall detection and
 * walking to a chest. FixedUpdate picks dodge, attack, traversal or standstill movement. When
 * grounded, each of these projects movement onto the ground normal; when airborne, it subtracts
 * gravity and counts falling time. All of them end in MovePlayer, which applies the MovementSpeed
 * modifier. Auto-targeting picks, within a sphere ahead, the enemy collider closest in angle to
 * the facing, and turns the player toward it. SetupAnimator hands this instance to every
 * MovementStateBehaviour on the animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
    public class PlayerMovement : MonoBehaviour
    {
        [SerializeField]
        private PlayerMovementProperties m_movementProperties;

        [SerializeField]
        private float m_gravity = 9.8f;

        [SerializeField]
        private float m_fallTimeBeforeReSpawn = 2f;

        [SerializeField, ReadOnly]
        private AIStateMachineBodyEnemy m_targetedEnemy;
        [SerializeField, ReadOnly]
        private Transform m_target;        

        /// <summary>
        /// This is the fixed buffer for OverlapSphereNonAlloc, so each search looks at no more than
        /// 20 colliders.
        /// </summary>
        private Collider[] m_colliderCache = new Collider[20];
        private Rigidbody m_rigidbody;
        private DragonInputManager m_input;
        private CharacterAnimatorController m_animatorController;
        private CombatHandler m_combatHandler;
        private SurfaceTracker m_surfaceTracker;
        private CharacterStatus m_status;
        private Player m_player;
        private EnvironmentInteractions m_interactions;

        /// <summary>
        /// This state belongs to CheckForFallingOutOfWorld: whether a fall is being timed, for how
        /// long, and the last position sampled.
        /// </summary>
        private bool m_isFalling;
        private float m_timeFalling;
        private Vector3 m_fallPos;

        private int m_enemyLayerMask;
        /// <summary>
        /// FixedUpdate works this out again on every step.
        /// </summary>
        private bool m_autoTarget;
        private Vector3 m_dodgeDirection = Vector3.zero;
        /// <summary>
        /// This rotation maps the target-to-player vector onto the dodge direction. It is reused
        /// during the dodge so the dodge keeps the same angle relative to the target.
        /// </summary>
        private Quaternion m_autoTargetQuaternionOfDodge;
        private bool m_hasDodgeTargetRotation;

        /// <summary>
        /// This hides Component.transform with a reference cached in Awake. NonSerialized keeps
        /// Unity from saving it.
        /// </summary>
        [System.NonSerialized]
        public Transform transform;
        public Vector3 Velocity => m_rigidbody.velocity;

        private void Awake()
        {
            transform = GetComponent<Transform>();
            m_rigidbody = GetComponent<Rigidbody>();
            m_player = GetComponent<Player>();
            m_animatorController = GetComponent<CharacterAnimatorController>();
            m_combatHandler = GetComponent<CombatHandler>();
            m_surfaceTracker = GetComponent<SurfaceTracker>();
            m_status = GetComponent<CharacterStatus>();
            m_interactions = GetComponent<EnvironmentInteractions>();
            
            // This mask covers only the "Enemy" layer; for example, layer 9 gives 1 << 9 = 512.
            m_enemyLayerMask = 1 << LayerMask.NameToLayer("Enemy");
        }

        private void Start()
        {
            m_input = DragonGlobalAccessor.DragonInputManager;
            SetupAnimator();
        }

        private Vector3 GetMoveInputDirection()
        {
            // Both stick axes are negated to map into world X and Z, and Y is always 0. For
            // example, move (1, 0) gives (-1, 0, 0).
            return new Vector3(-m_input.move.x, 0, -m_input.move.y);
        }
        
        public void SetupAnimator()
        {
            if (m_animatorController != null)
            {
                var behaviours = m_animatorController.Animator.GetBehaviours<MovementStateBehaviour>();
                for (int i = 0, count = behaviours.Length; i < count; i++)
                {
                    behaviours[i].playerMovement = this;
                }
            }
        }

        /// <summary>
        /// The new state is stored on the shared CharacterStatus first. Only Dodge and PlayerAttack
        /// then change facing or dodge data.
        /// </summary>
        public void SetMovementState(MovementState state)
        {
            MovementState lastState = m_status.movementState;
            m_status.movementState = state;
            
            if (state == MovementState.Dodge)
            {
                var inputDir = GetMoveInputDirection();
                // With no input the dodge goes along the current facing; otherwise it uses the
                // normalized input.
                m_dodgeDirection = (inputDir == Vector3.zero ? transform.forward : inputDir.normalized);
                // A dodge out of Strafe keeps the body's facing, while any other dodge turns the
                // player toward the dodge direction.
                if (lastState != MovementState.Strafe)
                {
                    transform.forward = m_dodgeDirection;
                }

                if (m_interactions != null)
                {
                    m_interactions.DestroyCollidingDestructibles();
                }

                // With a live target, the rotation is captured now. Otherwise UpdateDodgeMovement
                // works it out the first time a target appears.
                m_hasDodgeTargetRotation = m_targetedEnemy != null;
                if (m_targetedEnemy != null)
                {
                    m_autoTargetQuaternionOfDodge = Quaternion.FromToRotation(transform.position - m_target.position, m_dodgeDirection);
                }
            }
            else if (state == MovementState.PlayerAttack)
            {
                var inputDir = GetMoveInputDirection();
                // An attack turns the player toward the input, or keeps the current facing when
                // there is no input.
                transform.forward = (inputDir == Vector3.zero ? transform.forward : inputDir.normalized);
            }
        }

        private void FixedUpdate()
        {
            if (m_movementProperties == null)
            {
                Debug.LogError(name + " has no Movement Properties", this);
                return;
            }

            Vector3 movementDirection = GetMoveInputDirection();
            if (m_animatorController != null)
            {
                // IsMoving is updated before the animation-controlled early return, so the
                // animator still sees input in that state.
                m_animatorController.UpdateIsMoving(movementDirection != Vector3.zero);
            }

            // The animation owns movement in this state, so velocity and rotation are left
            // untouched.
            if (m_status.movementState == MovementState.AnimationControlled)
            {
                return;
            }

            // Auto-targeting is on while block is held, or while a Human character is attacking.
            m_autoTarget = m_input.blockPressed || (m_combatHandler.IsAttacking && m_player.CharacterType == ExplorationCharacterType.Human);

            if (!m_autoTarget)
            {
                ResetAutoTarget();
            }

            // The order of priority is dodge, then attack, then traversal. During a controller
            // switch the velocity is zeroed instead.
            if (m_status.movementState == MovementState.Dodge)
            {
                UpdateDodgeMovement();
            }
            else if (m_combatHandler.IsAttacking)
            {
                UpdateAttackMovement(movementDirection);
            }
            else if (!m_player.CurrentlySwitchingController)
            {
                UpdateTraversal(movementDirection);
            }
            else
            {
                MovePlayer(Vector3.zero);
            }

            // Pitch and roll are cleared after any rotation, such as facing a higher target, so
            // the player stays upright.
            transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
        }

        private void UpdateDodgeMovement()
        {
            Vector3 dodgeDirection;
            if (m_autoTarget)
            {
                UpdateAutoTargetEnemies();

                if (m_target != null)
                {
                    if (!m_hasDodgeTargetRotation)
                    {
                        m_autoTargetQuaternionOfDodge = Quaternion.FromToRotation(transform.position - m_target.position, m_dodgeDirection);
                        m_hasDodgeTargetRotation = true;
                    }

                    // The fixed rotation is applied to the current target-to-player vector, so the
                    // dodge direction turns as the player moves, and a sideways dodge curves
                    // around the target.
                    dodgeDirection = (m_autoTargetQuaternionOfDodge * (transform.position - m_target.position)).normalized;
                }
                else
                {
                    dodgeDirection = m_dodgeDirection;
                }
            }
            else
            {
                dodgeDirection = m_dodgeDirection;
            }

            // The speed is dodgeSpeed times the DodgeSpeed modifier, and MovePlayer then
            // multiplies it again by the MovementSpeed modifier.
            var movement = dodgeDirection * m_movementProperties.dodgeSpeed * m_status.GetModifier(ItemBonusStat.DodgeSpeed);

            if (m_surfaceTracker != null && m_surfaceTracker.HasGround)
            {
                if (movement != Vector3.zero)
                {
                    // Projecting onto the surface keeps the movement along slopes. A zero vector
                    // is skipped.
                    movement = Vector3.ProjectOnPlane(movement, m_surfaceTracker.CurrentSurfaceNormal);
                }

                m_isFalling = false;
            }
            else
            {
                // Velocity is set, not added, so gravity gives a constant fall speed rather than
                // acceleration: by default, Y loses 9.8 each step.
                movement.y -= m_gravity;
                CheckForFallingOutOfWorld();
            }

            MovePlayer(movement);

            if (dodgeDirection != Vector3.zero)
            {
                Vector3 localMoveDirection = transform.InverseTransformDirection(dodgeDirection);
                // The animator gets the dodge direction in the player's local space.
                m_animatorController.UpdateMoveDirection(localMoveDirection.x, localMoveDirection.z);
            }
        }

        private void UpdateAttackMovement(Vector3 movementDirection)
        {
            if (m_autoTarget)
            {
                UpdateAutoTargetEnemies();
            }

            // In PlayerAttack the velocity isn't written at all this step, after any target
            // update.
            if (m_status.movementState == MovementState.PlayerAttack)
            {
                return;
            }

            float speed = 0f;
            if (m_status.movementState == MovementState.Strafe)
            {
                // Only Strafe can move during an attack. It uses zero speed when the charge
                // control type is the default, and strafe speed times its modifier otherwise.
                speed = (m_input.CurrentChargeAttackControlType == default(ControlType) ? 0f : m_movementProperties.strafeSpeed * m_status.GetModifier(ItemBonusStat.StrafeSpeed));
            }

            Vector3 movement;
            Vector3 normalizedInput = movementDirection.normalized;
            if (speed != 0)
            {
                movement = normalizedInput * speed;

                if (m_surfaceTracker != null && m_surfaceTracker.HasGround)
                {
                    if (movement != Vector3.zero)
                    {
                        movement = Vector3.ProjectOnPlane(movement, m_surfaceTracker.CurrentSurfaceNormal);
                    }

                    m_isFalling = false;
                }
                else
                {
                    movement.y -= m_gravity;
                    CheckForFallingOutOfWorld();
                }
            }
            else
            {
                movement = Vector3.zero;
                // With no speed the player stands still, unless airborne, in which case it falls
                // and the fall timer runs.
                if (!m_surfaceTracker.HasGround)
                {
                    movement.y -= m_gravity;
                    CheckForFallingOutOfWorld();
                }
            }

            MovePlayer(movement);

            if (movementDirection != Vector3.zero)
            {
                Vector3 localMoveDirection = transform.InverseTransformDirection(normalizedInput);
                m_animatorController.UpdateMoveDirection(localMoveDirection.x, localMoveDirection.z);
            }
        }

        private void StartAutoTargetEnemies()
        {
            Vector3 forward = GetMoveInputDirection();
            // The search direction is the input, if it is present and within the maximum angle of
            // the facing; otherwise it is the facing.
            if (forward == Vector3.zero || Vector3.Angle(forward, transform.forward) > m_movementProperties.maxAutoTargetDirectionAngle)
            {
                forward = transform.forward;
            }

            // The sphere's centre sits one radius ahead and 1 unit up, so its back edge reaches
            // the player. For example, a radius of 2 covers up to 4 units ahead.
            Vector3 autoTargetCenter = transform.position + forward * m_movementProperties.autoTargetRadius;
            autoTargetCenter.y += 1f;

            int count = Physics.OverlapSphereNonAlloc(autoTargetCenter, m_movementProperties.autoTargetRadius, m_colliderCache, m_enemyLayerMask);

            // Both fields are cleared before the search, so they stay null when nothing qualifies.
            m_targetedEnemy = null;
            m_target = null;
            if (count > 0)
            {
                Vector3 toTarget;
                float minAngle = float.PositiveInfinity, angle;
                AIStateMachineBodyEnemy temp;
                for (int i = 0; i < count; i++)
                {
                    toTarget = m_colliderCache[i].transform.position - transform.position;
                    angle = Vector3.Angle(forward, toTarget);
                    // The smallest angle within the limit wins. The angle is measured to the
                    // collider's transform position from the player's position.
                    if (angle < minAngle && angle <= m_movementProperties.maxAutoTargetDirectionAngle)
                    {
                        minAngle = angle;
                        m_target = m_colliderCache[i].transform;

                        temp = m_target.GetComponent<AIStateMachineBodyEnemy>();
                        if (temp != null && !temp.IsKnockedOut())
                        {
                            m_targetedEnemy = temp;
                        }
                    }
                }
            }
        }

        private void UpdateAutoTargetEnemies()
        {
            // A new search runs when there is no target, when the targeted enemy is knocked out,
            // or when the target has moved too far away. Otherwise the player turns to face the
            // target.
            if (m_target == null)
            {
                StartAutoTargetEnemies();
                return;
            }

            if (m_targetedEnemy != null && m_targetedEnemy.IsKnockedOut())
            {
                StartAutoTargetEnemies();
                return;
            }

            Vector3 toTarget = m_target.position - transform.position;

            // Squared distances are compared to avoid a square root. For example, a lose distance
            // of 10 is compared as 100.
            if (toTarget.sqrMagnitude >= m_movementProperties.distanceToLoseAutoTargetSqr)
            {
                StartAutoTargetEnemies();
                return;
            }
            
            // This faces the full vector, including its vertical part, and FixedUpdate flattens
            // the pitch afterward.
            transform.forward = toTarget;
        }

        /// <summary>
        /// FixedUpdate calls this whenever auto-targeting is off, so the next activation searches
        /// afresh.
        /// </summary>
        public void ResetAutoTarget()
        {
            m_targetedEnemy = null;
            m_target = null;
        }

        private void UpdateTraversal(Vector3 movementDirection)
        {
            // Running speed is the default. Strafing with block held uses strafe speed, or zero
            // when the block control type is the default. Sprint speed applies only when not
            // auto-targeting, in Sprint state, with sprint held.
            float speed = m_movementProperties.runSpeed;
            if (m_status.movementState == MovementState.Strafe && m_input.blockPressed)
            {
                speed = (m_input.CurrentBlockControlType == default(ControlType) ? 0f : m_movementProperties.strafeSpeed * m_status.GetModifier(ItemBonusStat.StrafeSpeed));
            }

            if (m_autoTarget)
            {
                UpdateAutoTargetEnemies();
            }
            else if (m_status.movementState == MovementState.Sprint && m_input.sprintPressed)
            {
                speed = m_movementProperties.sprintSpeed;
            }

            var normalisedInput = movementDirection.normalized;
            var movement = normalisedInput * speed;

            if (m_surfaceTracker != null && m_surfaceTracker.HasGround)
            {
                if (movement != Vector3.zero)
                {
                    movement = Vector3.ProjectOnPlane(movement, m_surfaceTracker.CurrentSurfaceNormal);
                }

                m_isFalling = false;
            }
            else
            {
                movement.y -= m_gravity;
                CheckForFallingOutOfWorld();
            }

            MovePlayer(movement);

            // Rotate player to face movement direction
            if (movementDirection != Vector3.zero)
            {
                // The animator gets the input direction relative to the current facing, before any
                // turn.
                Vector3 localMoveDirection = transform.InverseTransformDirection(normalisedInput);
                m_animatorController.UpdateMoveDirection(localMoveDirection.x, localMoveDirection.z);

                // Look where you are going
                if (m_status.movementState != MovementState.Strafe ||
                    m_input.CurrentBlockControlType != ControlType.Strafing)
                {
                    // The player faces the input, except while strafing with the Strafing block
                    // control, when it keeps its facing.
                    transform.forward = normalisedInput;
                }
            }
        }

        private void CheckForFallingOutOfWorld()
        {
            // Pos changed
            if (m_isFalling && Vector3.Distance(m_fallPos, transform.position) > 1 * Time.deltaTime)
            {
                // A fall is timed only while the player keeps moving more than 1 × deltaTime per
                // step. A first airborne step, or one with almost no movement, starts the timer
                // again from zero.
                m_timeFalling = m_timeFalling + Time.deltaTime;
                m_fallPos = transform.position;
            }
            else // Start falling
            {
                m_isFalling = true;
                m_fallPos = transform.position;
                m_timeFalling = 0.0f;
            }

            // Example: with a 0.02 s step and the default of 2 s, about 100 airborne steps in a
            // row end the game, and the timer is cleared first.
            if (m_timeFalling > m_fallTimeBeforeReSpawn)
            {
                m_timeFalling = 0.0f;
                RestartGame();
            }
        }

        private void MovePlayer(Vector3 velocity)
        {
            // Every movement path ends here, and the MovementSpeed modifier scales the whole
            // velocity, gravity included.
            m_rigidbody.velocity = velocity * m_status.GetModifier(ItemBonusStat.MovementSpeed);
        }

        public void StopPlayerCompletely()
        {
            m_rigidbody.velocity = Vector3.zero;
            // Making the body kinematic stops physics from moving it, and RestorePlayerCompletely
            // undoes this.
            m_rigidbody.isKinematic = true;
        }

        public void RestorePlayerCompletely()
        {
            m_rigidbody.velocity = Vector3.zero;
            m_rigidbody.isKinematic = false;
        }
        
        //==================OPENING CHEST=======================
        [SerializeField]
        private float m_distanceFromChest = 1.0f;

        [SerializeField]
        private float m_lerpToChestPositionTime = 0.5f;

        private LootChest m_chestToOpen;

        public void SetupOpenChest(LootChest chest)
        {
            // This only stores the chest; BeginOpeningChest does nothing until a chest has been
            // set.
            m_chestToOpen = chest;
        }

        public void BeginOpeningChest()
        {
            if (m_chestToOpen == null)
            {
                return;
            }

            // The IsOpeningChest flag makes the animator controller suppress sprint.
            // FinishOpeningChest clears it.
            m_player.IsOpeningChest = true;
            StartCoroutine(LerpToOpenChest());
        }

        private IEnumerator LerpToOpenChest()
        {
            Vector3 targetPosition = m_chestToOpen.transform.position;
            targetPosition += m_chestToOpen.transform.forward * m_distanceFromChest;

            // The player stands m_distanceFromChest in front of the chest, facing it. For example,
            // a chest at the origin facing +Z with a distance of 1 puts the player at (0, 0, 1),
            // looking toward -Z.
            Quaternion targetRotation = Quaternion.LookRotation(-m_chestToOpen.transform.forward);

            Vector3 origPosition = transform.position;
            Quaternion origRotation = transform.rotation;
            float timer = 0.0f;
            // This moves the transform directly, not the Rigidbody. On the last frame the
            // normalized time can go past 1, and the assignments after the loop snap to the exact
            // pose.
            while (timer < m_lerpToChestPositionTime)
            {
                timer += Time.deltaTime;
                float normalisedTime = timer / m_lerpToChestPositionTime;
                transform.position = Vector3.Lerp(origPosition, targetPosition, normalisedTime);
                transform.rotation = Quaternion.Lerp(origRotation, targetRotation, normalisedTime);

                yield return null;
            }

            transform.position = targetPosition;
            transform.rotation = targetRotation;
        }

        private void OpenChestObject()
        {
            if (m_chestToOpen == null)
            {
                return;
            }

            // This opens the stored chest through its Hurt method, and does nothing when no chest
            // is set.
            m_chestToOpen.Hurt(1000f, null);
        }

        public void FinishOpeningChest()
        {
            m_player.IsOpeningChest = false;
        }

        private void RestartGame()
        {
            // Falling out of the world ends the game through GameOver rather than respawning.
            DragonGlobalAccessor.DragonGame.GameOver();
        }
        //=================== END OF OPENING CHEST =======================
    }
}
