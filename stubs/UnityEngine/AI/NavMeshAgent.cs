// Stand-in for the Unity engine: UnityEngine.AI.NavMeshAgent (moves straight toward its destination at its speed).
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3 m_Destination;
        private bool m_HasPath;
        private Vector3 m_Velocity = Vector3.zero;
        private Vector3 m_SimulatedPosition;
        private bool m_Placed;

        public float speed { get; set; } = 3.5f;

        public float angularSpeed { get; set; } = 120f;

        public float acceleration { get; set; } = 8f;

        public float radius { get; set; } = 0.5f;

        public float baseOffset { get; set; }

        public bool updatePosition { get; set; } = true;

        public bool updateRotation { get; set; } = true;

        public bool autoTraverseOffMeshLink { get; set; } = true;

        // Every agent is of Unity's default (humanoid) type.
        public int agentTypeID { get; set; }

        public int areaMask { get; set; } = NavMesh.AllAreas;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        /// <summary>
        /// True while active and enabled; in Unity it also needs the agent bound to a NavMesh.
        /// </summary>
        public bool isOnNavMesh
        {
            get { return isActiveAndEnabled; }
        }

        /// <summary>
        /// Always PathComplete here; Unity reports PathPartial or PathInvalid when no full path is
        /// found.
        /// </summary>
        public NavMeshPathStatus pathStatus
        {
            get { return NavMeshPathStatus.PathComplete; }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public void ResetPath()
        {
            m_HasPath = false;
            m_Velocity = Vector3.zero;
        }

        /// <summary>
        /// Places the agent anywhere and returns true; Unity's Warp returns false when the position
        /// cannot be mapped onto the NavMesh.
        /// </summary>
        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            m_SimulatedPosition = newPosition;
            m_Placed = true;
            ResetPath();
            return true;
        }

        internal static void AdvanceAll(float deltaTime)
        {
            foreach (NavMeshAgent agent in EngineHooks.EnabledOnActiveObjects<NavMeshAgent>())
            {
                agent.Advance(deltaTime);
            }
        }

        // One frame: the agent goes straight toward its destination at its speed and turns toward where it goes.
        private void Advance(float deltaTime)
        {
            if (updatePosition || !m_Placed)
            {
                m_SimulatedPosition = transform.position;
                m_Placed = true;
            }
            if (!m_HasPath)
            {
                return;
            }
            Vector3 toTarget = m_Destination - m_SimulatedPosition;
            float distance = toTarget.magnitude;
            float step = speed * deltaTime;
            Vector3 direction = distance > 0f ? toTarget / distance : Vector3.zero;
            if (distance <= step)
            {
                m_SimulatedPosition = m_Destination;
                m_Velocity = Vector3.zero;
                m_HasPath = false;
            }
            else
            {
                m_SimulatedPosition += direction * step;
                // Full speed at once: acceleration is unused, unlike Unity.
                m_Velocity = direction * speed;
            }
            if (updatePosition)
            {
                transform.position = m_SimulatedPosition;
            }
            Vector3 flat = new Vector3(direction.x, 0f, direction.z);
            if (updateRotation && flat.sqrMagnitude > 1e-6f)
            {
                Quaternion current = transform.rotation;
                Quaternion wanted = Quaternion.LookRotation(flat);
                float dot = Mathf.Min(Mathf.Abs(current.x * wanted.x + current.y * wanted.y + current.z * wanted.z + current.w * wanted.w), 1f);
                float angle = Mathf.Acos(dot) * 2f * Mathf.Rad2Deg;
                float turn = angularSpeed * deltaTime;
                transform.rotation = angle <= turn ? wanted : Quaternion.Slerp(current, wanted, turn / angle);
            }
        }
    }
}
