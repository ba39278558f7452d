/*
 * Holds one zoom request, with a target distance, a tween duration and an easing function, as
 * carried by DragonCameraEvents.SetCameraZoom.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    [System.Serializable]
    public class CameraZoomSettings
    {
        [SerializeField] private TinyTweenUtils.ScaleFunc m_scaleFunc;

        [SerializeField]
        [Tooltip("The default zoom distance of the player camera is 10 units away")]
        private float m_distance = 10.0f;
        [SerializeField] private float m_duration = 1.0f;

        public float Distance => m_distance;
        public TinyTweenUtils.ScaleFunc ScaleFunc => m_scaleFunc;

        public float Duration
        {
            get => m_duration;
            // Duration is the only value code can change; distance and easing come from the
            // inspector.
            set => m_duration = value;
        }
    }
}
