/*
 * Registers a scene object as a dialogue participant while it is enabled, and forwards dialogue
 * commands to other components on the same GameObject. The commands are moving, looking at a
 * point, emoting and picking camera targets. OnEnable caches the AIMovement, AIStateMachineBody
 * and SkyPlayer components before registering, so every command relies on OnEnable having run. If
 * one of those components is missing, its part of a command is skipped. Moving and look-at store
 * the caller's completion handler in a private event and pass a private relay method to
 * AIMovement, which later calls the stored handler. GetTransform picks a camera target and falls
 * back to the object's own transform.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class DialogueParticipant : BaseObject
    {
        /// <summary>
        /// This string is the key sent with each registration notice. An unconfigured participant
        /// reports "Undefined".
        /// </summary>
        [SerializeField]
        private string m_participantType = "Undefined";
        /// <summary>
        /// The override, head and body transforms are optional. GetTransform uses the object's own
        /// transform when the one it needs is null.
        /// </summary>
        [SerializeField]
        private Transform m_overrideTransform;
        [SerializeField]
        private Transform m_headTransform;
        [SerializeField]
        private Transform m_bodyTransform;

        /// <summary>
        /// These references are fetched again on every enable, so any serialized value is replaced
        /// then.
        /// </summary>
        [SerializeField, HideInInspector]
        private AIMovement m_aiMovement;

        [SerializeField, HideInInspector]
        private AIStateMachineBody m_AIBody;

        [SerializeField, HideInInspector]
        private SkyPlayer m_skyPlayer;

        /// <summary>
        /// Both events are set with plain assignment inside the class, so each new call replaces
        /// the stored handler instead of adding to it. Only the handler from the latest call is
        /// relayed.
        /// </summary>
        private event YieldableEvent.OnEventCompletedHandler OnReachedDestination;
        private event YieldableEvent.OnEventCompletedHandler OnReachedLookingAt;

        public string ParticipantType
        {
            get { return m_participantType; }
            set { m_participantType = value; }
        }

        /// <summary>
        /// The AIMovement path and the SkyPlayer path are separate. An object with both components
        /// gets both calls, and the failure log is written only when neither component exists.
        /// </summary>
        public void MoveCharacterToDestination(Transform destination, YieldableEvent.OnEventCompletedHandler onReachedDestination, YieldableEvent instance)
        {
            OnReachedDestination = onReachedDestination;
            if (m_aiMovement != null)
            {
                m_aiMovement.SetCharacterDestination(0, destination, OnReachedDestinationCallback, instance, AIMovement.State.Dialog);
            }
            else if (m_skyPlayer == null)
            {
                Debug.Log(string.Format("Character {0} had a null value for AIMovement and therefore MoveCharacterToDestination has failed.", m_participantType));
            }

            if (m_skyPlayer != null)
            {
                m_skyPlayer.MoveToStartingPositionForDialogue(destination);
            }
        }

        /// <summary>
        /// With a SkyPlayer, the work is passed on to it. Without one, the object is snapped to the
        /// start point and turned to face the destination, and isMoving is not used.
        /// </summary>
        public void MoveSkyDialoguePlayerFromStartPointToDestination(Transform startPoint, Transform destination, bool isMoving)
        {
            if (m_skyPlayer != null)
            {
                m_skyPlayer.MoveToStartingPositionAndSetDestinationForDialogue(startPoint, destination, isMoving);
            }
            else
            {
                transform.position = startPoint.position;
                Vector3 vectorStartToDestination = destination.position - transform.position;
                // If the start point and the destination share a position, the normalized vector
                // is zero.
                transform.forward = vectorStartToDestination.normalized;
            }
        }

        /// <summary>
        /// Without AIMovement this does nothing.
        /// </summary>
        public void LookAt(Transform watchPoint)
        {
            if (m_aiMovement != null)
            {
                m_aiMovement.LookAt(watchPoint);
            }
        }

        public void StopLookAt ()
        {
            if (m_aiMovement)
            {
                m_aiMovement.StopLookAt();
            }
        }

        /// <summary>
        /// The handler is stored even when there is no AIMovement, but in that case nothing here
        /// ever calls it.
        /// </summary>
        public void LookAt(Transform lookAtPoint, YieldableEvent.OnEventCompletedHandler onReachedLookingAt, YieldableEvent instance)
        {
            OnReachedLookingAt = onReachedLookingAt;
            if (m_aiMovement != null)
            {
                m_aiMovement.LookAt(lookAtPoint, OnReachedLookingAtCallback, instance);
            }
        }

        /// <summary>
        /// AIStateMachineBody is used before SkyPlayer. If neither exists, the callback is never
        /// invoked.
        /// </summary>
        public void TriggerEmote(AIStateMachineBody.DialogEmotes emote, YieldableEvent.OnEventCompletedHandler callback, YieldableEvent instance)
        {
            if (m_AIBody != null)
            {
                m_AIBody.TriggerEmote(emote, callback, instance);
            }
            else if (m_skyPlayer != null)
            {
                m_skyPlayer.TriggerEmote(emote, callback, instance);
            }
        }

        #region Private Event Methods

        /// <summary>
        /// Relays completion to the handler stored by the latest move call. The null check covers
        /// the case where no handler was stored.
        /// </summary>
        private void OnReachedDestinationCallback(YieldableEvent instance)
        {
            if (OnReachedDestination != null)
            {
                OnReachedDestination(instance);
            }
        }

        private void OnReachedLookingAtCallback(YieldableEvent instance)
        {
            if (OnReachedLookingAt != null)
            {
                OnReachedLookingAt(instance);
            }
        }

        #endregion Private Event Methods

        /// <summary>
        /// The Participant and Transform styles resolve the same way, preferring the override
        /// transform.
        /// </summary>
        public Transform GetTransform(SetCameraLookAtEvent.TargetStyle targetStyle)
        {
            switch(targetStyle)
            {
                case SetCameraLookAtEvent.TargetStyle.Participant:
                    return m_overrideTransform != null ? m_overrideTransform : transform;
                case SetCameraLookAtEvent.TargetStyle.Transform:
                    return m_overrideTransform != null ? m_overrideTransform : transform;
                case SetCameraLookAtEvent.TargetStyle.ParticipantHead:
                    return m_headTransform != null ? m_headTransform : transform;
                case SetCameraLookAtEvent.TargetStyle.ParticipantBody:
                    return m_bodyTransform != null ? m_bodyTransform : transform;
                default:
                    return transform;
            }
        }

        #region BaseObject Implementation

        protected override void OnEnable()
        {
            base.OnEnable();
            // The components must be cached before Bind, so that code reacting to the registration
            // finds them set.
            m_AIBody = GetComponent<AIStateMachineBody>();
            m_aiMovement = GetComponent<AIMovement>();
            m_skyPlayer = GetComponent<SkyPlayer>();

            Bind();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Unbind();
        }

        #endregion BaseObject Implementation

        /// <summary>
        /// This runs on every enable, so disabling and re-enabling the object registers it and
        /// notifies the executor again. Unbind sends no matching notice to the executor.
        /// </summary>
        private void Bind()
        {
            DialogueCharacterLibrary.RegisterParticipant(this);
            Singleton<DialogueExecutor>.Instance.NotifyRegistration(m_participantType);
        }

        private void Unbind()
        {
            DialogueCharacterLibrary.UnregisterParticipant(this);
        }
        
    }
}
