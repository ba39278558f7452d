using UnityEngine;

namespace Sellaren.Dragon {
    public class AIPatrolRandomWalk : AIPatrolBaseClass {
        [SerializeField]
        public float m_walkAreaFromStartPosition = 3.0f;
        [SerializeField]
        public float m_minRangeFromCharacter = 3.0f;

        public override Vector3 GetNextPatrolPoint()
        {
            Vector3 pos = Vector3.zero;
            // On a path, steps to the next waypoint. With no current waypoint it restarts at the
            // start waypoint, and falls back to m_startPos if there is still none.
            if (m_path != null) {
                if (m_currentWayPoint != null) {
                    m_currentWayPoint = m_path.Next(m_currentWayPoint);
                }
                else {
                    ResetStartPosition();
                }
                if (m_currentWayPoint != null) {
                    pos = m_currentWayPoint.WorldPosition;
                }
                else {
                    pos = m_startPos;
                }
            }
            else {
                bool validSpot = false;
                // Retries up to 30 times until the point lies farther than m_minRangeFromCharacter
                // from the character; if none does, the last sample is used. x and z are scaled by
                // separate random factors.
                for (int attempt = 0; attempt < 30 && !validSpot; attempt++) {
                    Vector2 circle = UnityEngine.Random.insideUnitCircle;
                    pos = new Vector3(circle.x * UnityEngine.Random.Range(0, m_walkAreaFromStartPosition),
                        0,
                        circle.y * UnityEngine.Random.Range(0, m_walkAreaFromStartPosition)) + m_startPos;
                    validSpot = Vector3.Distance(transform.position, pos) > m_minRangeFromCharacter;
                }
            }
            return pos;
        }

    }
}
