using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Receives the current tween value.
    /// </summary>
    public delegate void QuickLerpHandler(float value);

    /// <summary>
    /// Base class for Quick Lerps.
    /// </summary>
    public abstract class QuickLerp : MonoBehaviour
    {
        public enum LerpDirection
        {
            Forwards,
            Backwards
        }

        private TinyTween.FloatTween m_tweener;
        private float m_previousValue;

        /// <summary>
        /// The current value of the tweener.
        /// </summary>
        protected float m_currentValue;

        /// <summary>
        /// Public Awake builds the tweener; a subclass that hides it leaves m_tweener null.
        /// </summary>
        public void Awake()
        {
            m_tweener = new TinyTween.FloatTween();
        }

        /// <summary>
        /// Starts a tween with timing and tweening functions.
        /// </summary>
        /// <param name="startValue">Starting value.</param>
        /// <param name="endValue">Ending value.</param>
        /// <param name="duration">Duration of lerp.</param>
        /// <param name="scaleFunction">Tween curve function.</param>
        protected void StartLerp(float startValue, float endValue, float duration, TinyTweenUtils.ScaleFunc scaleFunction)
        {
            // A lerp toward the value already held is skipped, so repeated triggers do not restart
            // it or replay sounds.
            if (m_currentValue != endValue)
            {
                m_tweener.Start(startValue, endValue, duration, TinyTweenUtils.GetScaleFunc(scaleFunction));
                m_previousValue = startValue;

                OnLerpStarted(startValue, endValue);
            }
        }

        /// <summary>
        /// Abstract start function that an implementer should declare.
        /// </summary>
        /// <param name="direction">Direction of Lerp.</param>
        /// <param name="duration">Duration of Lerp.</param>
        public abstract void StartLerp(LerpDirection direction, float duration);

        protected virtual void Update()
        {
            m_tweener.Update(Time.deltaTime);
            
            // m_previousValue is set only at start, so this tests "differs from the start value".
            // When a lerp returns to its start, or before any lerp, OnLerpFinished is called every
            // frame.
            if (m_previousValue != m_tweener.CurrentValue)
            {
                OnLerpValueChanged(m_tweener.CurrentValue);
            }
            else
            {
                OnLerpFinished(m_tweener.CurrentValue);
            }
        }

        /// <summary>
        /// Called on each update if the current lerping value
        /// differs from the lerp's starting value.
        /// </summary>
        /// <param name="value">The new value.</param>
        protected abstract void OnLerpValueChanged(float value);

        /// <summary>
        /// Called when a lerp is started.
        /// </summary>
        /// <param name="startValue">Starting value.</param>
        /// <param name="endValue">Ending value.</param>
        protected virtual void OnLerpStarted(float startValue, float endValue)
        {
        }

        /// <summary>
        /// Called on each update if the current lerping value
        /// equals the lerp's starting value.
        /// </summary>
        /// <param name="endValue">The current value.</param>
        protected virtual void OnLerpFinished(float endValue)
        {
        }
    }

    /// <summary>
    /// Quick lerp for totems.
    /// </summary>
    public class TotemLerper : QuickLerp
    {
        [SerializeField]
        private string m_shaderField;

        [SerializeField]
        private Renderer m_renderer;

        [SerializeField]
        private float m_startValue;

        [SerializeField]
        private float m_endValue;

        [SerializeField]
        private Light m_light;

        [SerializeField]
        private float m_shaderMultiplier = 1.0f;

        [SerializeField]
        private float m_lightMultiplier = 1.0f;

        [SerializeField]
        private float m_initialValue;

        [SerializeField]
        private PostFabricEvent m_sndTotemIdleLoop;

        [SerializeField]
        private PostFabricEvent m_sndTotemIdleActivated;

        private void Start()
        {
            // Applies the initial value at once, with no tween.
            OnLerpValueChanged(m_initialValue);

            // A totem that starts at its end value starts with its idle loop playing.
            if (m_initialValue == m_endValue && m_sndTotemIdleLoop != null)
            {
                m_sndTotemIdleLoop.PlayEvent();
            }
        }


        public override void StartLerp(LerpDirection direction, float duration)
        {
            // Backwards swaps the ends, so the lerp runs from m_endValue to m_startValue.
            float startValue = (direction == LerpDirection.Forwards) ? m_startValue : m_endValue;
            float endValue = (direction == LerpDirection.Forwards) ? m_endValue : m_startValue;
            StartLerp(startValue, endValue, duration, TinyTweenUtils.ScaleFunc.QuarticEaseInOut);
        }

        protected override void OnLerpValueChanged(float value)
        {
            m_currentValue = value;

            if (m_renderer != null)
            {
                // The property name is m_shaderField with a leading underscore; for example "Glow"
                // becomes "_Glow". Reading .material gives this renderer its own material
                // instance.
                m_renderer.material.SetFloat(
                    string.Format("_{0}", m_shaderField),
                    value * m_shaderMultiplier);
            }

            if (m_light != null)
            {
                m_light.intensity = value * m_lightMultiplier;
            }
        }

        protected override void OnLerpStarted(float startValue, float endValue)
        {
            // Going toward the end value starts the loop; going back stops it and plays the
            // activated sound.
            if (endValue == m_endValue)
            {
                if (m_sndTotemIdleLoop != null)
                {
                    m_sndTotemIdleLoop.PlayEvent();
                }
            }
            else if (endValue == m_startValue)
            {
                if (m_sndTotemIdleLoop != null)
                {
                    m_sndTotemIdleLoop.StopEvent();
                }

                if (m_sndTotemIdleActivated != null)
                {
                    m_sndTotemIdleActivated.PlayEvent();
                }
            }
        }
    }
}
