/*
 * Drives the exploration virtual cameras, switching among a human-follow camera, a dragon-follow
 * camera, a take-off camera and any camera passed in by camera events, and tracks each switch's
 * blend through the Cinemachine brain. Initialize subscribes the event handlers once and, once the
 * human player exists, binds follow targets, confiner bounds, zoom and the post-processing
 * profile. CameraUpdate must be called every frame: it polls for blend completion, advances the
 * zoom tween onto both transposers' follow offsets, and moves the audio listener while its
 * position is handled here. m_currentCamera records the chosen camera and is shared by the
 * switching, noise, shake and listener code.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.PostProcessing;

using Cinemachine;
using TinyTween;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Handles all cameras during exploration state
    /// </summary>
    public class ExplorationCamera : BaseObject, IDragonCamera
    {
        // ======================================================================
        #region Variables

        // EXPLORATION CAMERA PROPERTIES
        [SerializeField]
        private ExplorationCameraProperties m_properties                = null;
        /// <summary>
        /// Its collider is given to both confiners, once in Initialize and again through the
        /// listener registered there.
        /// </summary>
        [SerializeField]
        private ColliderVariable m_levelBoundsVar                       = null;
        [SerializeField]
        private List<PostProcessingProfile> m_postProcessingProfilesDebug = null;
    
        // VIRTUAL CAMERAS
        [SerializeField]
        private CinemachineVirtualCamera m_humanCamera                  = null;
        [SerializeField]
        private CinemachineConfiner m_humanConfiner                     = null;
        [SerializeField]
        private CinemachineVirtualCamera m_dragonCamera                 = null;
        [SerializeField]
        private CinemachineConfiner m_dragonConfiner                    = null;
        [SerializeField]
        private CinemachineVirtualCamera m_takeOffCamera                = null;

        // CAMERA VARIABLES
        private CinemachineBrain m_brain                                = null;
        /// <summary>
        /// Camera chosen most recently; null until AcquireTargets runs, and it may be a camera this
        /// component does not own.
        /// </summary>
        private CinemachineVirtualCamera m_currentCamera                = null;
        /// <summary>
        /// Set at the end of the frame after a transition starts, and cleared by
        /// UpdateIsTransitioning once the brain stops blending.
        /// </summary>
        private bool m_isTransitioning                                  = false;
        /// <summary>
        /// Keeps event handlers from being added twice, because Initialize can run more than once.
        /// </summary>
        private bool m_hasRegisteredEvents                              = false;

        // ZOOM VARIABLES
        private FloatTween m_zoomTween                                  = new FloatTween();
        /// <summary>
        /// Zoom is a distance along one fixed direction, and both transposers share that direction;
        /// the defaults come from the human transposer at the first Initialize.
        /// </summary>
        private float m_defaultZoomDistance                             = 0; 
        private float m_currentZoomDistance                             = 0;
        private Vector3 m_normalisedZoomOffset                          = Vector3.zero;
        private CinemachineTransposer m_humanTransposer                 = null;
        private CinemachineTransposer m_dragonTransposer                = null;

        // AUDIO LISTENER
        [SerializeField]
        private DragonAudioListener m_audioListener                     = null;
        /// <summary>
        /// Non-null only when the camera given to OnTransitionToCamera is a DragonVirtualCamera; it
        /// then supplies the listener's target position.
        /// </summary>
        private DragonVirtualCamera m_specialCam                        = null;
        /// <summary>
        /// Listener position when a transition began, the start point of the listener lerp during a
        /// blend.
        /// </summary>
        private Vector3 m_startingListenerPosition                      = Vector3.zero;

        // LEVEL BOUNDS
        private float m_levelBoundsXMax                                 = 0.0f;
        private float m_levelBoundsXMin                                 = 0.0f;
        private float m_levelBoundsZMax                                 = 0.0f;
        private float m_levelBoundsZMin                                 = 0.0f;

        private PostProcessingBehaviour m_postProcessingComponent       = null;


        /// <summary>
        /// Exploration Human camera
        /// </summary>
        public CinemachineVirtualCamera HumanCamera
        {
            get { return m_humanCamera; }
        }


        /// <summary>
        /// Exploration Dragon camera
        /// </summary>
        public CinemachineVirtualCamera DragonCamera
        {
            get { return m_dragonCamera; }
        }


        #endregion Variables

        // ======================================================================
        #region MonoBehaviour Methods

        protected override void Awake()
        {
            base.Awake();

            // The transposers are cached here, so both player cameras need a CinemachineTransposer
            // body before Initialize reads their offsets.
            m_postProcessingComponent = GetComponent<PostProcessingBehaviour>();
            m_brain = GetComponent<CinemachineBrain>();
            m_humanTransposer = m_humanCamera.GetCinemachineComponent<CinemachineTransposer>();
            m_dragonTransposer = m_dragonCamera.GetCinemachineComponent<CinemachineTransposer>();
        }
        
        public override void Initialize()
        {
            base.Initialize();

			DragonGame game = DragonGlobalAccessor.DragonGame;

            if (!m_hasRegisteredEvents)
            {
                game.OnSwitchPlayer += OnPlayerSwitch;
                m_levelBoundsVar.AddListener(CalculateLevelConstraints);
                DragonCameraEvents.OnTransitionToCamera += OnTransitionToCamera;
                DragonCameraEvents.OnTransitionToPlayerCamera += OnTransitionToPlayerCamera;
                DragonCameraEvents.OnForceCompleteTransition += ForceCompleteTransition;
                DragonCameraEvents.OnSetCameraNoise += SetCameraNoise;
                DragonCameraEvents.OnSetCameraShake += SetCameraShake;
                DragonCameraEvents.OnSetCameraZoom += SetCameraZoom;

                // Example: a human offset of (0, 3, -4) gives a default distance of 5 and a
                // direction of (0, 0.6, -0.8); the dragon camera later gets the same direction.
                m_defaultZoomDistance = m_humanTransposer.m_FollowOffset.magnitude;
                m_normalisedZoomOffset = m_humanTransposer.m_FollowOffset.normalized;
                m_currentZoomDistance = m_defaultZoomDistance;

                m_hasRegisteredEvents = true;
            }

            // We need the player objects to parent to, but those objects
            // don't exist yet on the first set up. We wait until we have them.
            if (game.GetExplorationPlayerOfType(ExplorationCharacterType.Human) == null)
            {
                // Handlers are already registered at this point, so a later Initialize call, after
                // the players exist, finishes the setup below.
                return;
            }

            AcquireTargets();

            // Applies the current bounds value directly to both confiners.
            CalculateLevelConstraints(m_levelBoundsVar.Value);

            // hack, make sure the cameras are initially in the right place
            m_humanCamera.transform.position = m_humanCamera.Follow.position + m_humanTransposer.m_FollowOffset;
            // Each camera is placed at its follow target plus its current offset and aimed at the
            // target.
            m_humanCamera.transform.LookAt(m_humanCamera.Follow);
            m_dragonCamera.transform.position = m_dragonCamera.Follow.position + m_dragonTransposer.m_FollowOffset;
            m_dragonCamera.transform.LookAt(m_dragonCamera.Follow);
            // Restores the default distance on both transposers and stops any running zoom tween.
            ResetCameraZoom();
    
            if (m_properties == null || m_postProcessingComponent == null)
            {
                Debug.LogError("Camera with no properties or postProcessingComponent: " + name);
                return;
            }

            // Exploration state uses the exploration profile; any other state uses the dungeon
            // profile.
            if (game.GameState == GameState.Exploration)
            {
                m_postProcessingComponent.profile = m_properties.ExplorationProfile;
            }
            else
            {
                m_postProcessingComponent.profile = m_properties.DungeonProfile;
            }

        }


        /// <summary>
        /// Immediately completes any active camera blend.
        /// </summary>
        private void ForceCompleteTransition()
        {
            if (m_brain.ActiveBlend != null)
            {
                // Pushing the blend time to its duration ends the blend; the next CameraUpdate
                // sees IsBlending false and raises TransitionFinished.
                m_brain.ActiveBlend.TimeInBlend = m_brain.ActiveBlend.Duration;
            }
        }


        private void OnTransitionToPlayerCamera(CinemachineBlendDefinition blend)
        {
            if (!DragonGlobalAccessor.DragonGame.IsInExplorationState())
            {
                return;
            }
            // Already on a player camera, so the blend setting and the enabled cameras stay as
            // they are.
            if (m_currentCamera == m_dragonCamera || m_currentCamera == m_humanCamera)
            {
                return;
            }

            // The brain uses this default blend for the camera switch made just below.
            m_brain.m_DefaultBlend = blend;

            // Ensure that the camera is a human or dragon camera

            if (m_currentCamera != null)
            {
                m_currentCamera.enabled = false;
            }

            m_specialCam = null;
            m_startingListenerPosition = m_audioListener.transform.position;
            if (DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayerType() == ExplorationCharacterType.Human)
            {
                m_humanCamera.enabled = true;
                m_dragonCamera.enabled = false;
                m_currentCamera = m_humanCamera;
            }
            else
            {
                m_humanCamera.enabled = false;
                m_dragonCamera.enabled = true;
                m_currentCamera = m_dragonCamera;
            }

            // When the blend finishes, OnBackToPlayerCamera re-enables input, hands listener
            // positioning back and unsubscribes itself.
            DragonCameraEvents.OnTransitionFinished += OnBackToPlayerCamera;

            // The flag is raised only at the end of the frame, after the brain has handled the
            // newly enabled camera, so CameraUpdate then polls a blend that has already begun.
            StartCoroutine(SetIsTransitioningFlag());
        }


        private void OnTransitionToCamera(CinemachineVirtualCamera newCamera, CinemachineBlendDefinition blend, bool forceTransition)
        {
            if (!DragonGlobalAccessor.DragonGame.IsInExplorationState())
            {
                return;
            }

            // cancel all active hold buttons when entering or exiting auto-cams
            DragonGlobalAccessor.DragonInputManager.CancelAllHoldButtons();
            // While both players are knocked out, switches to any camera other than the two player
            // cameras are ignored.
            if (newCamera != m_humanCamera && newCamera != m_dragonCamera && DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer().IsKnockedOut && DragonGlobalAccessor.DragonGame.GetNonCurrentExplorationPlayer().IsKnockedOut)
            {
                return;
            }

            // Unless forced, the switch is dropped while the TransitionHUD is running its
            // transition.
            if (!forceTransition && Singleton<TransitionHUD>.HasInstance && Singleton<TransitionHUD>.Instance.IsTransitioning)
            {
                return;
            }

            // The as-cast yields null for a plain virtual camera, so the listener then follows
            // that camera's own position.
            m_specialCam = newCamera as DragonVirtualCamera;
            m_startingListenerPosition = m_audioListener.transform.position;
            // CameraUpdate places the listener from now on, until OnBackToPlayerCamera gives that
            // control back.
            m_audioListener.PositionHandledExternally = true;

            m_brain.m_DefaultBlend = blend;

            if (m_currentCamera != null)
            {
                m_currentCamera.enabled = false;
            }
            // newCamera may be null; the old camera is then disabled and no camera is enabled
            // here.
            m_currentCamera = newCamera;
            if (m_currentCamera != null)
            {
                m_currentCamera.enabled = true;
            }

            StartCoroutine(SetIsTransitioningFlag());
        }


        private IEnumerator SetIsTransitioningFlag()
        {
            yield return new WaitForEndOfFrame();

            m_isTransitioning = true;
        }


        private void OnBackToPlayerCamera()
        {
            if (!DragonGlobalAccessor.DragonGame.IsInExplorationState())
            {
                return;
            }

            DragonCameraEvents.OnTransitionFinished -= OnBackToPlayerCamera;
            DragonGlobalAccessor.DragonInputManager.ForceEnableInput();
            m_audioListener.PositionHandledExternally = false;
        }

        
        private void SetCameraNoise(NoiseSettings noise)
        {
            // On a player camera, both player cameras get the noise profile, so it stays in place
            // across a player switch; otherwise only the current camera gets it, and nothing
            // happens when there is no current camera.
            if (m_currentCamera == m_dragonCamera || m_currentCamera == m_humanCamera)
            {
                CinemachineBasicMultiChannelPerlin perlin = m_dragonCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
                if (perlin != null)
                {
                    perlin.m_NoiseProfile = noise;
                }
                perlin = m_humanCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
                if (perlin != null)
                {
                    perlin.m_NoiseProfile = noise;
                }
            }
            else if (m_currentCamera != null)
            {
                CinemachineBasicMultiChannelPerlin perlin = m_currentCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
                if (perlin != null)
                {
                    perlin.m_NoiseProfile = noise;
                }
            }
        }


        private void SetCameraShake(float magnitude, float speed)
        {
			// Same rule as SetCameraNoise: both player cameras, or only the current non-player
			// camera.
			if (m_currentCamera == m_dragonCamera || m_currentCamera == m_humanCamera)
			{
                CameraShake cameraShake = m_dragonCamera.GetComponent<CameraShake>();
                if (cameraShake != null)
                {
                    cameraShake.Setup(magnitude, speed);
                }
                cameraShake = m_humanCamera.GetComponent<CameraShake>();
				if (cameraShake != null)
				{
					cameraShake.Setup(magnitude, speed);
				}
			}
			else if (m_currentCamera != null)
			{
				CameraShake cameraShake = m_currentCamera.GetComponent<CameraShake>();
				if (cameraShake != null)
				{
					cameraShake.Setup(magnitude, speed);
				}
			}
		}

        private void SetCameraZoom(CameraZoomSettings zoomSettings)
        {
            // The tween starts from the current distance, so a new zoom issued mid-tween continues
            // from where the last one stopped; CameraUpdate applies its value.
            m_zoomTween.Start(m_currentZoomDistance, zoomSettings.Distance, zoomSettings.Duration, TinyTweenUtils.GetScaleFunc(zoomSettings.ScaleFunc));
        }


        /// <summary>
        /// Reset the zoom level to normal distance from cameras' follow targets
        /// Stops any tweens on the zoom, but does not stop any that were not started from this component.
        /// </summary>
        public void ResetCameraZoom()
        {
            // The tween is stopped before the distance is overwritten, so a running zoom cannot
            // replace the default on the next CameraUpdate.
            m_zoomTween.Stop(TinyTween.StopBehavior.AsIs);

            m_currentZoomDistance = m_defaultZoomDistance;
            m_humanTransposer.m_FollowOffset = m_normalisedZoomOffset * m_currentZoomDistance;
			m_dragonTransposer.m_FollowOffset = m_normalisedZoomOffset * m_currentZoomDistance;
            
        }


        private void CalculateLevelConstraints(Collider newLevelBounds)
        {
            // Both confiners share the same bounding collider.
            m_humanConfiner.m_BoundingVolume = newLevelBounds;
            m_dragonConfiner.m_BoundingVolume = newLevelBounds;
        }

        #endregion

        // ======================================================================
        #region IDragonCamera implementation
        
        public Vector3 GetCameraPosition()
        {
            return transform.position;
        }


        public Vector3 GetLookAtPoint()
        {
            // Falls back to this object's position whenever a player camera or its follow target
            // is missing.
            if (m_humanCamera == null || m_humanCamera.Follow == null || m_dragonCamera == null || m_dragonCamera.Follow == null)
            {
                return transform == null ? Vector3.zero : transform.position;
            }

            // An enabled human camera wins; otherwise the dragon's follow point is used, even
            // while the take-off or another camera is active.
            return m_humanCamera.enabled ? m_humanCamera.Follow.position : m_dragonCamera.Follow.position;
        }


        public Quaternion GetAudioListenerOrientation()
        {
            return Quaternion.identity;
        }        

        #endregion

        // ======================================================================
        #region Private Methods

        
        private void OnPlayerSwitch(ExplorationCharacterType newPlayer)
        {
			// m_currentCamera changes only when it was the other player camera, so a non-player
			// camera in use stays current.
			if (newPlayer == ExplorationCharacterType.Human)
			{
                m_humanCamera.enabled = true;
                m_dragonCamera.enabled = false;

                if (m_currentCamera == m_dragonCamera)
                {
                    m_currentCamera = m_humanCamera;
                }
            }
            else
            {
                m_humanCamera.enabled = false;
                m_dragonCamera.enabled = true;

                if (m_currentCamera == m_humanCamera)
                {
                    m_currentCamera = m_dragonCamera;
                }
            }
        }


        //Used by the entire landing process from start to home position (Landing, resting to start takeoff, cutscene)
        public void HandlePlayerLanding()
        {
            // Only the enabled flags change here; m_currentCamera is left as it is.
            m_humanCamera.enabled = false;
            m_dragonCamera.enabled = true;
        }


        //Used by the last part of the landing process from home position to take-off start and the post-takeoff camera
        public void HandlePlayerLanded()
        {
            DragonGame game = DragonGlobalAccessor.DragonGame;
            ExplorationCharacterType type = game.GetCurrentExplorationPlayerType();

            // Leaves only the current player's camera enabled.
            m_takeOffCamera.enabled = false;
            m_humanCamera.enabled = type == ExplorationCharacterType.Human;
            m_dragonCamera.enabled = type == ExplorationCharacterType.Dragon;
        }


        /// <summary>
        /// Acquire the targets for all virtual cameras based off of 
        /// the Human and Dragon game objects
        /// </summary>
        private void AcquireTargets()
        {
            DragonGame game = DragonGlobalAccessor.DragonGame;
            ExplorationCharacterType type = game.GetCurrentExplorationPlayerType();

            m_takeOffCamera.enabled = false;

            if (type == ExplorationCharacterType.Human)
            {
                m_humanCamera.enabled = true;
                m_dragonCamera.enabled = false;
                // m_currentCamera is set here as well as the enabled flags, so noise, shake and
                // listener code treat the player camera as current.
                m_currentCamera = m_humanCamera;
            }
            else
            {
                m_humanCamera.enabled = false;
                m_dragonCamera.enabled = true;
                m_currentCamera = m_dragonCamera;
            }

            // Both players must exist here, since their transforms become the follow targets.
            m_humanCamera.Follow = game.GetExplorationPlayerOfType(ExplorationCharacterType.Human).transform;
            m_dragonCamera.Follow = game.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon).transform;
        }

        
        /// <summary>
        /// Update the exploration camera
        /// </summary>
        public void CameraUpdate(float deltaTime)
        {
            // Completion is found by polling, which raises TransitionFinished once the brain stops
            // blending.
            if (m_isTransitioning)
            {
                UpdateIsTransitioning();
            }
            if (m_zoomTween.State == TweenState.Running)
            {
                m_zoomTween.Update(Time.deltaTime);
                m_currentZoomDistance = m_zoomTween.CurrentValue;
                // Example: halfway through a tween from 5 to 10, the distance is 7.5, so the
                // direction (0, 0.6, -0.8) gives an offset of (0, 4.5, -6).
                m_humanTransposer.m_FollowOffset = m_normalisedZoomOffset * m_currentZoomDistance;
                m_dragonTransposer.m_FollowOffset = m_normalisedZoomOffset * m_currentZoomDistance;
            }

            if (m_audioListener.PositionHandledExternally)
            {
                Vector3 targetPosition = m_audioListener.transform.position;

                // Priority: a DragonVirtualCamera's target, then the listener's own target on a
                // player camera, then the current camera's position; with none of these, the
                // listener stays where it is.
                if (m_specialCam != null)
                {
                    targetPosition = m_specialCam.GetListenerTargetPosition();
                }
                else if (m_currentCamera == m_humanCamera || m_currentCamera == m_dragonCamera)
                {
                    targetPosition = m_audioListener.TargetPosition;
                }
                else if (m_currentCamera != null)
                {
                    targetPosition = m_currentCamera.transform.position;
                }

                if (m_isTransitioning)
                {
                    // ActiveBlend must be non-null while m_isTransitioning is set; a blend weight
                    // of 0.25, for example, puts the listener a quarter of the way from its
                    // starting position to the target.
                    m_audioListener.transform.position = Vector3.Lerp(m_startingListenerPosition, targetPosition, m_brain.ActiveBlend.BlendWeight);
                }
                else
                {
                    m_audioListener.transform.position = targetPosition;
                }
            }            
        }


        private void UpdateIsTransitioning()
        {
            // Once the brain stops blending, the flag clears and TransitionFinished fires exactly
            // once for this transition.
            m_isTransitioning = m_brain.IsBlending;
            if (!m_isTransitioning)
            {
                DragonCameraEvents.TransitionFinished();
            }
        }


        public void SwitchToTakeOffCam()
        {
            DragonGame game = DragonGlobalAccessor.DragonGame;

            // The take-off camera both follows and looks at the dragon, and listener positioning
            // is handed back to the listener.
            m_takeOffCamera.enabled = true;
            Transform targetTransform = game.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon).transform;
            m_takeOffCamera.Follow = targetTransform;
            Transform lookTransform = targetTransform;
            m_takeOffCamera.Follow = targetTransform;
            m_takeOffCamera.LookAt = lookTransform;

            m_dragonCamera.enabled = false;
            m_humanCamera.enabled = false;
            m_audioListener.PositionHandledExternally = false;
        }


        public void DisableCameras()
        {
            // m_currentCamera is left unchanged, so it may name a camera that is now disabled.
            m_humanCamera.enabled = false;
            m_dragonCamera.enabled = false;
            m_takeOffCamera.enabled = false;
        }


        public void ResetCamera()
        {
            ResetCameraZoom();
            // The zero shake goes out as a camera event, so SetCameraShake here receives it along
            // with any other listeners.
            DragonCameraEvents.SetCameraShake(0, 0);
        }
        #endregion
    }
}
