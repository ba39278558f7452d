// Stand-in for the Unity engine: UnityEngine.Rigidbody (holds what code sets; moves by its velocity each fixed step).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private const float SleepEnergy = 0.005f;

        private Vector3 m_Velocity = Vector3.zero;
        private Vector3 m_AngularVelocity = Vector3.zero;
        private bool m_IsKinematic;
        private bool m_UseGravity = true;
        private RigidbodyConstraints m_Constraints = RigidbodyConstraints.None;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        // Kept for scripts that read it back; the stand-in applies no forces beyond what code sets.
        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public RigidbodyConstraints constraints
        {
            get { return m_Constraints; }
            set { m_Constraints = value; }
        }

        // Scripts pass only ForceMode.Impulse, which on a body of mass 1 adds the force to the velocity.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!m_IsKinematic)
            {
                m_Velocity += force;
            }
        }

        public bool IsSleeping()
        {
            return 0.5f * m_Velocity.sqrMagnitude < SleepEnergy && 0.5f * m_AngularVelocity.sqrMagnitude < SleepEnergy;
        }

        // Moves a live, non-kinematic body by its velocity over one fixed step, honouring frozen axes.
        internal void Step(float dt)
        {
            if (m_IsKinematic || this == null || !gameObject.activeInHierarchy)
            {
                return;
            }
            Vector3 delta = m_Velocity * dt;
            if ((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0)
            {
                delta.x = 0f;
            }
            if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0)
            {
                delta.y = 0f;
            }
            if ((m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0)
            {
                delta.z = 0f;
            }
            if (delta != Vector3.zero)
            {
                transform.position += delta;
            }
        }
    }
}
