/*
 * Drives the companion dragon that accompanies the player: it follows the other exploration
 * character, joins fights, holds still for puzzles, and can be trapped and knocked out. Most entry
 * points refuse to act while the state is RegionTraversal, Dialog, SwitchingPlayer or KnockedOut,
 * and several branch on Active, which setActive toggles. Enemy choices are limited by distance
 * from the companion: outside m_distanceBeforeStartFleeToCompanion the body declines new targets,
 * and a combo attack turns into Follow. Update only advances a timer; CanTrapPatch compares it
 * against the trapping cooldown, and TrapCompanion resets it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Sellaren.Dragon{
    public class AIStateMachineBodyCompanion : AIStateMachineBodyEnemy
    {
        [Header("Companion state")]
        [SerializeField]
        [ReadOnly]
        private bool m_active;

        [SerializeField]
        [ReadOnly]
        private bool m_onPuzzleTrigger;

        [SerializeField]
        private float m_timeBetweenTrapping = 5.0f;
        /// <summary>
        /// Seconds since the last TrapCompanion call. It starts at 0, so the first trap is allowed
        /// only after m_timeBetweenTrapping seconds have passed.
        /// </summary>
        private float m_timeSinceTrapped = 0.0f;

        public bool Active
        {
            get
            {
                return m_active;
            }

            set
            {
                m_active = value;
            }
        }

        private void Update()
        {
            m_timeSinceTrapped += Time.deltaTime;
        }


        [Header("Companion settings")]
        [SerializeField]
        private float m_distanceBeforeStartFleeToCompanion = 7.0f;

        private GameObject m_companion;

        /// <summary>
        /// Setting the same state is ignored. Leaving Puzzle unfreezes the character, undoing the
        /// freeze that Puzzle applies while Active.
        /// </summary>
        protected override AIState Current
        {
            get
            {
                return base.Current;
            }

            set
            {
                if (Current == value)
                {
                    return;
                }
                if (Current == AIState.Puzzle)
                {
                    FreezeCharacter(false);
                }

                base.Current = value;
            }
        }
        /// <summary>
        /// Resolves to whichever exploration player is not controlled by this body, and caches it.
        /// Unity's null check on a destroyed object triggers a fresh lookup.
        /// </summary>
        public GameObject Companion
        {
            get
            {
                if (m_companion != null)
                {
                    return m_companion;
                }

                if (DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer().AIBody != this)
                {
                    m_companion = DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer().gameObject;
                }
                else
                {
                    m_companion = DragonGlobalAccessor.DragonGame.GetNonCurrentExplorationPlayer().gameObject;
                }

                return m_companion;
            }
        }

        protected override IEnumerator StartUp()
        {
            // Waits one frame, then until the movement system reports setup, before choosing the
            // first state.
            yield return null;

            while (!m_movementSystem.ISSetup())
            {
                yield return null;
            }

            if ((m_spawnProfileEntry != null)
                && m_spawnProfileEntry.IsdialogueSpawned)
            {
                Dialog();
            }
            else
            {
                Follow();
            }
        }

        /// <summary>
        /// Becoming active enters Puzzle when on a puzzle trigger, otherwise Follow unless already
        /// puzzling. Becoming inactive always enters Follow.
        /// </summary>
        public void setActive(bool isActive)
        {
            Active = isActive;

            if (Active)
            {

                if (m_onPuzzleTrigger)
                {
                    Puzzle();
                }
                else if (GetCurrentState() != AIState.Puzzle)
                {
                    Follow();
                }
            }
            else
            {
                Follow();
            }
        }

        /// <summary>
        /// Acts only while not Active, and never in the four blocking states.
        /// </summary>
        public void PlayerGettingAttacked(Transform transfrom)
        {
            if (Current != AIState.RegionTraversal
                && Current != AIState.Dialog
                && Current != AIState.SwitchingPlayer
                && Current != AIState.KnockedOut
                && !Active)
            {
                // Should not attack enemy you are puzzling with
                if (Current == AIState.Puzzle && !HasValidEnemyTarget())
                {
                    return;
                }
                ChangeToValidEnemyTarget();
                Combat(false);
            }
        }

        /// <summary>
        /// While inactive, picks a target if it lacks a valid one, otherwise enters Combat if not
        /// already in it; a single call never does both.
        /// </summary>
        public void GettingAttacked(Transform transfrom)
        {
            if (Current != AIState.RegionTraversal
                && Current != AIState.Dialog
                && Current != AIState.SwitchingPlayer
                && Current != AIState.KnockedOut
                && !Active)
            {
                if (!HasValidEnemyTarget())
                {
                    ChangeToValidEnemyTarget();
                }
                else if (Current != AIState.Combat)
                {
                    Combat(false);
                }
            }
        }

        /// <summary>
        /// With a valid enemy, the trigger flag is forced off. Leaving a trigger without a valid
        /// enemy sends the companion back to Follow.
        /// </summary>
        public void SetPuzzleTrigger(bool onTrigger)
        {
            if (HasValidEnemyTarget())
            {
                m_onPuzzleTrigger = false;
            }
            else
            {
                m_onPuzzleTrigger = onTrigger;
                if (!onTrigger)
                {
                    Follow();
                }
            }
        }

        /// <summary>
        /// Stays put while on a puzzle trigger; otherwise returns to Follow unless already
        /// following.
        /// </summary>
        public override bool RemoveEnemyTarget()
        {
            EnemyTarget = null;
            if (!m_onPuzzleTrigger
                && Current != AIState.Follow)
            {
                Follow();
            }

            return true;
        }

        public override bool ChangeTargetToLeastTargeted()
        {
            return ChangeTargetToClosest();
        }

        /// <summary>
        /// Unlike the attack handlers, this responds only while Active. With no target, it picks
        /// one and enters combat before the base handling runs.
        /// </summary>
        public override bool Spotted(GameObject other)
        {
            if (Current != AIState.RegionTraversal
                && Current != AIState.Dialog
                && Current != AIState.SwitchingPlayer
                && Current != AIState.KnockedOut
                && Active)
            {
                if (EnemyTarget == null)
                {
                    ChangeToValidEnemyTarget();
                    Combat(false);
                }
                return base.Spotted(other);
            }
            return false;
        }

        public CombatState IsInCombat()
        {
            return ((CompanionAISight)m_sightSystem).IsInCombat();
        }

        /// <summary>
        /// Returns false in Dialog, KnockedOut or SitDownAfterFalling. The follow order is issued
        /// before the life check, so with zero life and no revive flag the animator shows
        /// KnockedOut while Current stays unchanged.
        /// </summary>
        public virtual bool Follow(bool isReviving = false)
        {
            if (Current != AIState.Dialog
                && Current != AIState.KnockedOut
                && Current != AIState.SitDownAfterFalling)
            {
                m_movementSystem.FollowPlayer();

                if (Active)
                {
                    EndAttack();
                }

                if (GetCurrentLife() > 0 || isReviving)
                {
                    Current = AIState.Follow;
                    m_characterAnimatorController.SetAIState(this.Current);
                    return true;
                }
                else
                {
                    m_characterAnimatorController.SetAIState(AIState.KnockedOut);
                    return true;
                }
            }
            return false;
        }

        public virtual bool Puzzle()
        {
            if (Current != AIState.KnockedOut)
            {
                // Freezing and idling apply only while Active; Current's setter unfreezes on
                // leaving Puzzle.
                Current = AIState.Puzzle;
                if (Active)
                {
                    m_movementSystem.Idle();

                    EndAttack();
                    FreezeCharacter(true);
                }
                m_characterAnimatorController.SetAIState(this.Current);
                return true;
            }

            return false;
        }

        public override bool Combat(bool brodcast = false)
        {
            if (Current != AIState.RegionTraversal
                && Current != AIState.Dialog
                && Current != AIState.SwitchingPlayer
                && Current != AIState.KnockedOut)
            {
                // Entering combat drops the puzzle trigger flag, so a later loss of target sends
                // the companion to Follow.
                m_onPuzzleTrigger = false;
                return base.Combat(brodcast);
            }
            return false;
        }

        public override bool ExitDialog()
        {
            // The base call switches to Patrol and patrols; the state is then overridden to
            // Follow.
            base.ExitDialog();
            Current = AIState.Follow;
            return Follow();
        }

        public override bool Revive()
        {
            FreezeCharacter(false);
            m_sightSystem.ClearEnemies();
            m_sightSystem.Reboot();
            m_characterAnimatorController.SetAIState(AIState.Idle);
            // Setting Follow first lets Follow pass its KnockedOut check, and isReviving lets it
            // commit the Follow state even if life is still zero.
            Current = AIState.Follow;
            Follow(true);
            return true;
        }

        public override bool RegionTraversal()
        {
            m_onPuzzleTrigger = false;
            base.RegionTraversal();
            return true;
        }

        public void SitDownAfterFalling()
        {
            m_characterAnimatorController.SetAIState(AIState.SitDownAfterFalling);
            Current = AIState.SitDownAfterFalling;
            m_combatHandler.SetShowHitAnimationFlag(false);
            // Input stays disabled until StopSitting re-enables it, so the two calls must be
            // paired.
            GlobalAccessor.InputManager.DisableInput();
        }

        public void StopSitting()
        {
            Current = AIState.Follow;
            Follow();
            m_combatHandler.SetShowHitAnimationFlag(true);
            GlobalAccessor.InputManager.EnableInput();
        }

        public virtual bool IsInDistanceOfCompanion(float distance)
        {
            // True when the companion is strictly closer than distance; with 7 and the companion 5
            // units away, it is true.
            return distance > Vector3.Distance(this.transform.position, Companion.transform.position);
        }

        public virtual bool CompanionIsbeingTargettedByMore(int amount)
        {
            List<AIStateMachineBody>  enemies = AISpawner.GetLiveSpawnables();
            // The count starts at -1, so it reaches amount + 1 only when amount + 2 enemies target
            // the companion. For amount 1, three enemies give count 2 and true; two give 1 and
            // false.
            int count = -1;
            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i].GetEnemyTarget() == Companion)
                {
                    count++;
                }
            }

            return count > amount;
        }

        public override bool ChangeToValidEnemyTarget()
        {
            // Beyond the flee distance, no retarget happens and false is returned.
            if (IsInDistanceOfCompanion(m_distanceBeforeStartFleeToCompanion))
            {
                return ChangeTargetToLeastTargeted();
            }
            return false;
        }

        public override bool HasValidEnemyTarget()
        {
            // A target is valid only if it exists, the companion is within the flee distance, and
            // the target is neither knocked out nor inactive.
            if (EnemyTarget != null
                && IsInDistanceOfCompanion(m_distanceBeforeStartFleeToCompanion)
                && !EnemyTarget.IsKnockedOut()
                && EnemyTarget.gameObject.activeSelf)
            {
                return true;
            }

            return false;
        }

        public override bool EndStandStill()
        {
            // Only an active companion ends stand-still on its movement system.
            if (Active)
            {
                m_movementSystem.EndStandStill();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ignored when already knocked out or traversing regions; the combat handler must be a
        /// PlayerDragonCombatHandler.
        /// </summary>
        public void TrapCompanion()
        {
            if (!IsKnockedOut()
                && Current != AIState.RegionTraversal)
            {
                ((PlayerDragonCombatHandler)m_combatHandler).TrapCharacter();
                Current = AIState.KnockedOut;
                m_movementSystem.Idle();
                m_timeSinceTrapped = 0;
            }
        }

        public bool CanTrapPatch()
        {
            // With the default 5 s cooldown, a trap 3 s after the last gives false; one more than
            // 5 s after is allowed.
            return !IsKnockedOut() && m_timeSinceTrapped > m_timeBetweenTrapping && Current != AIState.RegionTraversal;
        }

        public override bool ComboAttack(int comboLevel)
        {
            // Outside the flee distance, the attack is replaced by Follow.
            if (IsInDistanceOfCompanion(m_distanceBeforeStartFleeToCompanion))
            {
                return base.ComboAttack(comboLevel);
            }
            return Follow();
        }
    }
}
