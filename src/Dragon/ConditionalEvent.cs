/*
 * Gates a trigger behind a list of conditions. The sealed Trigger evaluates the conditions with
 * the chosen operator and only then calls the virtual TriggerEvent, which derived classes override
 * to do their actual work. With operator None the conditions are ignored and TriggerEvent always
 * runs. With And or Or, every condition is queried in list order.
 */
namespace Sellaren.Dragon
{
    using System.Collections.Generic;
    using UnityEngine;

    public class ConditionalEvent : TriggerEvent
    {
        public enum Operator
        {
            None,
            And,
            Or,
        }

        [SerializeField]
        protected List<EventCondition> m_conditions;

        [SerializeField]
        protected Operator m_operator = Operator.None;

        public Operator ConditionOperator { get { return m_operator; } set { m_operator = value; } }

        public List<EventCondition> Conditions { get { return m_conditions; } set { m_conditions = value; } }

        //////////////////////////////////////////////////////////////////////////

        public void Trigger()
        {
            // Entry point for callers that have no collider or sender; it passes nulls, so
            // overrides of TriggerEvent have to tolerate both being null.
            Trigger(null, null);
        }

        // Checks every condition and then the "TriggerEvent"
        public sealed override void Trigger(Collider collider, GameObject sender)
        {
            if (ConditionsMet())
            {
                this.TriggerEvent(collider, sender);
            }
        }

        // To be implemented in derived classes
        public virtual void TriggerEvent(Collider collider, GameObject sender)
        {
        }

        protected bool ConditionsMet()
        {
            // None short-circuits to true without querying anything; And and Or defer to their
            // helpers.
            return m_operator == Operator.None || (m_operator == Operator.And && AndCondition()) || (m_operator == Operator.Or && OrCondition());
        }

        private bool OrCondition()
        {
            if (m_conditions != null && m_conditions.Count > 0)
            {
                bool result = false;
                for (int i = 0; i < m_conditions.Count; ++i)
                {
                    // Uses |= rather than || so every condition's Query still runs after one
                    // returns true.
                    result |= m_conditions[i].Query();
                }

                return result;
            }

            // A null or empty list counts as met, so Or with no conditions behaves like None.
            return true;
        }

        private bool AndCondition()
        {
            if (m_conditions != null && m_conditions.Count > 0)
            {
                bool result = true;
                for (int i = 0; i < m_conditions.Count; ++i)
                {
                    // Uses &= rather than && so every Query runs even after one fails; an empty or
                    // null list falls through to true below.
                    result &= m_conditions[i].Query();
                }

                return result;
            }

            return true;
        }
    }
}
