/*
 * Chooses which of three camera rigs (exploration, flight or UI) is live and drives it.
 * SetCameraState reads the game state, turns on the matching rig's GameObject, turns off the
 * others, stores that rig as m_currentCamera and initializes it. LateUpdate then forwards the
 * frame's delta time to that rig only. While no rig is current, the position, listener orientation
 * and look-at properties return zero or identity. The remaining methods pass landing, take-off,
 * reset and input-setting requests on to a specific rig.
 */
using UnityEngine;
using Cinemachine;

namespace Sellaren.Dragon
{
    public class DragonCameraController : SimpleCameraController
    {
        [SerializeField]
        private ExplorationCamera m_explorationCamera = null;
        [SerializeField]
        private FlightCamera m_flightCamera = null;
        [SerializeField]
        private UICamera m_uiCamera = null;

        /// <summary>
        /// Stays null until InitUICamera or SetCameraState picks a rig, so the properties and
        /// LateUpdate must cope with null.
        /// </summary>
        private IDragonCamera m_currentCamera = null;
        /// <summary>
        /// LateUpdate skips the rig update whenever this is false.
        /// </summary>
        private bool m_updateCamera = true;

        public Vector3 CameraPosition
        {
            get
            {
                if(m_currentCamera != null)
                {
                    return m_currentCamera.GetCameraPosition();
                }

                return Vector3.zero;
            }
        }

        public Quaternion AudioListenerOrientation
        {
            get
            {
                if(m_currentCamera != null)
                {
                    return m_currentCamera.GetAudioListenerOrientation();
                }

                return Quaternion.identity;
            }
        }

        public Vector3 LookAtPoint
        {
            get
            {
                if(m_currentCamera != null)
                {
                    return m_currentCamera.GetLookAtPoint();
                }

                return Vector3.zero;
            }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            // Starting with every rig off means nothing renders or updates until a state is
            // chosen; DisableAllCameras leaves m_currentCamera as it is.
            DisableAllCameras();
        }

        public void DisableAllCameras()
        {
            m_explorationCamera.gameObject.SetActive(false);
            m_flightCamera.gameObject.SetActive(false);
            m_uiCamera.gameObject.SetActive(false);
        }

        public void InitUICamera()
        {
            m_explorationCamera.gameObject.SetActive(false);
            m_flightCamera.gameObject.SetActive(false);
            m_uiCamera.gameObject.SetActive(true);
            m_currentCamera = m_uiCamera;
            m_uiCamera.Initialize();
        }

        public override void InitCamera()
        {
            // Returns early once the base class flag m_isInitialised is set, so the rig is chosen
            // at most once through this path.
            if(m_isInitialised)
            {
                return;
            }

            // The rig is selected and initialized before the base class initialization runs.
            SetCameraState();

            base.InitCamera();
        }

        public void SetCameraState()
        {
            DragonGame game = DragonGlobalAccessor.DragonGame;
            // With no game object available nothing changes, and the previous rig stays current.
            if(game != null)
            {
                switch(game.GameState)
                {
                    // Intro, Loading and Frontend all use the UI rig. Game states not listed in
                    // this switch leave the rigs untouched.
                    case GameState.Intro:                        
                    case GameState.Loading:                       
                    case GameState.Frontend:
                        m_explorationCamera.gameObject.SetActive(false);
                        m_flightCamera.gameObject.SetActive(false);
                        m_uiCamera.gameObject.SetActive(true);
                        m_currentCamera = m_uiCamera;
                        // Besides deactivating their GameObjects, each case calls DisableCameras
                        // on the non-UI rigs it switches away from.
                        m_explorationCamera.DisableCameras();
                        m_flightCamera.DisableCameras();
                        m_uiCamera.Initialize();
                        break;
                    case GameState.Exploration:
                    case GameState.ExplorationDungeon:
                        m_uiCamera.gameObject.SetActive(false);
                        m_flightCamera.gameObject.SetActive(false);
                        m_explorationCamera.gameObject.SetActive(true);
                        m_currentCamera = m_explorationCamera;
                        m_flightCamera.DisableCameras();
                        m_explorationCamera.Initialize();
                        break;
                    case GameState.Flying:
                        m_uiCamera.gameObject.SetActive(false);
                        m_explorationCamera.gameObject.SetActive(false);
                        m_flightCamera.gameObject.SetActive(true);
                        m_currentCamera = m_flightCamera;
                        m_explorationCamera.DisableCameras();
                        m_flightCamera.Initialize();
                        break;
                }
            }
        }
        /// <summary>
        /// Runs in LateUpdate, after every Update of the frame, so the rig follows positions
        /// already moved this frame.
        /// </summary>
        void LateUpdate()
        {
            if(!m_updateCamera || m_currentCamera == null)
            {
                return;
            }

            m_currentCamera.CameraUpdate(Time.deltaTime);
        }

        public UICamera GetUICamera()
        {
            return m_uiCamera;
        }

        public FlightCamera GetFlightCamera()
        {
            return m_flightCamera;
        }

        public ExplorationCamera GetExplorationCamera()
        {
            return m_explorationCamera;
        }

        public void UpdateExplorationCamera()
        {
            // Re-initializes the exploration rig only while it is the current one; otherwise the
            // call does nothing.
            if(m_currentCamera == m_explorationCamera)
            {
                m_explorationCamera.Initialize();
            }
        }

        public void ActivateTakeOffCam()
        {
            m_explorationCamera.SwitchToTakeOffCam();
        }

        public void ActivateLandingCam(bool hasLanded)
        {
            // True means the player has touched down; false means the landing is still in
            // progress.
            if (hasLanded)
            {
                m_explorationCamera.HandlePlayerLanded();
            }
            else
            {
               m_explorationCamera.HandlePlayerLanding(); 
            }
            
        }

        public void UpdateFlighCameraInvertAxis()
        {
            // Expects DragonGlobalAccessor.DragonGame to be set, because it is dereferenced
            // without a null check.
            if(DragonGlobalAccessor.DragonGame.IsInFlightState() && m_flightCamera != null)
            {
                m_flightCamera.UpdateCameraInvertAxis();
            }
        }

        public void UpdateFlighCameraSensitivity()
        {
            if(DragonGlobalAccessor.DragonGame.IsInFlightState() && m_flightCamera != null)
            {
                m_flightCamera.UpdateCameraCameraSensitivity();
            }
        }

        public void ResetExplorationCamera()
        {
            // Resets only while the game is in an exploration state.
            if(DragonGlobalAccessor.DragonGame.IsInExplorationState() && m_explorationCamera != null)
            {
                m_explorationCamera.ResetCamera();
            }
        }
    }
}
