/*
 * Adds a slowly wandering horizontal offset to a Cinemachine camera's position. After the Body
 * stage each frame, GetOffset moves the current offset toward a target at m_speed units per
 * second. When it arrives, GetOffset picks a new random target within a circle of radius
 * m_magnitude on the XZ plane. With zero magnitude the offset glides back to the origin, and Setup
 * replaces both values at runtime.
 */
using Cinemachine;
using UnityEngine;

namespace Sellaren.Dragon
{
    [ExecuteInEditMode]
    [SaveDuringPlay]
    [AddComponentMenu("")] // Hide in menu
    public class CameraShake : CinemachineExtension
    {
        [SerializeField]
        private float m_magnitude = 0.0f;
        [SerializeField]
        private float m_speed = 2.0f;

        private Vector3 m_constantShakePosition;
        private Vector3 m_targetShakePosition;


        protected override void Awake()
        {
            base.Awake();

            m_constantShakePosition = Vector3.zero;
            m_targetShakePosition = m_constantShakePosition;
        }

        protected override void PostPipelineStageCallback(
            CinemachineVirtualCameraBase vcam,
            CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            if (stage == CinemachineCore.Stage.Body)
            {
                Vector3 newPos = GetOffset();

                // Adds to PositionCorrection instead of replacing it, so other corrections made at
                // this stage are kept.
                state.PositionCorrection += newPos;
            }
        }

        private Vector3 GetOffset()
        {
            if (m_magnitude != 0.0f)
            {
                m_constantShakePosition = Vector3.MoveTowards(m_constantShakePosition,
                    m_targetShakePosition,
                    m_speed * Time.deltaTime);

                // Exact equality works because MoveTowards returns the target itself once it is
                // within one step; at speed 2 and 60 fps the step is about 0.033 units.
                if (m_constantShakePosition == m_targetShakePosition)
                {
                    Vector2 randomOffset = Random.insideUnitCircle * m_magnitude;

                    // The circle's second axis becomes world Z, so the shake stays in the
                    // horizontal plane.
                    m_targetShakePosition = new Vector3(randomOffset.x, 0.0f, randomOffset.y);
                }
            }
            else
            {
                m_constantShakePosition = Vector3.MoveTowards(m_constantShakePosition,
                    Vector3.zero,
                    m_speed * Time.deltaTime);
            }

            m_constantShakePosition.y = 0.0f;

            return m_constantShakePosition;
        }

        public void Setup(float magnitude, float speed)
        {
            m_magnitude = magnitude;
            m_speed = speed;
        }
    }
}
