/*
 * Defines the condition types that ConditionalEvent combines, each answering Query with a single
 * yes or no. They check a puzzle's state, an Animator parameter against a stored value, player
 * progress records (freed dragon, last completed objective, terror mail), whether the current
 * exploration player faces a region link's exit, and whether that link validates. The two
 * transition conditions find their TriggerRegionLinkEvent on the same GameObject in Awake. When it
 * is missing they disagree: the direction check passes and the link check fails.
 */
namespace Sellaren.Dragon
{
    using UnityEngine;

    public class PuzzleStatusCondition : EventCondition
    {
        [SerializeField]
        private PuzzleBase m_puzzle;

        [SerializeField]
        private PuzzleBase.PuzzleState m_state;

        public override bool Query()
        {
            return m_puzzle.PuzzleStatus == m_state;
        }
    }

    public class QueryAnimatorValueCondition : EventCondition
    {
        private enum ParameterType
        {
            Bool,
            Float,
            Int,
        }

        [SerializeField]
        private Animator m_animator;

        [SerializeField]
        private ParameterType m_parameterType;

        [SerializeField]
        private string m_parameterName;

        [SerializeField]
        private bool m_valueBool = false;

        [SerializeField]
        private float m_valueFloat = 0.0f;

        [SerializeField]
        private int m_valueInt = 0;

        /// <summary>
        /// Query reads only this hash, never m_parameterName, so the hash must be refreshed
        /// whenever the name changes.
        /// </summary>
        [SerializeField]
        private int m_animParameterID;

        public override bool Query()
        {
            switch (m_parameterType)
            {
                case ParameterType.Bool:
                    return GetAnimationValue<bool>(m_animParameterID) == m_valueBool;

                case ParameterType.Float:
                    // Exact float equality with no tolerance, so for example a stored 0.5 does not
                    // match an animator value of 0.4999.
                    return GetAnimationValue<float>(m_animParameterID) == m_valueFloat;

                case ParameterType.Int:
                    return GetAnimationValue<int>(m_animParameterID).Equals(m_valueInt);
            }

            return false;
        }

        private void OnValidate()
        {
            // OnValidate runs in the editor when serialized values change, so the hash is stored
            // with the object instead of being computed on every query.
            m_animParameterID = Animator.StringToHash(m_parameterName);
        }

        private T GetAnimationValue<T>(int hash)
        {
            object result = null;
            // Dispatches on the runtime type name: bool is Boolean, int is Int32 and float is
            // Single. Each branch boxes a value of exactly type T into result, which is why the
            // cast at the end unboxes cleanly.
            switch (typeof(T).Name)
            {
                case "Boolean":
                {
                    result = GetAnimationBool(hash);
                    break;
                }
                case "Int32":
                {
                    result = GetAnimationInteger(hash);
                    break;
                }
                case "Single":
                {
                    result = GetAnimationFloat(hash);
                    break;
                }
                default:
                {
                    Debug.LogError("An invalid type was used to get an animation value.");
                    // Any other T logs an error and returns its default, such as 0 or null.
                    return default(T);
                }
            }

            return (T)result;
        }

        private bool GetAnimationBool(int hash)
        {
            // Without an animator the getters return false, 0.0 or 0. A condition expecting those
            // values therefore passes when no animator is assigned.
            return m_animator != null ? m_animator.GetBool(hash) : false;
        }

        private float GetAnimationFloat(int hash)
        {
            return m_animator != null ? m_animator.GetFloat(hash) : 0.0f;
        }

        private int GetAnimationInteger(int hash)
        {
            return m_animator != null ? m_animator.GetInteger(hash) : 0;
        }
    }

    public class QueryFreedDragonCondition : EventCondition
    {
        [SerializeField]
        private FreedDragons m_dragon;

        public override bool Query()
        {
            return DragonGlobalAccessor.PlayerProgress.IsDragonFreed(m_dragon);
        }
    }

    public class QueryGameStageCondition : EventCondition
    {
        [SerializeField]
        private PlayerProgress.ObjectiveCompleted m_lastDungeon;

        public override bool Query()
        {
            return DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted() == m_lastDungeon;
        }
    }

    public class QueryTerrorMailFoundCondition : EventCondition
    {
        [SerializeField]
        private TriggerTerrorMailEvent.TerrorMailID m_mailID;

        public override bool Query()
        {
            // The progress record is looked up by the enum's integer value.
            return DragonGlobalAccessor.PlayerProgress.HasPlayerGotTerrorMail((int)m_mailID);
        }
    }

    public class TriggerTransitionDirectionCondition : EventCondition
    {
        private TriggerRegionLinkEvent m_anchor;

        public override bool Query()
        {
            if (m_anchor != null)
            {
                Transform playerTrans = DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer().transform;
                // Vector from the current exploration player to the link's exit destination.
                Vector3 toNext = m_anchor.ExitDestination.transform.position - playerTrans.position;

                float angle = Vector3.Angle(playerTrans.forward, toNext);
                // Passes when the exit lies less than 90 degrees from the player's facing. For
                // example, an exit straight ahead gives 0 and passes, one directly behind gives
                // 180 and fails, and exactly 90 fails. Vector3.Angle is unsigned, so left and
                // right are treated alike.
                return (angle < 90.0f);
            }

            // No anchor on this GameObject means the direction is not checked and the condition
            // passes.
            return true;
        }

        private void Awake()
        {
            m_anchor = GetComponent<TriggerRegionLinkEvent>();
        }
    }

    public class TriggerTransitionLinkValidationCondition : EventCondition
    {
        private TriggerRegionLinkEvent m_anchor;

        public override bool Query()
        {
            // Short-circuits so ValidateLink is called only when both the anchor and its Link
            // exist; either missing fails the condition.
            return m_anchor != null && m_anchor.Link != null && m_anchor.Link.ValidateLink(m_anchor);
        }

        protected void Awake()
        {
            m_anchor = GetComponent<TriggerRegionLinkEvent>();
        }
    }
}
