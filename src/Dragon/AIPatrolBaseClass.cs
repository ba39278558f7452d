/*
 * Tracks a patrol start position and an engagement radius for a character that needs a
 * NavMeshAgent. When a waypoint path is set, the start position is the world position of the
 * path's start waypoint; otherwise it is the transform's position when the start is reset.
 * SetWayPointPath only stores the path and index, so the start moves only on a later
 * ResetStartPosition or GetStartPos call. Subclasses supply GetNextPatrolPoint, which returns the
 * zero vector here.
 */
using UnityEngine;
using UnityEngine.AI;
namespace Sellaren.Dragon {
    [RequireComponent(typeof(NavMeshAgent))]
    public class AIPatrolBaseClass : MonoBehaviour {
		[SerializeField]
		protected NavMeshAgent m_agent;
        protected Vector3 m_startPos;
        [SerializeField] protected float m_engagementDistance = 4.0f;
        protected float m_engagementDistanceSqr;
        protected WaypointPath m_path;
        protected int m_startWaypointID;
        protected Waypoint m_currentWayPoint;

		protected void OnEnable()
        {
            ResetStartPosition();
            // Cached once per enable, so an inspector change to m_engagementDistance takes effect
            // only on the next OnEnable; e.g. 4 becomes 16.
            m_engagementDistanceSqr = m_engagementDistance * m_engagementDistance;
			if ( m_agent == null ) {
				m_agent = GetComponent<NavMeshAgent>();
			}
        }

        public Vector3 GetStartPos()
        {
            if (m_path != null) {
                m_startPos = m_path.GetPointFromID(m_startWaypointID).WorldPosition;
            }
            return m_startPos;
        }

        public void ResetStartPosition()
        {
            if (m_path != null) {
                m_startPos = m_path.GetPointFromID(m_startWaypointID).WorldPosition;
                m_currentWayPoint = m_path.GetPointFromID(m_startWaypointID);
            }
            else {
                m_startPos = transform.position;
            }
        }

        public float GetEngagementDistance()
        {
            return m_engagementDistance;
        }

        public virtual bool InsideEngagementArea()
        {
            // Squared distances avoid a square root: an offset of (3,0,3) gives 18, which is not
            // below 16, so the character is outside.
            return (transform.position - m_startPos).sqrMagnitude < m_engagementDistanceSqr;
        }
        public virtual Vector3 GetNextPatrolPoint()
        {
            return Vector3.zero;
        }

        public virtual void SetWayPointPath(WaypointPath path, int startPoint)
        {
            m_path = path;
            m_startWaypointID = startPoint;
        }
    }
}
