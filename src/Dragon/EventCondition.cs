using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Base Event Condition class that all specific conditions inherit from.
    /// </summary>
    public abstract class EventCondition : MonoBehaviour
    {
        /// <summary>
        /// Performs the specific condition check.
        /// </summary>
        /// <returns>The result of the condition query.</returns>
        public abstract bool Query();
    }
}
