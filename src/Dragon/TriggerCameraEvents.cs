/*
 * Trigger events that drive the Cinemachine camera through DragonCameraEvents. They end a
 * transition, retarget a virtual camera's LookAt and Follow from a transform or a dialogue
 * participant, blend to a virtual camera and later back to the player camera, and apply timed
 * noise or shake. The timed events share one pattern. Awake disables the component so Update does
 * not run, and Trigger starts the effect, resets a timer and enables the component. Update then
 * adds Time.deltaTime until the duration elapses, undoes the effect and disables itself again.
 */
namespace Sellaren.Dragon
{
    using UnityEngine;

    public class ForceEndCurrentCameraTransitionEvent : TriggerEvent
    {
        public override void Trigger(Collider collider, GameObject sender)
        {
            DragonCameraEvents.ForceEndCurrentTransition();
        }
    }

    public class SetCameraLookAtEvent : TriggerEvent
    {
        public enum TargetStyle
        {
            Participant,
            Transform,
            ParticipantHead,
            ParticipantBody,
        }

        [SerializeField]
        private Cinemachine.CinemachineVirtualCamera m_camera;

        [SerializeField]
        private string m_participant;

        [SerializeField]
        private Transform m_transform;

        [SerializeField]
        private TargetStyle m_targetStyle;

        [SerializeField]
        private bool m_isFollowingParticipant;

        [SerializeField]
        private string m_participantFollow;

        [SerializeField]
        private TargetStyle m_followStyle;

        [SerializeField]
        private Transform m_transformFollow;

        public override void Trigger(Collider collider, GameObject sender)
        {
            // Look at
            Transform lookAtTransform = m_transform;
            // For any style except Transform, the target comes from the named dialogue participant
            // and the style picks which of its transforms to use. If the participant is missing,
            // the error is logged and m_transform remains the fallback.
            if (m_targetStyle != TargetStyle.Transform)
            {
                DialogueParticipant participant = DialogueCharacterLibrary.GetDialogueParticipant(m_participant);
                if (participant != null)
                {
                    lookAtTransform = participant.GetTransform(m_targetStyle);
                }
                else
                {
                    string errString = "SetCameraLookAtEvent: Target, No dialogue participant for: " + m_participant + " in: " + name;
                    Debug.LogError(errString);
                }
            }

            // A null result leaves the camera's current LookAt as it was rather than clearing it.
            if (lookAtTransform != null)
            {
                m_camera.LookAt = lookAtTransform;
            }

            // Follow
            if (m_isFollowingParticipant)
            {
                // Follow changes only when m_isFollowingParticipant is set, even for the Transform
                // style. It resolves the same way as LookAt: m_transformFollow is the fallback,
                // and a null result leaves Follow unchanged.
                Transform followTransform = m_transformFollow;
                if (m_followStyle != TargetStyle.Transform)
                {
                    DialogueParticipant participant = DialogueCharacterLibrary.GetDialogueParticipant(m_participantFollow);
                    if (participant != null)
                    {
                        followTransform = participant.GetTransform(m_followStyle);
                    }
                    else
                    {
                        string errString = "SetCameraLookAtEvent: Follow, No dialogue participant follow for: " + m_participantFollow + " in: " + name;
                        Debug.LogError(errString);
                    }
                }

                if (followTransform != null)
                {
                    m_camera.Follow = followTransform;
                }
            }
        }
    }

    public class TransitionToCameraEvent : TriggerEvent
    {
        [SerializeField]
        private Cinemachine.CinemachineVirtualCamera m_cameraToTransitionTo = null;

        [Space]
        [SerializeField]
        protected Cinemachine.CinemachineBlendDefinition m_blendToCamera;

        [SerializeField]
        private bool m_triggerOnlyOnce = true;

        [SerializeField]
        private bool m_forceTransition = false;

        [SerializeField]
        private bool m_blockPlayerInput = true;

        [SerializeField]
        private bool m_transitionBackToPlayerCamera = true;

        [Space]
        [SerializeField]
        private float m_holdTime = 1.0f;

        [Space]
        [SerializeField]
        protected Cinemachine.CinemachineBlendDefinition m_blendToPlayerCamera;

        /// <summary>
        /// Set once a transition has actually been requested; with m_triggerOnlyOnce, any later
        /// trigger returns early.
        /// </summary>
        private bool m_hasTriggered = false;

        /// <summary>
        /// Seconds since the blend to the target camera finished; Update returns to the player
        /// camera once this reaches m_holdTime.
        /// </summary>
        private float m_holdTimer;

        protected override void Awake()
        {
            base.Awake();

            if (m_cameraToTransitionTo != null)
            {
                m_cameraToTransitionTo.enabled = false; // EXPLOIT: I need to disable this because the PVS script uses this virtual camers gameobject to check if it is active or not before deactivating. so this temp bool is needed to avoid the check.
            }
            else
            {
                Debug.LogError("TransitionToCameraEvent Awake with no camera to transition", this);
            }

            // Starts disabled so Update does not count until OnTransitionFinished enables it.
            enabled = false;
        }

        private void Update()
        {
            m_holdTimer += Time.deltaTime;
            if (m_holdTimer >= m_holdTime)
            {
                // For example, with the default m_holdTime of 1.0 at 60 frames per second, about
                // 60 frames after the blend finishes the player camera blends back in and this
                // component disables itself.
                DragonCameraEvents.TransitionToPlayerCamera(m_blendToPlayerCamera);
                enabled = false;
            }
        }

        public override void Trigger(Collider collider = null, GameObject sender = null)
        {
            if (m_triggerOnlyOnce && m_hasTriggered)
            {
                return;
            }

            // A transition counts as a dialogue transition when it is forced or when
            // DialogueExecutor is running. Only non-dialogue transitions are dropped while
            // TransitionHUD reports that it is transitioning.
            var isDialogueTransition = m_forceTransition || Singleton<DialogueExecutor>.Instance.Executing;

            if (!isDialogueTransition && Singleton<TransitionHUD>.HasInstance && Singleton<TransitionHUD>.Instance.IsTransitioning)
            {
                return;
            }

            if (m_cameraToTransitionTo == null)
            {
                Debug.LogError("TransitionToCameraEvent Trigger with no camera to transition", this);
                return;
            }

            DragonCameraEvents.TransitionToCamera(m_cameraToTransitionTo, m_blendToCamera, isDialogueTransition);

            // Marked only after the camera exists and the transition was requested, so an attempt
            // blocked above can still fire later even with m_triggerOnlyOnce.
            m_hasTriggered = true;

            if (m_transitionBackToPlayerCamera)
            {
                // Subscribed per trigger and removed by the handler itself, so each transition
                // drives one hold-and-return cycle.
                DragonCameraEvents.OnTransitionFinished += OnTransitionFinished;
            }

            if (m_blockPlayerInput)
            {
                DragonGlobalAccessor.DragonInputManager.DisableInput();
            }
        }

        private void OnTransitionFinished()
        {
            // Unsubscribes first so later finished transitions do not restart the hold timer.
            DragonCameraEvents.OnTransitionFinished -= OnTransitionFinished;

            // Enabling lets Update count the hold time starting from zero.
            enabled = true;
            m_holdTimer = 0.0f;
        }

        public void SetCameraEnabled(bool isEnabled)
        {
            if (m_cameraToTransitionTo != null)
            {
                // Toggles the same virtual camera component that Awake disables.
                m_cameraToTransitionTo.enabled = isEnabled;
            }
        }
    }

    public class TransitionToPlayerCameraEvent : TriggerEvent
    {
        [SerializeField]
        private Cinemachine.CinemachineBlendDefinition m_blendToPlayerCamera;

        public override void Trigger(Collider collider, GameObject sender)
        {
            DragonCameraEvents.TransitionToPlayerCamera(m_blendToPlayerCamera);
        }
    }

    public class SetCameraNoiseEvent : TriggerEvent
    {
        [SerializeField]
        private float m_noiseTime = 5.0f;

        [SerializeField]
        private Cinemachine.NoiseSettings m_noiseProfile = null;

        private float m_noiseTimer = 0.0f;

        protected override void Awake()
        {
            base.Awake();
            enabled = false;
        }

        private void Update()
        {
            m_noiseTimer += Time.deltaTime;
            if (m_noiseTimer >= m_noiseTime)
            {
                // Once m_noiseTime seconds have passed (5 by default), the noise profile is reset
                // with null.
                DragonCameraEvents.SetCameraNoise(null);
                enabled = false;
            }
        }

        public override void Trigger(Collider collider, GameObject sender)
        {
            DragonCameraEvents.SetCameraNoise(m_noiseProfile);
            // Triggering again while noise is active restarts the timer, giving a full m_noiseTime
            // from now.
            m_noiseTimer = 0.0f;
            enabled = true;
        }
    }

    public class SetCameraShakeEvent : TriggerEvent
    {
        [SerializeField]
        private float m_speed = 2f;

        [SerializeField]
        private float m_shakeTime = 1f;

        [SerializeField]
        private float m_magnitude = 0f;

        private float m_shakeTimer = 0.0f;

        protected override void Awake()
        {
            base.Awake();
            enabled = false;
        }

        private void Update()
        {
            m_shakeTimer += Time.deltaTime;
            if (m_shakeTimer >= m_shakeTime)
            {
                DragonCameraEvents.SetCameraShake(0.0f, 0.0f);
                enabled = false;
            }
        }

        public override void Trigger(Collider collider, GameObject sender)
        {
            // The default magnitude is 0, so the shake has no strength unless a magnitude is set.
            DragonCameraEvents.SetCameraShake(m_magnitude, m_speed);
            m_shakeTimer = 0.0f;
            enabled = true;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Any disable stops the shake and pushes the timer to its end, whether from Update's
            // own timeout or the object being deactivated mid-shake, so a shake never outlives the
            // component.
            m_shakeTimer = m_shakeTime;
            DragonCameraEvents.SetCameraShake(0.0f, 0.0f);
        }
    }
}
