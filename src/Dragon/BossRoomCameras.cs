/*
 * Holds the boss room's TransitionToCameraEvent references and maps each BossRoomcamera value to
 * one of them, so other code can switch views by enum through the static Instance. The object
 * registers itself as the instance on enable and unregisters on disable. While enabled it listens
 * for the game-over start and disables every referenced camera when that happens. The Player value
 * does not use a reference: it blends back to the player camera with m_blendToPlayerCamera.
 */
using Cinemachine;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class BossRoomCameras : BaseObject
    {
        /// <summary>
        /// The five fixed room views. SetAllCamerasEnabled skips any that are unassigned, but
        /// TriggerCamera calls them directly.
        /// </summary>
        [SerializeField] protected TransitionToCameraEvent m_farAwayCamera;
        [SerializeField] protected TransitionToCameraEvent m_frontCamera;
        [SerializeField] protected TransitionToCameraEvent m_backCamera;
        [SerializeField] protected TransitionToCameraEvent m_leftCamera;
        [SerializeField] protected TransitionToCameraEvent m_rightCamera;

        [SerializeField] protected TransitionToCameraEvent m_puzzleCamUp;
        [SerializeField] protected TransitionToCameraEvent m_puzzleCamDown;
        [SerializeField] protected TransitionToCameraEvent m_puzzleCamLeft;
        [SerializeField] protected TransitionToCameraEvent m_puzzleCamRight;

        [SerializeField] protected TransitionToCameraEvent m_defeated;

        [SerializeField] protected TransitionToCameraEvent m_combo1Attack;
        [SerializeField] protected TransitionToCameraEvent m_combo2Attack;
        [SerializeField] protected TransitionToCameraEvent m_combo3Attack;
        [SerializeField] protected TransitionToCameraEvent m_chargedAttack;
        [SerializeField] protected TransitionToCameraEvent m_rushAttack;

        /// <summary>
        /// Read only by the Player case of TriggerCamera.
        /// </summary>
        [Header("Player Camera blend back settings")]
        [SerializeField]
        private CinemachineBlendDefinition m_blendToPlayerCamera;

        /// <summary>
        /// The enum order does not match the field order; TriggerCamera maps by name. FollowBoss
        /// has no case, so it reaches default and logs an error. None is an explicit no-op.
        /// </summary>
        public enum BossRoomcamera
        {
            FarAway, Front, Back, Left, Right, FollowBoss, Player,None,
            Puzzle_Cam_Up, Puzzle_Cam_Down, Puzzle_Cam_Right, Puzzle_Cam_Left, Defeated,
            Combo_1_Attack, Combo_2_Attack, Combo_3_Attack, Charged_Attack, Rush_Attack
        }

        /// <summary>
        /// Set in OnEnable, so the last enabled instance wins. OnDisable clears it only when it
        /// still points to this object, so disabling an older instance does not unregister a newer
        /// one.
        /// </summary>
        private static BossRoomCameras _instance;

        public static BossRoomCameras Instance 
        {
            get
            {
                // Reached when no instance is enabled. The error is logged even if the scene
                // search finds one. If the search returns null, every later access searches and
                // logs again.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<BossRoomCameras>();
                    Debug.LogError("Did not have a Instance of BossRoomCameras");
                }
                return _instance;
            }
        }
        
        //events
        
        protected override void OnEnable()
        {
            base.OnEnable();

            if (DragonGlobalAccessor.DragonGame != null)
            {
                // Removing before adding leaves at most one subscription of this handler, even if
                // OnEnable runs again.
                DragonGlobalAccessor.DragonGame.OnGameOverStart -= OnGameOver;
                DragonGlobalAccessor.DragonGame.OnGameOverStart += OnGameOver;
            }
            
            _instance = this;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            if (DragonGlobalAccessor.DragonGame != null)
            {
                DragonGlobalAccessor.DragonGame.OnGameOverStart -= OnGameOver;
            }
            
            if (_instance == this)
            {
                _instance = null;
            }
        }
        
        //logic

        private void OnGameOver()
        {
            // Disables the cameras instead of triggering any of them, so game over starts no
            // camera transition here.
            SetAllCamerasEnabled(false);
        }

        /// <summary>
        /// Covers all fifteen references and skips null ones. Passing true enables them all again.
        /// </summary>
        public void SetAllCamerasEnabled(bool isEnabled)
        {
            SetCameraEnabled(m_farAwayCamera,isEnabled);
            SetCameraEnabled( m_frontCamera,isEnabled);
            SetCameraEnabled( m_backCamera,isEnabled);
            SetCameraEnabled( m_leftCamera,isEnabled);
            SetCameraEnabled( m_rightCamera,isEnabled);
            SetCameraEnabled( m_puzzleCamUp,isEnabled);
            SetCameraEnabled( m_puzzleCamDown,isEnabled);
            SetCameraEnabled( m_puzzleCamLeft,isEnabled);
            SetCameraEnabled( m_puzzleCamRight,isEnabled);
            SetCameraEnabled( m_defeated,isEnabled);
            SetCameraEnabled( m_combo1Attack,isEnabled);
            SetCameraEnabled( m_combo2Attack,isEnabled);
            SetCameraEnabled( m_combo3Attack,isEnabled);
            SetCameraEnabled(m_chargedAttack,isEnabled);
            SetCameraEnabled(m_rushAttack,isEnabled);
        }

        private void SetCameraEnabled(TransitionToCameraEvent cam, bool isEnabled)
        {
            if (cam != null)
            {
                cam.SetCameraEnabled(isEnabled);
            }
        }
        
        /// <summary>
        /// The reference for the chosen value must be assigned, because each case calls
        /// Trigger(null, null) on it with no null check. Player and None are the only values that
        /// need no reference.
        /// </summary>
        public void TriggerCamera(BossRoomcamera camera)
        {
            switch (camera)
            {
                case BossRoomcamera.FarAway:
                    m_farAwayCamera.Trigger(null, null);
                    break;
                case BossRoomcamera.Front:
                    m_frontCamera.Trigger(null, null);
                    break;
                case BossRoomcamera.Back:
                    m_backCamera.Trigger(null, null);
                    break;
                case BossRoomcamera.Left:
                    m_leftCamera.Trigger(null, null);
                    break;
                case BossRoomcamera.Right:
                    m_rightCamera.Trigger(null, null);
                    break;
                case BossRoomcamera.Puzzle_Cam_Up:
                    m_puzzleCamUp.Trigger(null, null);
                    break;
                case BossRoomcamera.Puzzle_Cam_Down:
                    m_puzzleCamDown.Trigger(null, null);
                    break;
                case BossRoomcamera.Puzzle_Cam_Right:
                    m_puzzleCamRight.Trigger(null, null);
                    break;
                case BossRoomcamera.Puzzle_Cam_Left:
                    m_puzzleCamLeft.Trigger(null, null);
                    break;
                case BossRoomcamera.Defeated:
                    m_defeated.Trigger(null, null);
                    break;
                case BossRoomcamera.Combo_1_Attack:
                    m_combo1Attack.Trigger(null, null);
                    break;
                case BossRoomcamera.Combo_2_Attack:
                    m_combo2Attack.Trigger(null, null);
                    break;
                case BossRoomcamera.Combo_3_Attack:
                    m_combo3Attack.Trigger(null, null);
                    break;
                case BossRoomcamera.Charged_Attack:
                    m_chargedAttack.Trigger(null, null);
                    break;
                case BossRoomcamera.Rush_Attack:
                    m_rushAttack.Trigger(null, null);
                    break;
                case BossRoomcamera.Player:
                    DragonCameraEvents.TransitionToPlayerCamera(m_blendToPlayerCamera);
                    break;
                case BossRoomcamera.None:
                    break;
                // Reached by FollowBoss and by any integer cast to BossRoomcamera outside the
                // declared values.
                default:
                    Debug.LogError("not implemented");
                    break;
            }

           
        }
    }
}
