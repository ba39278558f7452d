/*
 * Component holding an ordered list of waypoints and treating it as a closed loop. Start builds a
 * map from each waypoint to the next, wrapping the last back to the first, and Next reads that
 * map. Before Start has run, Next returns null. The ID, start and last lookups read the list
 * directly and log an error when it is empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    [System.Serializable]
    public class WaypointPath : BaseObject
    {
        [SerializeField]
        private List<Waypoint> m_waypoints = new List<Waypoint>();

        [SerializeField]
        private int m_runningTotal;

        Dictionary<Waypoint, Waypoint> m_continuations = null;
        public List<Waypoint> Waypoints
        {
            get { return m_waypoints; }
        }

        public Waypoint Next (Waypoint position)
        {
            if (m_continuations == null)
            {
                return null;
            }
            // Lookup is by waypoint instance; one that is not in this path logs a warning and
            // returns null.
            if (m_continuations.ContainsKey(position))
            {
                return m_continuations[position];
            }
            Debug.LogWarning("A continuation waypoint was requested with a previous parameter that does not exist.");
            return null;
        }

        public Waypoint GetPointFromID(int id)
        {
            // IDs past the end fall back to the first waypoint: with 3 waypoints, id 5 returns
            // waypoints[0].
            if (m_waypoints.Count - 1 >= id)
            {
                return m_waypoints[id];
            }
            else if (m_waypoints.Count != 0)
            {
                return m_waypoints[0];
            }

            Debug.LogError("WayPointPath is empty.");
            return null;

        }

        public Waypoint GetStart()
        {
            if (m_waypoints.Count != 0)
            {
                return m_waypoints[0];
            }
            Debug.LogError("WayPointPath is empty.");
            return null;
        }

        public Waypoint GetLast()
        {
            if( m_waypoints.Count != 0)
            {
                return m_waypoints[m_waypoints.Count - 1 ];
            }
            Debug.LogError("WayPointPath is empty.");
            return null;
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            MapContinations();
        }

        protected  void Update ()
        {
        }

        void MapContinations()
        {
            if( m_continuations == null)
            {
                m_continuations = new Dictionary<Waypoint, Waypoint>();
            }

            // For [A, B, C] this maps A to B, B to C and C back to A, and a single waypoint maps
            // to itself. A waypoint listed twice keeps the mapping from its later position.
            for (int i = 0; i < m_waypoints.Count; ++i)
            {
                if ( i < m_waypoints.Count - 1)
                {
                    m_continuations[m_waypoints[i]] = m_waypoints[i + 1];
                }
                else
                {
                    m_continuations[m_waypoints[i]] = m_waypoints[0];
                }
            }
        }
    }
}
