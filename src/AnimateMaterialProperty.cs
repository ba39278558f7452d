/*
 * Animates one float property of a material over time, sampling an AnimationCurve once per frame
 * from a coroutine. Start resolves the property name to a shader ID and, when no material is
 * assigned, takes one from the attached Renderer at the configured index, so Animate relies on
 * Start having run. Animate checks the material and property, then restarts a running animation or
 * refuses the request, depending on the restart flag. When the curve's last key time is reached,
 * the final value is written, the object can be deactivated, and the finish events fire.
 */
using System.Collections;
using UnityEngine;

namespace Sellaren
{
    public class AnimateMaterialProperty : MonoBehaviour
    {
        #region Inspector Fields

        [SerializeField] AnimationCurve m_propertyCurve;
        [SerializeField] string m_materialProperty;

        private int m_shaderPropertyID;

        [SerializeField] bool m_disableGameObjectOnFinish;

        [SerializeField]
        [Tooltip("Leave NULL if the material of an attached renderer should be used (This is preferred)")]
        private Material m_rendererMaterial;

        [SerializeField] private int m_rendererIndex;

        [SerializeField] bool m_canBeRestarted;

        #endregion

        #region Private Fields

        private IEnumerator m_coroutine;

        private bool m_isAnimating = false;

        #endregion

        #region Events

        [SerializeField] UnityEngine.Events.UnityEvent m_eventsOnFinish;

        #endregion

        private void Start()
        {
            Init();
        }

        private void Init()
        {
            m_shaderPropertyID = Shader.PropertyToID(m_materialProperty);

            if (m_rendererMaterial == null)
            {
                Renderer r = GetComponent<Renderer>();
                if (r != null)
                {
                    // Renderer.materials gives per-renderer material instances, so the shared
                    // asset is left unchanged; an index outside the array throws here.
                    m_rendererMaterial = r.materials[m_rendererIndex];
                }
            }
        }

        public void Animate()
        {
            if (m_rendererMaterial == null)
            {
                Debug.LogError("Trying to animate a material property, but no material found on this object.", this);
                return;
            }

            if (!m_rendererMaterial.HasProperty(m_shaderPropertyID))
            {
                Debug.LogError(name + " material does not contain the property " + m_materialProperty, this);
                return;
            }

            if (m_isAnimating)
            {
                // The stored enumerator is what lets StopCoroutine halt the previous run before
                // the new one replaces it.
                if (m_canBeRestarted) StopCoroutine(m_coroutine);
                else
                {
                    Debug.LogWarning(name + ": Trying to restart an animation on a material property but has not been flagged to do so. Ignoring request...", this);
                    return;
                }
            }

            m_coroutine = AnimateProperty();
            StartCoroutine(m_coroutine);
        }
        private IEnumerator AnimateProperty()
        {
            m_isAnimating = true;

            // The duration is the time of the curve's last key, so keys at 0 and 1.5 give a 1.5
            // second animation; the curve needs at least one key.
            float totalTime = m_propertyCurve[m_propertyCurve.length - 1].time;
            float currentTimer = 0;
            while (currentTimer < totalTime)
            {
                currentTimer += Time.deltaTime;

                m_rendererMaterial.SetFloat(m_shaderPropertyID, m_propertyCurve.Evaluate(currentTimer));

                yield return null;
            }

            // Writing the value at exactly totalTime means the end state does not depend on how
            // far the last frame overshot.
            m_rendererMaterial.SetFloat(m_shaderPropertyID, m_propertyCurve.Evaluate(totalTime));

            if (m_disableGameObjectOnFinish)
            {
                gameObject.SetActive(false);
            }

            if (m_eventsOnFinish != null) m_eventsOnFinish.Invoke();

            m_isAnimating = false;
        }
    }
}
