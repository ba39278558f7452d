/*
 * One serializable point of a WaypointPath: a position stored relative to the owning path, a
 * look-at direction that starts as forward, and an ID.
 */
using System;
using UnityEngine;

namespace Sellaren.Dragon
{
   [Serializable]
   public class Waypoint 
    {
        [SerializeField]
        private Vector3 m_position = new Vector3();

        [SerializeField]
        private Vector3 m_lookAt = new Vector3();

        [SerializeField]
        private int m_waypointID;

        [SerializeField]
        private WaypointPath m_path = null;

        public Waypoint (WaypointPath path, int waypointID, Vector3 position)
        {
            m_path = path;
            m_waypointID = waypointID;
            m_position = position;
            m_lookAt = Vector3.forward;
        }

        public Vector3 LocalPosition
        {
            get { return m_position; }
        }

        /// <summary>
        /// Only the path's translation is added; its rotation and scale are not applied. Local
        /// (1,0,0) on a path at (10,0,5) gives (11,0,5).
        /// </summary>
        public Vector3 WorldPosition
        {
            get { return m_position + m_path.transform.position; }
        }

        public Vector3 LocalLookAt
        {
            get { return m_lookAt; }
        }


        public int ID
        {
            get { return m_waypointID; }
        }
    }
}
