/*
 * Sets up and controls the single player-side flight rig: the dragon and rider objects, the camera
 * anchor transforms, cloud particle effects with a matching fog fade, a map prop held by the
 * rider, and the flight sound events. Awake registers the instance with the game and destroys any
 * duplicate, then caches transforms and creates the map prop. Initialize later finds the sky dome
 * follower, stops the clouds, cancels any fog fades and resets the fog, and then initializes the
 * DragonFlightController on the same object. Movement, cutscene and spawning calls are forwarded
 * to that controller. Fog fades run as coroutines on the DragonGame instance, so this class keeps
 * their handles and stops them itself.
 */
using UnityEngine;
using System.Collections;


namespace Sellaren.Dragon
{
	public class SkyPlayer : BaseObject
	{
		[SerializeField]
		private AIStateMachineBodyActor m_humanActor = null;
		
		/// <summary>
		/// Plain flags that other code sets and reads; nothing in this class reads them.
		/// </summary>
		private bool m_isShowingMap;
		private bool m_isMapIdle;
		
		public bool IsShowingMap
		{
			get { return m_isShowingMap; }
			set { m_isShowingMap = value; }
		}
		
		public bool IsMapIdle
		{
			get { return m_isMapIdle; }
			set { m_isMapIdle = value; }
		}
		
		[Header("Fog Values")]
		private float m_startingFogDensity = -1;
		[SerializeField]
		private float m_maxFogDensity = 0.004f;
		
		[Header("Dragon Object")]
		[SerializeField]
		private GameObject m_dragonObject = null;
		private Transform m_dragonObjectTransform = null;
		[SerializeField]
		private GameObject m_dragonBodyObject = null;
		private Transform m_dragonBodyObjectTransform = null;
		[SerializeField]
		private int m_sndDragonLeaningParamIndex = 1;
		[SerializeField]
		private int m_sndDragonHeightParamIndex = 2;
		
		//Referencia de transform para mirar cuando en cámara específica
		[SerializeField]
		private Transform m_dragonLookAtTransform = null;
		//Referencia de transform para posicionar la cámara
		[SerializeField]
		private Transform m_dragonCameraAnchorTransform = null;
		
		[Header("Dragon Stage")]
		[SerializeField]
		private GameObject m_broadwing = null;
		[SerializeField]
		private GameObject m_titanwing = null;
		
		
		[Header("Camera positioning")]
		//Transform para saber dónde se posiciona la cámara cuando se está mostrando el mapa
		[SerializeField]
		private Transform m_mapCameraAnchorTransform = null;
		//Punto al que mira la cámara mientras se muestra el mapa
		[SerializeField]
		private Transform m_mapCameraLookAtTransform = null;

		[SerializeField]
		private Transform m_dragonHeadTransform = null;
		[SerializeField]
		private Transform m_dragonHeadTitanwingTransform = null;
		
		[SerializeField]
		private Transform m_dragonCameraReturnTransform = null;
		[SerializeField]
		private Transform m_dragonCameraReturnAnchorTransform = null;
		
		[Header("Human positioning")]
		[SerializeField]
		private Transform m_humanTransform = null;
		[SerializeField]
		private Transform m_dragonSeatAnchor; //We will set the human seat to this transform
		[SerializeField]
		private Transform m_dragonSeatTitanwingAnchor;
		
		[Header("VFXs")]
		[SerializeField]
		private VFXObject m_lightCloudsVFX = null;
		[SerializeField]
		private VFXObject m_darkCloudsVFX = null;
		
		[Header("Map prefab")]
		[SerializeField]
		private GameObject m_mapPrefab = null;
		
		[Header("Audio Events")]
		[SerializeField]
		PostFabricMultiParamEvent m_sndDragonFlightEvent;
		[SerializeField]
		int m_sndDragonVelocityParamIndex;
		[SerializeField]
		PostFabricEvent m_sndDragonBoostEvent = null;
		[SerializeField]
		PostFabricEvent m_sndDragonTouchingSurfaceEvent = null;
		[SerializeField]
		PostFabricEvent m_sndDragonLandEvent = null;
		[SerializeField]
		PostFabricEvent m_sndDragonBrakeEvent = null;	
		[SerializeField]
		PostFabricEvent m_sndDragonDiveEvent = null;
		/// <summary>
		/// Diving time at which the dive sound parameter reaches 1; see
		/// SetParametersForDivingSound.
		/// </summary>
		[SerializeField]
		float m_maxDivingTimeForSound = 2f; 
		[SerializeField]
		PostFabricVOEvent m_sndDragonDiveVOEvent = null;
		[SerializeField]
		PostFabricEvent m_sndSkyMapFoley = null;
		[SerializeField]
		MixerEventTrigger m_gameMapSnapshot = null;
		
		/// <summary>
		/// Taken from the same GameObject in Awake. ShowMap, Initialize and StartSpawning skip
		/// their work when it is null.
		/// </summary>
		private DragonFlightController m_flightController = null;
		
		/// <summary>
		/// Left-hand prop bone of the rider model, found under the first child of m_humanTransform;
		/// the map prop is parented to it.
		/// </summary>
		private Transform m_humanPropLeftTransform = null;

		private GameObject m_mapObj = null;

		protected override void Awake()
		{
			base.Awake();
			
			// Only one instance may be registered. If another already is, this one destroys its
			// GameObject and returns before touching any references.
			if(DragonGlobalAccessor.DragonGame.IsSkyPlayerRegistered())
			{
				Destroy(this.gameObject);
				return; //Avoid other errors
			}
			DragonGlobalAccessor.DragonGame.RegisterSkyPlayer(this);
			
			m_flightController = GetComponent<DragonFlightController>();
			
			// Captured only once, so the density restored later is the scene's value from before
			// any cloud fog was added.
			if(m_startingFogDensity == -1)
			{
				m_startingFogDensity = RenderSettings.fogDensity;
			}
			
			m_dragonObjectTransform = m_dragonObject.transform;
			m_dragonBodyObjectTransform = m_dragonBodyObject.transform;
			
			// The map prop is created only when both seat anchors are assigned; otherwise m_mapObj
			// stays null.
			if(m_dragonSeatAnchor == null || m_dragonSeatTitanwingAnchor == null)
			{
				Debug.LogError("Seat anchor not set!!!!");
			}
			else
			{
				Transform t = m_humanTransform.GetChild(0);
				if(t != null)
				{
					m_humanPropLeftTransform = t.Find("prop_l_jnt");
				}
				
				m_mapObj = Instantiate(m_mapPrefab) as GameObject;
				// worldPositionStays false keeps the prefab's own local offset relative to the
				// hand bone. The prop is then hidden until the map is shown.
				m_mapObj.transform.SetParent(m_humanPropLeftTransform, false);
				ActivateMapObj(false);
			}
		}
		
		protected override void Start()
		{
			base.Start();
		}
		
		/// <summary>
		/// Moves the rider onto the seat of the chosen stage, keeping the rider's local pose, then
		/// shows only that stage's model and hides the other.
		/// </summary>
		public void DeactivateUnusedDragonStage(bool isTitanwing)
		{
			m_humanTransform.SetParent(isTitanwing ? m_dragonSeatTitanwingAnchor : m_dragonSeatAnchor, false);
			
			if(isTitanwing)
			{
				m_titanwing.SetActive(true);
				m_broadwing.SetActive(false);
			}
			else
			{
				m_titanwing.SetActive(false);
				m_broadwing.SetActive(true);
			}
		}
		
		public void ActivateMapObj(bool activate)
		{
			m_mapObj.SetActive(activate);
		}
		
		public Transform GetDragonTransform()
		{
			return m_dragonObjectTransform;
		}
		
		public Transform GetDragonBodyTransform()
		{
			return m_dragonBodyObjectTransform;
		}
		
		public Transform GetDragonLookAtTransform()
		{
			return m_dragonLookAtTransform;
		}
		
		public Transform GetDragonCameraAnchorTransform()
		{
			return m_dragonCameraAnchorTransform;
		}

		public Transform GetMapCameraAnchorTransform()
		{
			return m_mapCameraAnchorTransform;
		}
		
		/// <summary>
		/// Chooses the head bone from player progress: the Titanwing head for
		/// DragonStage.TitanWing, and the default head for any other stage or when progress is not
		/// available.
		/// </summary>
		public Transform GetDragonHeadTransform()
		{
			if(DragonGlobalAccessor.PlayerProgress != null)
			{
				return DragonGlobalAccessor.PlayerProgress.GetCurrentDragonStage() == DragonStage.TitanWing ? m_dragonHeadTitanwingTransform : m_dragonHeadTransform;
			}
			return m_dragonHeadTransform;
		}
		
		public Transform GetDragonReturnCameraAnchor()
		{
			return m_dragonCameraReturnAnchorTransform;
		}
		
		public Transform GetDragonReturnCameraTransform()
		{
			return m_dragonCameraReturnTransform;
		}
		
		public Transform GetMapCameraLookAtTransform()
		{
			return m_mapCameraLookAtTransform;
		}

		/// <summary>
		/// Switches to light or dark clouds, stopping only the other effect's emission, then starts
		/// a fog fade-in. Unless both cloud effects are assigned, it does nothing at all, fog
		/// included.
		/// </summary>
		public void PlayCloudsVFX(bool isLightCloud)
		{
			if(m_lightCloudsVFX == null || m_darkCloudsVFX == null)
				return;
		
			if(isLightCloud)
			{
				if(m_darkCloudsVFX != null)
				{
					m_darkCloudsVFX.StopParticleSystem();
				}
				m_lightCloudsVFX.Play();
			}
			else if(!isLightCloud)
			{
				if(m_lightCloudsVFX != null)
				{
					m_lightCloudsVFX.StopParticleSystem();
				}
				m_darkCloudsVFX.Play();
			}
			
			// A running fade-out is cancelled first. A fade-in that is already running is left to
			// continue rather than restarted.
			if(m_fogOutEnumerator != null)
			{
				DragonGlobalAccessor.DragonGame.StopCoroutine(m_fogOutEnumerator);
				m_fogOutEnumerator = null;
			}
			if(m_fogInEnumerator == null)
			{
				m_fogInEnumerator = DragonGlobalAccessor.DragonGame.StartCoroutine(FadeFogIn());
			}
		}
		
		/// <summary>
		/// Stops both cloud effects' emission and any fade-in. Without force, a new fade-out starts
		/// from the current density and replaces any running one; with force, the starting density
		/// is applied at once.
		/// </summary>
		public void StopCloudsVFX(bool force = false)
		{
			if(m_darkCloudsVFX != null)
			{
				m_darkCloudsVFX.StopParticleSystem();
			}
			if(m_lightCloudsVFX != null)
			{
				m_lightCloudsVFX.StopParticleSystem();
			}
			if(m_fogInEnumerator != null)
			{
				DragonGlobalAccessor.DragonGame.StopCoroutine(m_fogInEnumerator);
				m_fogInEnumerator = null;
			}
			
			if(m_fogOutEnumerator != null)
			{
				DragonGlobalAccessor.DragonGame.StopCoroutine(m_fogOutEnumerator);
			}
			
			if(!force)
			{
				m_fogOutEnumerator = DragonGlobalAccessor.DragonGame.StartCoroutine(FadeFogOut());
			}
			else
			{
				RenderSettings.fogDensity = m_startingFogDensity;
			}
		}
		
		/// <summary>
		/// Handles of the fog coroutines, which run on DragonGame rather than on this object. Each
		/// coroutine clears its own handle when it finishes.
		/// </summary>
		private Coroutine m_fogOutEnumerator = null;
		private Coroutine m_fogInEnumerator = null;
		
		/// <summary>
		/// Found in Initialize. Fog fades only change the density while it exists.
		/// </summary>
		private SkyDomeCharacterFollower m_skydomeFollower = null;
		
		/// <summary>
		/// Over about one second, moves fog density toward m_maxFogDensity and reports the current
		/// density to the sky dome as a 0 to 1 value. Each frame lerps from the current density by
		/// 1 - time, a factor that rises from 0 toward 1: early frames barely move and late frames
		/// close most of the remaining gap.
		/// </summary>
		private IEnumerator FadeFogIn()
		{
			if( m_skydomeFollower )
			{
				float time = 1.0f;
				while(time >= 0)
				{
					float fogDensity = RenderSettings.fogDensity;
					// Normalizes the current density between the starting and maximum values. For
					// example, with a start of 0.001 and a max of 0.004, a density of 0.0025 gives
					// 0.5. The value is read before this frame's change, so the sky dome lags one
					// frame behind.
					float skydomeFog = (fogDensity - m_startingFogDensity) / (m_maxFogDensity - m_startingFogDensity);
					m_skydomeFollower.SetFog( skydomeFog );
					
					RenderSettings.fogDensity = Mathf.Lerp(fogDensity, m_maxFogDensity, 1 - time);
					time -= Time.deltaTime;
					yield return null;
				}
				// Snaps to the exact target after the loop, because the per-frame lerp stops short
				// of it.
				RenderSettings.fogDensity = m_maxFogDensity;
				m_skydomeFollower.SetFog(1.0f);
			}
			
			// Cleared here even when no sky dome follower exists, so that PlayCloudsVFX can start
			// a new fade-in later.
			m_fogInEnumerator = null;
		}
		
		/// <summary>
		/// Mirror of FadeFogIn that heads toward the starting density and ends with the sky dome's
		/// fog at 0.
		/// </summary>
		private IEnumerator FadeFogOut()
		{
			if( m_skydomeFollower )
			{
				float time = 1.0f;
				while(time >= 0)
				{
					float fogDensity = RenderSettings.fogDensity;
					float skydomeFog = (fogDensity - m_startingFogDensity) / (m_maxFogDensity - m_startingFogDensity);
					m_skydomeFollower.SetFog( skydomeFog );
					
					RenderSettings.fogDensity = Mathf.Lerp(fogDensity, m_startingFogDensity, 1 - time);
					time -= Time.deltaTime;
					yield return null;
				}
				RenderSettings.fogDensity = m_startingFogDensity;
				m_skydomeFollower.SetFog(0);
			}
			
			m_fogOutEnumerator = null;
		}
		
		public void MoveToStartingPositionForDialogue(Transform destination)
		{
			transform.SetPositionAndRotation(destination.position, destination.rotation);
		}
		
		public void MoveToStartingPositionAndSetDestinationForDialogue(Transform startingPos, Transform destination, bool isMoving)
		{
			m_flightController.CutsceneMoveToStartingPositionAndCalculateDestination(startingPos, destination, isMoving);
		}
		
		public void ShowMap(bool show)
		{
			// Only sets NeedToShowMap on the flight controller. The map prop itself is shown or
			// hidden through ActivateMapObj.
			if(m_flightController != null)
				m_flightController.NeedToShowMap = show;
		}

		public void PlayLandSound()
		{

		}

		public void PlayBoostSound()
		{
			m_sndDragonBoostEvent.PlayEvent();
		}

		public void PlayDivingSound()
		{
			// Resets the dive parameter to 0 before starting the event, and plays a voice line
			// alongside it.
			SetParametersForDivingSound(0);
			m_sndDragonDiveEvent.PlayEvent();
			m_sndDragonDiveVOEvent.PlayVOEvent();
		}
		public void StopDivingSound()
		{
			m_sndDragonDiveEvent.StopEvent();
		}

		public void PlayFlightSoundWithInitialParams(float velocity, float height, float leaning)
		{
			// Starts the flight event and then sets all three parameters.
			// SetParametersForFlightSound can be called afterwards to update them.
			m_sndDragonFlightEvent.PlayEvent();
			SetParametersForFlightSound(velocity, height, leaning);
		}
		public void StopFlighSound()
		{
			m_sndDragonFlightEvent.StopEvent();
		}
		public void SetParametersForFlightSound(float velocity, float height, float leaning)
		{
			m_sndDragonFlightEvent.SetParameterWithIndex(velocity, m_sndDragonVelocityParamIndex);
			m_sndDragonFlightEvent.SetParameterWithIndex(height, m_sndDragonHeightParamIndex);
			m_sndDragonFlightEvent.SetParameterWithIndex(leaning, m_sndDragonLeaningParamIndex);
		}
		/// <summary>
		/// Maps dive duration to 0 to 1 relative to m_maxDivingTimeForSound. With the default of 2
		/// seconds, 1 second gives 0.5, and anything from 2 seconds up gives 1.
		/// </summary>
		public void SetParametersForDivingSound(float duration)
		{
			if(duration >= m_maxDivingTimeForSound)
			{
				duration = 1f;
			}
			else
			{
				duration /= m_maxDivingTimeForSound;
			}
			
			m_sndDragonDiveEvent.SetParameter(duration);
		}
		public void PlayBrakeSound(float speed)
		{
			// Sets speed before playing so the event starts with the current value.
			// SetParameterForBrakeSound updates it afterwards.
			m_sndDragonBrakeEvent.SetParameter(speed);
			m_sndDragonBrakeEvent.PlayEvent();
		}
		public void SetParameterForBrakeSound(float speed)
		{
			m_sndDragonBrakeEvent.SetParameter(speed);
		}

		public void PlayTouchingSurfaceSound(bool playSound)
		{
			if(playSound)
			{
				m_sndDragonTouchingSurfaceEvent.PlayEvent();
			}
			else
			{
				m_sndDragonTouchingSurfaceEvent.StopEvent();
			}
		}
		public void StopAllSounds()
		{
			// Skips everything if the Fabric event manager is not initialized, and checks each
			// event before stopping it because any of them may be unassigned.
			if(Fabric.EventManager.IsInitialised())
			{
				if(m_sndDragonFlightEvent)
				{
					m_sndDragonFlightEvent.StopEvent();
				}
				if(m_sndDragonTouchingSurfaceEvent)
				{
					m_sndDragonTouchingSurfaceEvent.StopEvent();
				}
				if(m_sndDragonBoostEvent)
				{
					m_sndDragonBoostEvent.StopEvent();
				}
				if(m_sndDragonLandEvent)
				{
					m_sndDragonLandEvent.StopEvent();
				}
				if(m_sndDragonDiveEvent)
				{
					m_sndDragonDiveEvent.StopEvent();
				}
				if(m_sndDragonBrakeEvent)
				{
					m_sndDragonBrakeEvent.StopEvent();
				}
			}
		}
		
		public void OpenMapSound()
		{
			// OpenMapSound pushes the map mixer snapshot and CloseMapSound pops it, so the two
			// calls must be paired.
			m_sndSkyMapFoley.PlayEvent();
			m_gameMapSnapshot.PushSnapshot();
		}
		
		public void CloseMapSound()
		{
			m_sndSkyMapFoley.StopEvent();
			m_gameMapSnapshot.PopSnapshot();
		}
		
		public void EnterCutscene()
		{
			m_flightController.StartCutsceneMode();
		}
		
		public void ExitCutscene()
		{
			m_flightController.ReturnToFlightModeFromCutscene();
		}
		
		/// <summary>
		/// Returns the rig to a fresh state: hooks up the sky dome follower with fog at 0, stops
		/// cloud emission, cancels fog fades, hides the map prop, restores the starting density
		/// and, last, initializes the flight controller.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			// Searched across the scene on each Initialize. If none is found, fog fades leave the
			// density unchanged.
			m_skydomeFollower = FindObjectOfType(typeof(SkyDomeCharacterFollower)) as SkyDomeCharacterFollower;
			if ( m_skydomeFollower )
			{
				m_skydomeFollower.SetPlayer(this);
				m_skydomeFollower.SetFog(0);
			}

			m_lightCloudsVFX.StopParticleSystem();
			m_darkCloudsVFX.StopParticleSystem();
			
			// Stops any running fog fades and drops their handles.
			if(m_fogOutEnumerator != null)
			{
				DragonGlobalAccessor.DragonGame.StopCoroutine(m_fogOutEnumerator);
			}
			if(m_fogInEnumerator != null)
			{
				DragonGlobalAccessor.DragonGame.StopCoroutine(m_fogInEnumerator);
			}
			m_fogOutEnumerator = null;
			m_fogInEnumerator = null;
			
			m_mapObj.SetActive(false);
		
			RenderSettings.fogDensity = m_startingFogDensity;
			
			if(m_flightController != null)
			{
				m_flightController.Initialize();
			}
		}
		
		public void StartSpawning()
		{
			if(m_flightController != null)
			{
				m_flightController.StartSpawning();
			}
		}
		
		public void TriggerEmote(AIStateMachineBody.DialogEmotes emote, YieldableEvent.OnEventCompletedHandler callback = null, YieldableEvent instance = null)
		{
			if(m_humanActor != null)
			{
				m_humanActor.TriggerEmote(emote, callback, instance);
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			
			// Coroutines started on DragonGame keep running after this object is disabled. Both
			// fades are therefore stopped explicitly here, and fog and the sky dome are put back
			// to their starting values.
			if(m_fogInEnumerator != null)
			{
				DragonGlobalAccessor.DragonGame.StopCoroutine(m_fogInEnumerator);
				m_fogInEnumerator = null;
			}
			
			if(m_fogOutEnumerator != null)
			{
				DragonGlobalAccessor.DragonGame.StopCoroutine(m_fogOutEnumerator);
				m_fogOutEnumerator = null;
			}
			
			// Skipped when Awake never captured a density, as when this instance destroyed itself
			// as a duplicate.
			if(m_startingFogDensity != -1)
			{
				RenderSettings.fogDensity = m_startingFogDensity;
			}
			
			if ( m_skydomeFollower )
			{
				m_skydomeFollower.SetFog(0);
			}
		}
	}
}
