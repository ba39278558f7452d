/*
 * Keeps a water-spray trail at ocean level ahead of the dragon. LateUpdate places this object at
 * the dragon's position pushed forward by an offset, with its height fixed to ocean level, and
 * turns it to the dragon's heading flattened onto the horizontal plane. ActivateByHeightAndSpeed
 * switches the trail, particles and sound on or off; the trail's enabled flag holds that state, so
 * particles and sound start or stop only on a change. ChangeTrailWidth widens the trail as the
 * bank angle grows.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class OceanTrailManager : MonoBehaviour
    {
        [SerializeField]
        private Transform m_dragonTransform;
        [SerializeField]
        private float m_oceanYPos = -19.0f;
        [SerializeField]
        private float m_heightActivation = 50.0f;
        [SerializeField]
        private TrailRenderer m_trailRenderer;
        [SerializeField]
        private float m_maxWidthTrailMultiplier = 1.0f;
        [SerializeField]
        private float m_minWidthTrailMultiplier = 2.0f;

        [SerializeField]
        private float m_aheadOffset = 5.0f;
        [SerializeField]
        private ParticleSystem m_sprayParticles;

        [SerializeField]
        private PostFabricEvent m_sndOceanSpray;
        private float m_sndOceanSprayIntensity;

        void LateUpdate()
        {
            Vector3 position = m_dragonTransform.position;
            // For example, a dragon at (10, 40, 0) facing +z with an offset of 5 puts the trail at
            // (10, -19, 5).
            position += m_dragonTransform.forward * m_aheadOffset;
            position.y = m_oceanYPos;
            transform.position = position;

            // orientation
            Vector3 orientation = m_dragonTransform.forward;
            // The pitch is dropped so the trail lies flat on the water whatever the dragon's climb
            // or dive.
            orientation.y = 0.0f;
            transform.forward = orientation.normalized;
        }

        public void ActivateByHeightAndSpeed(float y, bool isMoving)
        {
            // The spray shows only when the dragon is at or below the activation height and
            // moving.
            if (y <= m_heightActivation && isMoving)
            {
                // The enabled flag is read before it is set, so particles and sound start only
                // when the trail was off.
                if (!m_trailRenderer.enabled)
                {
                    m_sprayParticles.Play();

                    if (m_sndOceanSpray != null)
                    { 
                        m_sndOceanSpray.PlayEvent();
                    }
                }
                m_trailRenderer.enabled = true;
            }
            else
            {
                if (m_trailRenderer.enabled)
                {
                    m_sprayParticles.Stop();

                    if (m_sndOceanSpray != null)
                    {
                        m_sndOceanSpray.StopEvent();
                        // The sound intensity is reset to 0 when spray stops, so a later start
                        // begins from zero.
                        m_sndOceanSprayIntensity = 0f;
                        m_sndOceanSpray.SetParameter(m_sndOceanSprayIntensity);
                    }
                }
                m_trailRenderer.enabled = false;
            }
        }

        public void ChangeTrailWidth(float angle, float maxAngle)
        {
            if (this.isActiveAndEnabled)
            {
                float mult = Mathf.Abs(angle);
                mult /= maxAngle;
                // The ratio is inverted, so level flight gives the max multiplier and a full bank
                // gives the min. With defaults 1 and 2, an angle of -30 against a max of 60 gives
                // 1 - 0.5 and a width of 1.5. Lerp clamps, so angles beyond the max stay at 2.
                m_trailRenderer.widthMultiplier = Mathf.Lerp(m_minWidthTrailMultiplier, m_maxWidthTrailMultiplier,
                    1.0f - mult);
            }
        }
    }
}
