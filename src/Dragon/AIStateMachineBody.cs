/*
 * Targeting is kept on both sides: assigning EnemyTarget registers this body in the new target's
 * m_TargetedBy list and removes it from the old one, and OnDisable walks that list to clear every
 * body still aiming here. The state methods are guarded transitions on Current, in which
 * KnockedOut refuses most requests and Dialog or Airstrike refuse some. The target-choice methods
 * chain from ChangeToValidEnemyTarget through ChangeTargetToLeastTargeted to
 * ChangeTargetToClosest, so a subclass can override at any level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Base of every AI body driven by an animator state machine. The AIStateMachineBehaviours on
    /// the animator call these members; the enemy, companion and boss bodies override them. The base
    /// keeps the state, the target bookkeeping and the life flag; actions it cannot perform return
    /// false.
    /// </summary>
    public class AIStateMachineBody : BaseObject
    {
        /// <summary>
        /// Sent to the animator as an integer, so add new states only at the end.
        /// </summary>
        public enum AIState
        {
            /// <summary>
            /// Idle is the first value and the starting value of m_current.
            /// </summary>
            Idle,
            Patrol,
            Combat,
            Flee,
            Follow,
            Puzzle,
            Dialog,
            RegionTraversal,
            SwitchingPlayer,
            KnockedOut,
            Airstrike,
            SitDownAfterFalling,
            DoNothing
        }

        /// <summary>
        /// Sent to the animator as the emote type.
        /// </summary>
        public enum DialogEmotes
        {
            Talk,
            Listening,
            Happy,
            Sad,
            Angry,
            Shocked,
            Puzzled,
            Thinking,
            Greeting,
            GoodBye
        }

        /// <summary>
        /// The integer passed to StartDodge and Dodge.
        /// </summary>
        public enum DodgeDirection
        {
            Forward,
            Backward,
            Left,
            Right
        }

        /// <summary>
        /// May be left empty in the inspector; Awake then falls back to the first Animator found in
        /// the children.
        /// </summary>
        [SerializeField]
        protected Animator m_animator;

        /// <summary>
        /// Rebuilt on every enable and set to an empty array when there is no animator, so after
        /// the first enable it is never null.
        /// </summary>
        protected AIStateMachineBehaviour[] m_behaviours;

        /// <summary>
        /// Starts false and becomes true only in Revive; KillCharacter and Despawn clear it again.
        /// </summary>
        protected bool m_alive;

        /// <summary>
        /// The bodies that currently have this body as their target.
        /// </summary>
        protected List<AIStateMachineBody> m_TargetedBy = new List<AIStateMachineBody>();

        protected float m_timeSinceLastAttack;

        private AIState m_current = AIState.Idle;
        /// <summary>
        /// Starts true; SetEnemyTarget refuses any body whose IsVisible is false.
        /// </summary>
        private bool m_isVisible = true;
        private AIStateMachineBody m_enemyTarget;

        /// <summary>
        /// Every state method reads and writes the state through this property, so an override also
        /// changes where the guards look.
        /// </summary>
        protected virtual AIState Current
        {
            get { return m_current; }
            set { m_current = value; }
        }

        public virtual bool IsVisible
        {
            get { return m_isVisible; }
            set { m_isVisible = value; }
        }

        /// <summary>
        /// Changing the target also keeps the targeted-by lists of the old and new targets current.
        /// </summary>
        public AIStateMachineBody EnemyTarget
        {
            get { return m_enemyTarget; }
            set
            {
                // Assigning the same value, including null to null, must not unregister and
                // re-register this body.
                if (m_enemyTarget == value)
                {
                    return;
                }
                // The old target's list is updated before the field changes, so this body is never
                // listed on two targets at once.
                if (m_enemyTarget != null)
                {
                    m_enemyTarget.RemoveTargetedBy(this);
                }
                m_enemyTarget = value;
                if (m_enemyTarget != null)
                {
                    m_enemyTarget.AddTargetedBy(this);
                }
            }
        }

        /// <summary>
        /// The last body that hit this one, remembered for revenge targeting.
        /// </summary>
        public AIStateMachineBody EnemyLastAttackedIt { get; set; }

        #region Setup
        protected override void Awake()
        {
            base.Awake();
            if (m_animator == null)
            {
                // GetComponentInChildren also checks this object itself before its children.
                m_animator = GetComponentInChildren<Animator>();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Runs on every enable, not once, so a re-enabled body links the behaviours to itself
            // again.
            SetupAnimator();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Bodies that targeted this one stop doing so once it is gone.
            AIStateMachineBody[] targetedBy = m_TargetedBy.ToArray();
            for (int i = 0; i < targetedBy.Length; i++)
            {
                // Only bodies still aiming here are cleared; a stale entry whose target has moved
                // on is left alone.
                if (targetedBy[i] != null && targetedBy[i].EnemyTarget == this)
                {
                    targetedBy[i].EnemyTarget = null;
                }
            }
            // Drops any entries the loop skipped, such as null or stale ones.
            m_TargetedBy.Clear();
            // Also leaves this body's own target's list, so nobody keeps pointing back at a
            // disabled body.
            EnemyTarget = null;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Goes through the setter so the target's list loses this body even when OnDisable did
            // not run first.
            EnemyTarget = null;
            EnemyLastAttackedIt = null;
        }

        /// <summary>
        /// Links every AIStateMachineBehaviour on the animator to this body.
        /// </summary>
        protected virtual void SetupAnimator()
        {
            if (m_animator == null)
            {
                // The empty array lets code loop over m_behaviours without a null check.
                m_behaviours = new AIStateMachineBehaviour[0];
                return;
            }
            m_behaviours = m_animator.GetBehaviours<AIStateMachineBehaviour>();
            for (int i = 0; i < m_behaviours.Length; i++)
            {
                m_behaviours[i].body = this;
            }
        }
        #endregion

        #region Status
        public bool IsAlive()
        {
            return m_alive;
        }

        public virtual AIState GetCurrentState()
        {
            return Current;
        }

        public AIStateMachineBody GetEnemyTarget()
        {
            return EnemyTarget;
        }

        public virtual bool IsKnockedOut()
        {
            return Current == AIState.KnockedOut;
        }

        public virtual int GetCurrentLife()
        {
            // The base knows only alive or dead, giving 1 or 0 against a maximum of 1.
            return m_alive ? 1 : 0;
        }

        public virtual int GetMaxLife()
        {
            return 1;
        }

        public virtual bool KillCharacter()
        {
            // The life flag is cleared first, then the body is knocked out; the result is whatever
            // Knockout returns, which is true in the base.
            m_alive = false;
            return Knockout();
        }

        public virtual bool FreezeCharacter(bool state)
        {
            return false;
        }

        public virtual bool SetInvisable()
        {
            // Besides setting the flag, this makes SetEnemyTarget refuse this body from now on.
            IsVisible = false;
            return false;
        }

        public virtual bool SetVisable()
        {
            IsVisible = true;
            return false;
        }

        public virtual bool EnableSpecialVFX(bool value, int unit)
        {
            return false;
        }

        public virtual void Despawn(bool deathByCombat)
        {
            // Uses the setter, so the despawned body also leaves its target's targeted-by list.
            m_alive = false;
            EnemyTarget = null;
            EnemyLastAttackedIt = null;
        }
        #endregion

        #region Targeting
        public virtual bool SetEnemyTarget(AIStateMachineBody enemy)
        {
            // Example: a target that is null, this body itself, knocked out, or invisible is
            // refused and the current target is kept.
            if (enemy == null || enemy == this || enemy.IsKnockedOut() || !enemy.IsVisible)
            {
                return false;
            }
            EnemyTarget = enemy;
            return true;
        }

        public virtual bool RemoveEnemyTarget()
        {
            EnemyTarget = null;
            return true;
        }

        public virtual bool RemoveVisableEnemy(AIStateMachineBody enemy)
        {
            // Only clears the target when it is the given body; the result is true either way.
            if (EnemyTarget == enemy)
            {
                EnemyTarget = null;
            }
            return true;
        }

        public virtual bool AddTargetedBy(AIStateMachineBody enemy)
        {
            // A body is listed at most once, so the count equals the number of distinct targeters.
            if (!m_TargetedBy.Contains(enemy))
            {
                m_TargetedBy.Add(enemy);
            }
            return true;
        }

        public virtual bool RemoveTargetedBy(AIStateMachineBody enemy)
        {
            m_TargetedBy.Remove(enemy);
            return true;
        }

        public virtual bool ChangeTargetToLastAttackedFrom()
        {
            // The remembered attacker is cleared only when it is actually taken as the target; a
            // refused attacker stays remembered.
            if (EnemyLastAttackedIt != null && SetEnemyTarget(EnemyLastAttackedIt))
            {
                EnemyLastAttackedIt = null;
                return true;
            }
            return false;
        }

        public virtual bool ChangeTargetToClosest()
        {
            // Returns false in the base, so ChangeToValidEnemyTarget, which reaches this through
            // ChangeTargetToLeastTargeted, also fails unless a subclass overrides one of them.
            return false;
        }

        public virtual bool ChangeTargetToLeastTargeted()
        {
            return ChangeTargetToClosest();
        }

        public virtual bool ChangeToValidEnemyTarget()
        {
            return ChangeTargetToLeastTargeted();
        }

        public virtual bool HasValidEnemyTarget()
        {
            // Checks activeSelf, the target's own active flag, not whether its parents are active.
            return EnemyTarget != null && !EnemyTarget.IsKnockedOut() && EnemyTarget.gameObject.activeSelf;
        }

        /// <summary>
        /// Counts the other bodies that share this body's target.
        /// </summary>
        public virtual bool TargetIsBeingTargettedByMoreOrEqual(int amount)
        {
            if (EnemyTarget == null)
            {
                return false;
            }
            // Subtracting 1 leaves out this body, which the EnemyTarget setter put in its target's
            // list. Example: three bodies share target X, so the count is 3; with amount 2, the
            // check 3 - 1 >= 2 is true.
            return EnemyTarget.m_TargetedBy.Count - 1 >= amount;
        }

        public virtual bool TargetIsBlocking()
        {
            return EnemyTarget != null && EnemyTarget.IsBlocking();
        }

        public virtual bool HasTargetEnemyCloserThanDistance(float distance)
        {
            // The comparison is strict, so a target at exactly the given distance is not closer.
            return EnemyTarget != null && distance > Vector3.Distance(transform.position, EnemyTarget.transform.position);
        }

        /// <summary>
        /// -1 when there is no target.
        /// </summary>
        public virtual float TargetEnemyDistance()
        {
            if (EnemyTarget == null)
            {
                // A negative result marks that no target exists, since real distances are never
                // below 0.
                return -1;
            }
            return Vector3.Distance(transform.position, EnemyTarget.transform.position);
        }

        public virtual bool IsCurrentEnemyInCloseAttackRange()
        {
            return false;
        }

        public virtual bool HasReachedGoal()
        {
            return false;
        }

        public virtual bool HasChargeDistanceToEnemy()
        {
            return false;
        }

        public virtual bool InsideEngagementDistance()
        {
            return false;
        }

        public virtual bool IsAimingAtTarget()
        {
            return false;
        }

        public virtual bool HasLOSToEnemy()
        {
            return false;
        }

        public virtual bool Spotted(GameObject other)
        {
            return false;
        }
        #endregion

        #region States
        public virtual bool Idle()
        {
            // Unlike Patrol and Combat, Idle is allowed during an airstrike.
            if (Current == AIState.KnockedOut || Current == AIState.Dialog)
            {
                return false;
            }
            Current = AIState.Idle;
            return true;
        }

        public virtual bool Patrol()
        {
            // Refused while knocked out, in dialog, or during an airstrike.
            if (Current == AIState.KnockedOut || Current == AIState.Dialog || Current == AIState.Airstrike)
            {
                return false;
            }
            Current = AIState.Patrol;
            return true;
        }

        public virtual bool Combat(bool brodcast = false)
        {
            // Besides the blocking states, combat also needs a target to be set first.
            if (Current == AIState.KnockedOut || Current == AIState.Dialog || Current == AIState.Airstrike || EnemyTarget == null)
            {
                return false;
            }
            Current = AIState.Combat;
            return true;
        }

        public virtual bool Flee()
        {
            // Fleeing is allowed during dialog but not while knocked out or during an airstrike.
            if (Current == AIState.KnockedOut || Current == AIState.Airstrike)
            {
                return false;
            }
            Current = AIState.Flee;
            return true;
        }

        public virtual bool RegionTraversal()
        {
            // The targets are cleared and true is returned even when the state change itself is
            // refused.
            EnemyTarget = null;
            EnemyLastAttackedIt = null;
            if (Current != AIState.KnockedOut && Current != AIState.Airstrike)
            {
                Current = AIState.RegionTraversal;
            }
            return true;
        }

        public virtual bool Dialog()
        {
            // Unguarded: dialog can start from any state, including KnockedOut.
            Current = AIState.Dialog;
            return true;
        }

        public virtual bool ExitDialog()
        {
            // Without this line Patrol would refuse, because Current would still be Dialog; Patrol
            // then runs so subclasses add their patrol behaviour.
            Current = AIState.Patrol;
            return Patrol();
        }

        public virtual bool Knockout()
        {
            // Unguarded, and it leaves m_alive unchanged, so a body can be knocked out yet still
            // alive.
            Current = AIState.KnockedOut;
            return true;
        }

        public virtual bool Revive()
        {
            // The only place in this class that sets m_alive to true.
            m_alive = true;
            Current = AIState.Idle;
            return true;
        }

        public virtual bool Airstrike()
        {
            // A knocked-out body cannot start or end an airstrike; ending one returns the body to
            // Idle.
            if (Current == AIState.KnockedOut)
            {
                return false;
            }
            Current = AIState.Airstrike;
            return true;
        }

        public virtual bool EndAirstrike()
        {
            if (Current == AIState.KnockedOut)
            {
                return false;
            }
            Current = AIState.Idle;
            return true;
        }

        public virtual bool StartStandStill()
        {
            return false;
        }

        public virtual bool EndStandStill()
        {
            return false;
        }

        public virtual bool AimAtEnemy()
        {
            return false;
        }

        public virtual bool EndAimAtEnemy()
        {
            return false;
        }

        public virtual bool CombatMoveToTarget()
        {
            return false;
        }
        #endregion

        #region Combat
        public virtual bool ComboAttack(int comboLevel)
        {
            return false;
        }

        public virtual bool ChargeAttack()
        {
            return false;
        }

        public virtual bool AttackCharged()
        {
            return false;
        }

        public virtual bool StartRushAttack()
        {
            return false;
        }

        public virtual bool RushAttack()
        {
            return false;
        }

        public virtual bool EndRushAttack()
        {
            return false;
        }

        public virtual bool Attack()
        {
            return false;
        }

        public virtual bool EndAttack()
        {
            return false;
        }

        public virtual void ResetHit()
        {
        }

        public virtual bool SetCombatPattern(int pattern)
        {
            return false;
        }

        public virtual int GetCombatPattern()
        {
            return 0;
        }

        public virtual bool IsBlocking()
        {
            return false;
        }

        public virtual bool CanBlock()
        {
            return false;
        }

        public virtual bool StartBlocking()
        {
            return false;
        }

        public virtual bool EndBlocking()
        {
            return false;
        }

        public virtual bool StartDodge(int direction)
        {
            return false;
        }

        public virtual bool Dodge(int direction)
        {
            return false;
        }

        public virtual bool EndDodge()
        {
            return false;
        }

        public virtual bool CheckIfExhausted()
        {
            // The max > 0 test keeps the base values, 0 of 0, from counting as exhausted.
            return CurrentExhaustLevel() >= MaxExhaustLevel() && MaxExhaustLevel() > 0;
        }

        public virtual bool IncreaseExhaustion(int amount)
        {
            return false;
        }

        /// <summary>
        /// Exhaustion counts in whole levels; a fractional amount is rounded.
        /// </summary>
        public bool IncreaseExhaustion(float amount)
        {
            // Mathf.RoundToInt sends halves to the even integer: 2.5 becomes 2 and 3.5 becomes 4.
            return IncreaseExhaustion(Mathf.RoundToInt(amount));
        }

        public virtual bool DecreaseExhaustion(int amount)
        {
            return false;
        }

        public bool DecreaseExhaustion(float amount)
        {
            // Rounds the same way as IncreaseExhaustion, so 0.5 becomes 0 and removes nothing.
            return DecreaseExhaustion(Mathf.RoundToInt(amount));
        }

        public virtual bool ResetExhaustLevel()
        {
            return false;
        }

        public virtual bool ResetExhaustLevelWithDelay(float timeDelay)
        {
            return false;
        }

        public virtual int CurrentExhaustLevel()
        {
            return 0;
        }

        public virtual int MaxExhaustLevel()
        {
            return 0;
        }
        #endregion

        #region Emotes
        public virtual void TriggerEmote(DialogEmotes emote, YieldableEvent.OnEventCompletedHandler callback = null, YieldableEvent instance = null)
        {
            if (callback != null)
            {
                // A body without emote animations finishes the emote at once.
                callback(instance);
            }
        }

        public virtual void EndEmote()
        {
        }

        /// <summary>
        /// Called when the emote animation has finished playing.
        /// </summary>
        public void TriggerEmoteFinished()
        {
            // Routes to EndEmote, so subclasses override only that method to react to both the
            // finished animation and a direct end call.
            EndEmote();
        }
        #endregion
    }
}
