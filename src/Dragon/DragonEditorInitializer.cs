/*
 * Makes sure a scene has its core managers by instantiating a prefab for each manager component
 * not already found in the scene. The first instance sets itself up through the base Awake; any
 * later copy makes that first instance run Init again and then destroys its own object. Init
 * checks each manager in a fixed order, with the game prefab checked before the conditions that
 * read DragonGlobalAccessor.DragonGame, and then adds the audio manager only when no audio system
 * is running.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class DragonEditorInitializer : Singleton<DragonEditorInitializer>
	{
		public delegate bool InstantiationConditional();

		public GameObject game;

		public GameObject gui;

		public GameObject dragonCamera;

		public GameObject audioManager;

		public GameObject inputManager;

		public GameObject vfxPool;

		public GameObject aiPool;

		public GameObject transitionManager;

		public GameObject lootSystem;

		public GameObject musicCombatController;

		public GameObject timeScaleController;

		public GameObject autosaveUI;

		public GameObject bannersUI;

		public GameObject debugMenu;

		public GameObject presenseObject;

		protected override void Awake()
		{
			// A second initializer, for example one placed in another scene, reruns Init on the
			// surviving instance so that scene still gets any missing managers, then removes
			// itself.
			if (Singleton<DragonEditorInitializer>.HasInstance)
			{
				Singleton<DragonEditorInitializer>.Instance.Init();
				Transform component = GetComponent<Transform>();
				Object.Destroy(component.gameObject);
			}
			else
			{
				base.Awake();
				Singleton<DragonEditorInitializer>.Instance.Init();
			}
		}

		public void Init()
		{
			VerifyObject<SellarenInputManager>(ref inputManager);
			VerifyObject<DragonCameraController>(ref dragonCamera);
			VerifyObject<DragonGame>(ref game, GameCondition);
			VerifyObject<TransitionHUD>(ref transitionManager);
			VerifyObject<DragonGameUIManager>(ref gui, InGameCondition);
			VerifyObject<VFXPool>(ref vfxPool);
			VerifyObject<AIPool>(ref aiPool, PoolCondition);
			VerifyObject<LootSystem>(ref lootSystem);
			VerifyObject<MusicCombatController>(ref musicCombatController);
			VerifyObject<TimeScaleController>(ref timeScaleController);
			VerifyObject<PresenceInstance>(ref presenseObject);
			VerifyObject<AutosaveUIManager>(ref autosaveUI);
			VerifyObject<BannersManager>(ref bannersUI, InGameCondition);
			// The audio prefab is created only when Fabric is not initialised, no
			// AudioMixerManager exists, and the prefab is assigned; the bool cast uses Unity's
			// object test, which is false for null or destroyed objects.
			AudioMixerManager audioMixerManager = Object.FindObjectOfType<AudioMixerManager>();
			if (!Fabric.FabricManager.IsInitialised() && audioMixerManager == null && (bool)audioManager)
			{
				Object.Instantiate(audioManager);
			}
			Object.DontDestroyOnLoad(musicCombatController);
		}

		/// <summary>
		/// Creates at most one instance of prefab. An existing T is kept and only logged unless
		/// forceInstance is set. The condition is consulted only when a new instance would be made,
		/// and an unassigned prefab logs an error without touching any existing T.
		/// </summary>
		public void VerifyObject<T>(ref GameObject prefab, InstantiationConditional condition = null, bool forceInstance = false) where T : MonoBehaviour
		{
			T val = Object.FindObjectOfType<T>();
			if (val != null && !forceInstance)
			{
				Debug.Log(string.Format("{0} already exists within the scene. Please verify this is correct.", typeof(T).Name));
			}
			else if (prefab != null)
			{
				if (condition == null || condition())
				{
					// A forced instance replaces the one already present by destroying that
					// object's whole GameObject.
					if (forceInstance && val != null)
					{
						Transform component = val.GetComponent<Transform>();
						Object.Destroy(component.gameObject);
					}
					Object.Instantiate(prefab);
				}
			}
			else
			{
				Debug.LogError(string.Format("Please ensure the {0} is assigned on the EditorInitializer.", typeof(T).Name));
			}
		}

		/// <summary>
		/// The game prefab is instantiated only while no DragonGame is registered globally.
		/// </summary>
		private bool GameCondition()
		{
			return DragonGlobalAccessor.DragonGame == null;
		}

		private bool PoolCondition()
		{
			DragonGame dragonGame = DragonGlobalAccessor.DragonGame;
			// True only when the next scene's state is Exploration, ExplorationDungeon or Flying;
			// for Flying, the first test passes and the Flying comparison returns true.
			if (dragonGame.GameStateNextScene != GameState.Exploration && dragonGame.GameStateNextScene != GameState.ExplorationDungeon)
			{
				return dragonGame.GameStateNextScene == GameState.Flying;
			}
			return true;
		}

		private bool InGameCondition()
		{
			DragonGame dragonGame = DragonGlobalAccessor.DragonGame;
			if (dragonGame.GameStateNextScene != GameState.Exploration && dragonGame.GameStateNextScene != GameState.ExplorationDungeon)
			{
				return dragonGame.GameStateNextScene == GameState.Flying;
			}
			return true;
		}
	}
}
