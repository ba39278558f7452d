/*
 * Drives a two-state trap, retracted or extended, that can be switched by outside calls, by a
 * player entering its trigger, or automatically on timers. Every change goes through SetState. It
 * acts only while the damager is enabled and the shared delay timer is idle, mirrors the state
 * into the puzzle state and the animator, then dispatches to OnExtended or OnRetracted. Those
 * hooks may start the delay timer to flip back, so an Auto damager keeps cycling on its own.
 * Subclasses override the hooks to add hitting or firing behaviour.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Sellaren.Dragon
{
    public abstract class PuzzleDamager : AnimatablePuzzle
    {
        public enum DamagerActiveState
        {
            Disabled,
            Enabled
        }

        public enum DamagerState
        {
            Retracted,
            Extended
        }

        /// <summary>
        /// These are flag values combined through EnumFlags, so one damager can respond to several
        /// trigger kinds at once.
        /// </summary>
        protected enum TriggerType
        {
            Proximity = 1,
            Trigger = 2,
            Auto = 4,
        }

        [SerializeField] private DamagerState m_damagerState = DamagerState.Retracted;
        [SerializeField, EnumFlags] protected TriggerType m_triggerType;
        [SerializeField] protected bool m_oneShot = false;
        [SerializeField, Range(0, 10)] protected float m_proximityDelay = 0;
        [SerializeField, Range(0, 10)] protected float m_extendedDelay = 0;
        [SerializeField, Range(0, 10)] protected float m_retractedDelay = 0;
        [SerializeField, FormerlySerializedAs("activeState")] private DamagerActiveState m_activeState = DamagerActiveState.Enabled;
        /// <summary>
        /// Shared by all three delays and created in Awake, so SetState does nothing until Awake
        /// has run.
        /// </summary>
        protected GenericTimer m_delayTimer = null;
        private bool m_shouldReturn = false;
        /// <summary>
        /// While true, ValidTrigger rejects every trigger type.
        /// </summary>
        protected bool m_suspendFire = false;
        private int m_animExtendedID = Animator.StringToHash("Extended");

        public DamagerActiveState ActiveState { get { return m_activeState; } set { m_activeState = value; } }

        /// <summary>
        /// Acts only when the Trigger flag is set; shouldReturn asks for one flip back after the
        /// new state's delay.
        /// </summary>
        public void Extend(bool shouldReturn)
        {
            if (ValidTrigger(TriggerType.Trigger))
            {
                SetState(DamagerState.Extended, shouldReturn);
            }
        }

        public void Retract(bool shouldReturn)
        {
            if (ValidTrigger(TriggerType.Trigger))
            {
                SetState(DamagerState.Retracted, shouldReturn);
            }
        }

        public void Toggle(bool shouldReturn)
        {
            if (ValidTrigger(TriggerType.Trigger))
            {
                ToggleState(shouldReturn);
            }
        }

        protected void ToggleState(bool shouldReturn)
        {
            SetState(m_damagerState == DamagerState.Extended ? DamagerState.Retracted : DamagerState.Extended, shouldReturn);
        }

        /// <summary>
        /// Requests are dropped while the damager is disabled or while the delay timer runs. A
        /// request for the current state is ignored unless force is set, which OnEnable and the
        /// game-over reset use to re-run the hooks for the state already held.
        /// </summary>
        protected void SetState(DamagerState newState, bool shouldReturn, bool force = false)
        {
            if (m_activeState == DamagerActiveState.Enabled && m_delayTimer != null && !m_delayTimer.IsRunning)
            {
                if (m_damagerState != newState || force)
                {
                    // Extended maps to PuzzleComplete and Retracted to PuzzleIncomplete.
                    SetPuzzleState(newState == DamagerState.Extended ? PuzzleBase.PuzzleState.PuzzleComplete : PuzzleBase.PuzzleState.PuzzleIncomplete);

                    DamagerState oldState = m_damagerState;
                    m_damagerState = newState;
                    m_shouldReturn = shouldReturn;

                    OnStateChanged(oldState, newState);
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();

            m_delayTimer = new GenericTimer();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            SetAnimationValue(m_animExtendedID, m_damagerState == DamagerState.Extended);

            DamagerState newState = m_damagerState;
            SetState(newState, false, true);
        }

        /// <summary>
        /// With m_triggerType = Proximity|Auto (5), Trigger (2) gives 2 &amp; 5 = 0 and fails,
        /// while Auto (4) gives 4 and passes. Suspended fire or a lock fails every type.
        /// </summary>
        protected bool ValidTrigger(TriggerType triggerType)
        {
            return ((triggerType & m_triggerType) == triggerType && !m_suspendFire && !m_locked);
        }

        private void OnStateChanged(DamagerState oldState, DamagerState newState)
        {
            SetAnimationValue(m_animExtendedID, m_damagerState == DamagerState.Extended);

            switch (newState)
            {
                case DamagerState.Retracted:
                    OnRetracted();
                    break;
                case DamagerState.Extended:
                    OnExtended();
                    break;
            }
        }

        /// <summary>
        /// One-shot damagers never flip back. Otherwise, the toggle after m_extendedDelay passes
        /// ValidTrigger(Auto) as the new return flag. Auto therefore keeps cycling, while a manual
        /// return request flips back only once.
        /// </summary>
        protected virtual void OnExtended()
        {
            if (!m_oneShot)
            {
                if (m_shouldReturn || ValidTrigger(TriggerType.Auto))
                {
                    m_delayTimer.Start(m_extendedDelay, () =>
                    {
                        ToggleState(ValidTrigger(TriggerType.Auto));
                    });
                }
            }
        }

        protected virtual void OnRetracted()
        {
            if (!m_oneShot)
            {
                if (m_shouldReturn || ValidTrigger(TriggerType.Auto))
                {
                    m_delayTimer.Start(m_retractedDelay, () =>
                    {
                        ToggleState(ValidTrigger(TriggerType.Auto));
                    });
                }
            }
        }

        /// <summary>
        /// Only the player of the current exploration character type counts, and entries while the
        /// timer runs are ignored. The toggle after m_proximityDelay flips back later unless the
        /// damager is one-shot.
        /// </summary>
        protected virtual void OnTriggerEnter(Collider other)
        {
            if (ValidTrigger(TriggerType.Proximity))
            {
                Player player = other.GetComponent<Player>();

                if (player == null || player.CharacterType != DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType)
                    return;

                if (!m_delayTimer.IsRunning)
                {
                    m_delayTimer.Start(m_proximityDelay, () =>
                    {
                        ToggleState(!m_oneShot);
                    });
                }
            }
        }

        /// <summary>
        /// Forced so the retract hooks run even if already retracted, and no return is scheduled.
        /// </summary>
        public override void ResetOnGameOver()
        {
            base.ResetOnGameOver();

            SetState(DamagerState.Retracted, false, true);
        }
    }
}
