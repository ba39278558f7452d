/*
 * Moves an AI body along prebuilt waypoint paths chosen by name, as an alternative to the
 * agent-driven movement of its base class. addPaths must run first to store the spawner's path
 * set. teleportToStartStormCutter then snaps the transform to a path's first waypoint, and
 * TraverseStormCutterPath selects a path, makes its start the current waypoint and raises HasPath.
 * Each frame, Update steps toward the current waypoint at the agent's speed, advances on arrival
 * and clears HasPath at the last waypoint. Facing follows either the waypoint's look direction or,
 * while rotating toward a target, the target on the horizontal plane.
 */
using UnityEngine;



namespace Sellaren.Dragon{
    public class AIPathMovement : AIMovement
    {
        /// <summary>
        /// Path set supplied by addPaths. The enum below picks a member of it, and every lookup in
        /// this class dereferences it, so it must be set before teleporting or traversing.
        /// </summary>
        private StormCutterSpawner.StormCutterPaths m_stormcutterPaths;
        /// <summary>
        /// Selects a path in the stored set. The FlyDown and side-to-side shooting entries map to
        /// arrays of variants; the rest map to a single path.
        /// </summary>
        public enum StormCutterPaths
            {
                LeftSideShooting,
                RightSideShooting,
                LeftSideOfBell,
                RightSideOfBell,
                LeftToRightSideShooting,
                RightToLeftSideShooting,
                LeftFlyDown,
                RightFlyDown,
                LeftTopFlyDown,
                RightTopFlyDown,
                LeftBottomFlyDown,
                RightBottomFlyDown,
                CircleAttackPathLeft,
                CircleAttackPathRight,
            }
        
       /// <summary>
       /// Gates Update: while true the body follows m_currentPath. It is cleared on disable and
       /// when the last waypoint is reached.
       /// </summary>
       private bool m_hasPath;
       private WaypointPath m_currentPath;
       /// <summary>
       /// Waypoint currently being approached; teleportToStartStormCutter also places the body at
       /// it.
       /// </summary>
       private Waypoint m_currentPoint;

       public bool HasPath
       {
           get
           {
               return m_hasPath;
           }
           set
           {
               m_hasPath = value;
           }
       }

       protected override void OnDisable()
       {
           base.Disable();

           HasPath = false;
       }

       public void addPaths(StormCutterSpawner.StormCutterPaths paths)
       {
           m_stormcutterPaths = paths;
       }
       /// <summary>
       /// Only places and orients the body. It does not set m_currentPath or HasPath, so nothing
       /// moves until TraverseStormCutterPath is called.
       /// </summary>
       public void teleportToStartStormCutter(AIPathMovement.StormCutterPaths path)
       {
           switch (path)
           {
               case AIPathMovement.StormCutterPaths.LeftSideShooting:
                   m_currentPoint = m_stormcutterPaths.LeftSideShooting.GetStart();
                   break;
               case AIPathMovement.StormCutterPaths.RightSideShooting:
                   m_currentPoint = m_stormcutterPaths.RightSideShooting.GetStart();
                   break;
               case AIPathMovement.StormCutterPaths.LeftSideOfBell:
                   m_currentPoint = m_stormcutterPaths.LeftSideOfBell.GetStart();
                   break;
               case AIPathMovement.StormCutterPaths.RightSideOfBell:
                   m_currentPoint = m_stormcutterPaths.RightSideOfBell.GetStart();
                   break;
               case AIPathMovement.StormCutterPaths.LeftToRightSideShooting:
                   // Random.Range with integers excludes the upper bound, so the index spans every
                   // element; the array must hold at least one path.
                   m_currentPoint = m_stormcutterPaths.LeftToRightSideShooting[Random.Range(0, m_stormcutterPaths.LeftToRightSideShooting.Length)].GetStart();
                   break;
               case AIPathMovement.StormCutterPaths.RightToLeftSideShooting:
                   m_currentPoint = m_stormcutterPaths.RightToLeftSideShooting[Random.Range(0, m_stormcutterPaths.RightToLeftSideShooting.Length)].GetStart();
                   break;
               case AIPathMovement.StormCutterPaths.LeftFlyDown:
                       m_currentPoint = m_stormcutterPaths.LeftFlyDown[Random.Range(0, m_stormcutterPaths.LeftFlyDown.Length)].GetStart();
                   break;
               case AIPathMovement.StormCutterPaths.RightFlyDown:
                       m_currentPoint = m_stormcutterPaths.RightFlyDown[Random.Range(0, m_stormcutterPaths.RightFlyDown.Length)].GetStart();
                   break;
               case AIPathMovement.StormCutterPaths.LeftTopFlyDown:
                       m_currentPoint = m_stormcutterPaths.LeftTopFlyDownCorner.GetStart();
                   break;
               case AIPathMovement.StormCutterPaths.RightTopFlyDown:
                       m_currentPoint = m_stormcutterPaths.RightTopFlyDownCorner.GetStart();
                   break;
               case AIPathMovement.StormCutterPaths.LeftBottomFlyDown:
                       m_currentPoint = m_stormcutterPaths.LeftBottomFlyDownCorner.GetStart();
                   break;
               case AIPathMovement.StormCutterPaths.RightBottomFlyDown:
                       m_currentPoint = m_stormcutterPaths.RightBottomFlyDownCorner.GetStart();
                   break;

               case AIPathMovement.StormCutterPaths.CircleAttackPathLeft:
                   m_currentPoint = m_stormcutterPaths.CircleAttackPathLeft.GetStart();
                   break;
               case AIPathMovement.StormCutterPaths.CircleAttackPathRight:
                   m_currentPoint = m_stormcutterPaths.CircleAttackPathRight.GetStart();
                   break;
             }

           // Facing is taken straight from the waypoint's look direction, not turned toward it
           // gradually as in Update.
           transform.position = m_currentPoint.WorldPosition;
           transform.rotation = Quaternion.LookRotation(m_currentPoint.LocalLookAt);
       }

      
       /// <summary>
       /// Starts movement from the path's first waypoint without moving the body there, so Update
       /// walks it there from wherever it stands.
       /// </summary>
       public void TraverseStormCutterPath(AIPathMovement.StormCutterPaths path)
       {
           
           switch (path)
           {
               case AIPathMovement.StormCutterPaths.LeftSideShooting:
                   m_currentPath = m_stormcutterPaths.LeftSideShooting;
                   break;
               case AIPathMovement.StormCutterPaths.RightSideShooting:
                   m_currentPath = m_stormcutterPaths.RightSideShooting;
                   break;
               case AIPathMovement.StormCutterPaths.LeftSideOfBell:
                   m_currentPath = m_stormcutterPaths.LeftSideOfBell;
                   break;
               case AIPathMovement.StormCutterPaths.RightSideOfBell:
                   m_currentPath = m_stormcutterPaths.RightSideOfBell;
                   break;
               case AIPathMovement.StormCutterPaths.LeftToRightSideShooting:
                   m_currentPath = m_stormcutterPaths.LeftToRightSideShooting[Random.Range(0, m_stormcutterPaths.LeftToRightSideShooting.Length)];
                   break;
               case AIPathMovement.StormCutterPaths.RightToLeftSideShooting:
                   m_currentPath = m_stormcutterPaths.RightToLeftSideShooting[Random.Range(0, m_stormcutterPaths.RightToLeftSideShooting.Length)];
                   break;
                case AIPathMovement.StormCutterPaths.RightFlyDown:
                        m_currentPath = m_stormcutterPaths.RightFlyDown[Random.Range(0, m_stormcutterPaths.RightFlyDown.Length)];
                    break;
                case AIPathMovement.StormCutterPaths.LeftFlyDown:
                        m_currentPath = m_stormcutterPaths.LeftFlyDown[Random.Range(0, m_stormcutterPaths.LeftFlyDown.Length)];
                    break;
                case AIPathMovement.StormCutterPaths.LeftTopFlyDown:
                        m_currentPath = m_stormcutterPaths.LeftTopFlyDownCorner;
                    break;
                case AIPathMovement.StormCutterPaths.RightTopFlyDown:
                        m_currentPath = m_stormcutterPaths.RightTopFlyDownCorner;
                    break;
                case AIPathMovement.StormCutterPaths.LeftBottomFlyDown:
                        m_currentPath = m_stormcutterPaths.LeftBottomFlyDownCorner;
                    break;
                case AIPathMovement.StormCutterPaths.RightBottomFlyDown:
                        m_currentPath = m_stormcutterPaths.RightBottomFlyDownCorner;
                    break;
                case AIPathMovement.StormCutterPaths.CircleAttackPathLeft:
                    m_currentPath = m_stormcutterPaths.CircleAttackPathLeft;
                    break;
                case AIPathMovement.StormCutterPaths.CircleAttackPathRight:
                    m_currentPath = m_stormcutterPaths.CircleAttackPathRight;
                    break;
                    

           }

           // An enum value with no matching case leaves m_currentPath as it was, so the previous
           // path restarts from its start.
           m_currentPoint = m_currentPath.GetStart();
           HasPath = true;
       }
       /// <summary>
       /// Turns toward m_targetTransform by at most the agent's angular speed per frame, with the
       /// height difference removed so the body stays level.
       /// </summary>
       protected override void UpdateRotatingTowardTarget()
       {
           if (m_targetTransform != null)
           {
               Vector3 a = m_targetTransform.position - transform.position;
               a.y = 0f;
               // The factor converts degrees to radians. For example, an angularSpeed of 120 with
               // a 0.02 s frame gives about 0.042 radians, roughly 2.4 degrees of turn this frame.
               float num = 0.017453292f * m_agent.angularSpeed * Time.deltaTime;
               // A maxMagnitudeDelta of 0 keeps the forward vector's length, so only the direction
               // changes.
               Vector3 newForward = Vector3.RotateTowards(transform.forward, a, num, 0f);
               transform.rotation = Quaternion.LookRotation(newForward);
           }
       }
        private void Update()
        {
            if (HasPath)
            {
                // A waypoint counts as reached once the body is within the agent's radius of it.
                // With a radius of 0.5, the body switches to the next point when 0.5 units away
                // rather than at the exact position.
                if (Vector3.Distance(transform.position, m_currentPoint.WorldPosition) > m_agent.radius)
                {
                    float step = m_agent.speed * Time.deltaTime;

                    // MoveTowards never passes the target. At speed 10 and a 0.02 s frame the body
                    // moves 0.2 units or the remaining distance, whichever is smaller.
                    transform.position = Vector3.MoveTowards(transform.position, m_currentPoint.WorldPosition, step);

                    if (m_isRotatingTowardTarget)
                    {
                        UpdateRotatingTowardTarget();
                    }
                    else
                    {
                        Vector3 newForward = Vector3.RotateTowards(transform.forward, m_currentPoint.LocalLookAt, 0.017453292f * m_agent.angularSpeed * Time.deltaTime, 0f);
                        transform.rotation = Quaternion.LookRotation(newForward);
                    }
                }
                else
                {
                    // Advances unless this is the last waypoint. A null from Next wraps back to
                    // the path's start instead of leaving the current point null.
                    if (m_currentPath.GetLast() != m_currentPoint)
                    {
                        m_currentPoint = m_currentPath.Next(m_currentPoint);
                        if (m_currentPoint == null)
                        {
                            m_currentPoint = m_currentPath.GetStart();
                        }
                    }
                    else
                    {
                        // Reaching the final waypoint ends traversal; callers can poll HasPath to
                        // learn that the path is finished.
                        HasPath = false;
                    }

                    if (m_isRotatingTowardTarget)
                    {
                        UpdateRotatingTowardTarget();
                    }
                }
            }
            else if (m_isRotatingTowardTarget)
            {
                // Without a path, the body still turns toward its target when rotating is
                // requested.
                UpdateRotatingTowardTarget();
            }
        }
    }
}
