/*
 * Acts as a static event hub between code that requests camera changes and whatever handles them.
 * Each public event wraps a private static delegate through explicit add and remove accessors.
 * Each static method raises its delegate only when a handler is present, so calls with no
 * subscribers do nothing. Because the delegates are static, they keep subscribers referenced until
 * those subscribers remove their handlers.
 */
using System;
using Cinemachine;

namespace Sellaren.Dragon
{
	public class DragonCameraEvents
	{
		public static event Action<CinemachineVirtualCamera, CinemachineBlendDefinition, bool> OnTransitionToCamera
        { 
            add{ onTransitionToCamera += value; }
            remove{ onTransitionToCamera -= value; }
		}

        public static event Action<CinemachineBlendDefinition> OnTransitionToPlayerCamera
        {
            add { onTransitionToPlayerCamera += value; }
            remove { onTransitionToPlayerCamera -= value; }
        }

		public static event Action OnTransitionFinished
        {
			add{ onTransitionFinished += value; }
			remove{ onTransitionFinished -= value; }
		}

        public static event Action OnForceCompleteTransition
        {
			add{ forceCompleteTransition += value; }
			remove{ forceCompleteTransition -= value; }
		}
        public static event Action<NoiseSettings> OnSetCameraNoise
        {
			add{ setCameraNoise += value; }
			remove{ setCameraNoise -= value; }
		}

        public static event Action<float, float> OnSetCameraShake
        {
			add{ setCameraShake += value; }
			remove{ setCameraShake -= value; }
		}

        public static event Action<CameraZoomSettings> OnSetCameraZoom
        {
            add { setCameraZoom += value; }
            remove { setCameraZoom -= value; }
		}
        /// <summary>
        /// Backing delegates stay null while nothing is subscribed; the raise methods test for that
        /// before invoking.
        /// </summary>
        private static Action<CinemachineVirtualCamera, CinemachineBlendDefinition, bool> onTransitionToCamera;
        private static Action<CinemachineBlendDefinition> onTransitionToPlayerCamera;
		private static Action forceCompleteTransition;
		private static Action onTransitionFinished;
        private static Action<NoiseSettings> setCameraNoise;
        private static Action<float, float> setCameraShake;
        private static Action<CameraZoomSettings> setCameraZoom;

		/// <summary>
		/// Defaults to snapping, which forces the transition, unless the caller passes false.
		/// </summary>
		public static void TransitionToCamera(CinemachineVirtualCamera camera, CinemachineBlendDefinition blendDefinition, bool snap = true)
        {
			// The snap flag is passed through unchanged; how it affects the transition is up to
			// each handler.
			if(onTransitionToCamera != null) onTransitionToCamera(camera, blendDefinition, snap);
		}

        public static void TransitionToPlayerCamera(CinemachineBlendDefinition blend)
        {
            // Carries only the blend, since the target is the player camera chosen by the handler.
            if(onTransitionToPlayerCamera != null) onTransitionToPlayerCamera(blend);
        }

		public static void TransitionFinished()
        {
			// Lets a handler announce that a transition has completed to everyone subscribed to
			// OnTransitionFinished.
			if(onTransitionFinished != null) onTransitionFinished();
		}

		public static void ForceEndCurrentTransition()
        {
			// Raises the delegate exposed as OnForceCompleteTransition; the method name and the
			// event name differ.
			if(forceCompleteTransition != null) forceCompleteTransition();
		}

        public static void SetCameraNoise(NoiseSettings noise)
        {
			if(setCameraNoise != null) setCameraNoise(noise);
		}

        public static void SetCameraShake(float magnitude, float speed)
        {
			// The arguments come in the same order, magnitude then speed, as CameraShake.Setup
			// takes them.
			if(setCameraShake != null) setCameraShake(magnitude, speed);
		}

        public static void SetCameraZoom(CameraZoomSettings zoomSettings)
        {
            // Passes the settings object itself, so a handler that keeps it sees later changes to
            // Duration.
            if(setCameraZoom != null) setCameraZoom(zoomSettings);
        }
    }
}
