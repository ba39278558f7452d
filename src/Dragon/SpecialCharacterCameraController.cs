/*
 * Maps named camera shots to the objects that perform them for one character. On Awake it looks up
 * the character's CharacterAnimatorController. Each time it is enabled, it registers itself as
 * camera handler with every CameraStateBehaviour on that animator. triggerCamera routes the three
 * generic shots to serialized TransitionToCameraEvent components and Player to a blend back
 * through DragonCameraEvents. Each BossRoom_ shot goes to the same-named camera on the
 * BossRoomCameras singleton, and None does nothing.
 */
using Cinemachine;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class SpecialCharacterCameraController : MonoBehaviour
    {
        /// <summary>
        /// Each BossRoom_ entry corresponds by name to a BossRoomCameras.BossRoomcamera member;
        /// None is the explicit no-op value.
        /// </summary>
        public enum CameraShot
        {
            CloseUp,
            FarAway,
            Middle,
            Player,

            BossRoom_FarAway,
            BossRoom_Front,
            BossRoom_Back,
            BossRoom_Left,
            BossRoom_Right,

            BossRoom_Puzzle_Cam_Up,
            BossRoom_Puzzle_Cam_Down,
            BossRoom_Puzzle_Cam_Right,
            BossRoom_Puzzle_Cam_Left,

            BossRoom_Defeated,
            BossRoom_Combo_1_Attack,
            BossRoom_Combo_2_Attack,
            BossRoom_Combo_3_Attack,
            BossRoom_Charged_Attack,
            BossRoom_Rush_Attack,

            None
        }

        /// <summary>
        /// Not serialized, so it is filled in Awake; without that component it stays null and
        /// SetupAnimator does nothing.
        /// </summary>
        protected CharacterAnimatorController m_animatorController = null;
        [SerializeField]
        protected TransitionToCameraEvent m_closeUpCamera = null;
        [SerializeField]
        protected TransitionToCameraEvent m_farAwayCamera = null;

        [SerializeField]
        protected TransitionToCameraEvent m_middleCamera = null;

        /// <summary>
        /// Blend used only by the Player shot when returning to the player camera.
        /// </summary>
        [Header("Player Camera blend back settings")]
        [SerializeField]
        private CinemachineBlendDefinition m_blendToPlayerCamera;

        /// <summary>
        /// A subclass overriding Awake must call this base version, or m_animatorController stays
        /// null and no behaviours get registered.
        /// </summary>
        protected virtual void Awake()
        {
            m_animatorController = GetComponent<CharacterAnimatorController>();
        }

        private void OnEnable()
        {
            // Unity runs OnEnable after Awake on an enabled object, so the animator lookup is
            // already done; re-enabling repeats the registration.
            SetupAnimator();
        }

        public void SetupAnimator()
        {
            if (m_animatorController != null)
            {
                // Collects every CameraStateBehaviour instance attached to states of this
                // animator's controller.
                CameraStateBehaviour[] behaviours = m_animatorController.Animator.GetBehaviours<CameraStateBehaviour>();
                // The length is cached in j once, before the loop starts.
                for (int i = 0, j = behaviours.Length; i < j; i++)
                {
                    behaviours[i].SetCameraHandler(this);
                }
            }
        }

        public void triggerCamera(CameraShot shot)
        {
            switch (shot)
            {
                case CameraShot.CloseUp:
                {
                    m_closeUpCamera.Trigger();
                    break;
                }
                case CameraShot.FarAway:
                {
                    m_farAwayCamera.Trigger();
                    break;
                }
                case CameraShot.Middle:
                {
                    m_middleCamera.Trigger();
                    break;
                }
                case CameraShot.Player:
                {
                    // Goes through the static event hub, so it has no effect when no handler is
                    // subscribed.
                    DragonCameraEvents.TransitionToPlayerCamera(m_blendToPlayerCamera);
                    break;
                }
                case CameraShot.BossRoom_FarAway:
                {
                    // Every BossRoom_ case reads BossRoomCameras.Instance at call time, so that
                    // singleton must exist when these shots fire.
                    BossRoomCameras.Instance.TriggerCamera(BossRoomCameras.BossRoomcamera.FarAway);
                    break;
                }
                case CameraShot.BossRoom_Front:
                {
                    BossRoomCameras.Instance.TriggerCamera(BossRoomCameras.BossRoomcamera.Front);
                    break;
                }
                case CameraShot.BossRoom_Back:
                {
                    BossRoomCameras.Instance.TriggerCamera(BossRoomCameras.BossRoomcamera.Back);
                    break;
                }
                case CameraShot.BossRoom_Left:
                {
                    BossRoomCameras.Instance.TriggerCamera(BossRoomCameras.BossRoomcamera.Left);
                    break;
                }
                case CameraShot.BossRoom_Right:
                {
                    BossRoomCameras.Instance.TriggerCamera(BossRoomCameras.BossRoomcamera.Right);
                    break;
                }
                case CameraShot.BossRoom_Puzzle_Cam_Up:
                {
                    BossRoomCameras.Instance.TriggerCamera(BossRoomCameras.BossRoomcamera.Puzzle_Cam_Up);
                    break;
                }
                case CameraShot.BossRoom_Puzzle_Cam_Down:
                {
                    BossRoomCameras.Instance.TriggerCamera(BossRoomCameras.BossRoomcamera.Puzzle_Cam_Down);
                    break;
                }
                // Case order does not matter in a switch, so Left coming before Right here has no
                // effect.
                case CameraShot.BossRoom_Puzzle_Cam_Left:
                {
                    BossRoomCameras.Instance.TriggerCamera(BossRoomCameras.BossRoomcamera.Puzzle_Cam_Left);
                    break;
                }
                case CameraShot.BossRoom_Puzzle_Cam_Right:
                {
                    BossRoomCameras.Instance.TriggerCamera(BossRoomCameras.BossRoomcamera.Puzzle_Cam_Right);
                    break;
                }
                case CameraShot.BossRoom_Defeated:
                {
                    BossRoomCameras.Instance.TriggerCamera(BossRoomCameras.BossRoomcamera.Defeated);
                    break;
                }
                case CameraShot.BossRoom_Combo_1_Attack:
                {
                    BossRoomCameras.Instance.TriggerCamera(BossRoomCameras.BossRoomcamera.Combo_1_Attack);
                    break;
                }
                case CameraShot.BossRoom_Combo_2_Attack:
                {
                    BossRoomCameras.Instance.TriggerCamera(BossRoomCameras.BossRoomcamera.Combo_2_Attack);
                    break;
                }
                case CameraShot.BossRoom_Combo_3_Attack:
                {
                    BossRoomCameras.Instance.TriggerCamera(BossRoomCameras.BossRoomcamera.Combo_3_Attack);
                    break;
                }
                case CameraShot.BossRoom_Charged_Attack:
                {
                    BossRoomCameras.Instance.TriggerCamera(BossRoomCameras.BossRoomcamera.Charged_Attack);
                    break;
                }
                case CameraShot.BossRoom_Rush_Attack:
                {
                    BossRoomCameras.Instance.TriggerCamera(BossRoomCameras.BossRoomcamera.Rush_Attack);
                    break;
                }
                // None and any value without a case fall through here and trigger nothing.
                default:
                    break;
            }
        }
    }
}
