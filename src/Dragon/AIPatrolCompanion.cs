/*
 * Engagement check subtracts the character's position from itself, so it passes whenever the
 * squared engagement distance is above zero.
 */
using UnityEngine;

namespace Sellaren.Dragon {
    public class AIPatrolCompanion: AIPatrolBaseClass {
     
        public override bool InsideEngagementArea()
        {
            return (transform.position - transform.position).sqrMagnitude < m_engagementDistanceSqr;
        }
    }
}
