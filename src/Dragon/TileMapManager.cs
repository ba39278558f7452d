/*
 * Drives a scrollable, zoomable map menu built on a ScrollRect. Awake finds the zoom actions,
 * instantiates the background, legend, objective and player indicator prefabs, and moves the map
 * under the game UI's map holder. Opening the menu resets zoom, centres on the player's current
 * region, shows only visited regions unless the debug flag is set, and fills in the map parts.
 * After that, every LateUpdate reads input to zoom, recentre, pan and close. Each frame, the scale
 * and the normalized scroll position ease toward their targets using unscaled time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Sellaren.Dragon
{
	public class TileMapManager : FrontendMenuOptionsList, IMenuActionDefiner
	{
		public enum TileMapMenuAction
		{
			Close,
			ZoomIn,
			ZoomOut,
			Move,
			Recenter,
			ToggleFastTravel,
			FastTravel
		}

		[SerializeField] protected ScrollRect m_scrollRect;
		[SerializeField] private Animator m_backgroundAnimator;

		//SCENE PREFABS
		[HeaderAttribute("Map parts (use the create map button if you want to see it as in game)")]
		[SerializeField] private GameObject m_backgroundPrefab = null;
		[SerializeField] private GameObject m_legendKeysPrefab = null;
		[SerializeField] private GameObject m_objectivePrefab = null;
		[SerializeField] private GameObject m_playerIndicatorPrefab = null;
		
		//SCENE OBJECTS
		private MapBackgroundManager m_backgroundManager = null;
		private MapLegendKeysManager m_legendKeysManager = null;
		private MapObjectiveManager m_objectiveManager = null;
		private RectTransform m_playerIndicator = null;

		//LEVELS
		[HeaderAttribute("Levels")]
		[SerializeField] private bool m_hasLevels = false;
		/// <summary>
		/// Indexed by level: entry i lists the regions shown on m_levels[i], whose path object is
		/// m_pathsLevels[i].
		/// </summary>
		[SerializeField] private List<ListOfRegions> m_regionsInLevels;
		[SerializeField] private GameObject[] m_levels = null;
		[SerializeField] private GameObject[] m_pathsLevels = null;
		
		[SerializeField] private TextMeshProUGUI m_levelNumber = null;		
		
		//LEGEND KEYS
		[HeaderAttribute("Legend Keys")]
		[SerializeField] private List<MapKeyOptions> m_legendKeys = null;

		
		//RUNTIME
		protected MenuActionDef m_menuActionZoomIn = null;
		protected MenuActionDef m_menuActionZoomOut = null;

		protected DragonInputManager m_inputManager = null;

		/// <summary>
		/// m_contentScale is the current multiplier of m_originalScale and eases toward
		/// m_targetScale, which is only ever set to the min or max multiplier.
		/// </summary>
		protected float m_contentScale = 0f;
		protected float m_targetScale = 0f;
		protected Vector3 m_originalScale;
		/// <summary>
		/// Target scroll position in 0..1 on each axis; the ScrollRect eases toward it rather than
		/// jumping.
		/// </summary>
		protected Vector2 m_normalizedScrollPos;
		protected Vector2 m_originalIndicatorSize = Vector2.zero;

		[SerializeField] protected float m_moveSpeed = 10f;
		[SerializeField] protected float m_scaleMultiplierMin = 1f;
		[SerializeField] protected float m_scaleMultiplierMax = 2f;
		[SerializeField] private float m_zoomSpeed = 1f;
		[SerializeField] private float m_scrollLerpSpeed = 1f;

		private int m_openHash = Animator.StringToHash("Open");
		private int m_closeHash = Animator.StringToHash("Close");

		//LOADED WITH SCENE
		[HeaderAttribute("Loaded with button")]
		[SerializeField] protected RectTransform m_contentTransform = null;
		[SerializeField] protected MapRegionUI[] m_uiRegions;
		[SerializeField] protected MapLinksUI[] m_uiRegionLinks;
		[SerializeField] [HideInInspector] protected SceneLoader.Scene m_scene;

		//SOUNDS
		[SerializeField] private MixerEventTrigger m_mixMap;
		[SerializeField] private PostFabricEvent m_sndMapOpen;
		[SerializeField] private PostFabricEvent m_sndMapClose;
		[SerializeField] private PostFabricEvent m_sndMapZoomIn;
		[SerializeField] private PostFabricEvent m_sndMapZoomOut;
		[SerializeField] private PostFabricEvent m_sndMapCenter;
		
		/// <summary>
		/// Chooses whether stick input pans the map or goes to MoveFastTravel.
		/// </summary>
		protected bool m_isInMapMode = true;
		

		protected override void Awake()
		{
			base.Awake();

			m_inputManager = DragonGlobalAccessor.DragonInputManager;

			m_contentTransform = m_scrollRect.content;
			m_contentScale = m_scaleMultiplierMin;
			m_targetScale = m_scaleMultiplierMin;
			m_originalScale = m_contentTransform.localScale;
			m_normalizedScrollPos = 0.5f * Vector2.one;
			
			//Populate action menu shortcuts
			for (int i = 0; i < globalActionDefinitions.Count; i++)
			{
				// Each action's menuAction value is read as a TileMapMenuAction, the type that
				// GetActionIndexType reports.
				TileMapMenuAction menuActionIndex = (TileMapMenuAction)globalActionDefinitions[i].menuAction;
				
				switch (menuActionIndex)
				{
					case TileMapMenuAction.ZoomIn: 
						m_menuActionZoomIn = globalActionDefinitions[i];
						break;
					case TileMapMenuAction.ZoomOut: 
						m_menuActionZoomOut = globalActionDefinitions[i];
						break;
					default:
						break;
				}
			}

			CreateMapElements();

			// Passing false keeps the map's local layout instead of preserving its world position
			// under the new parent.
			if (DragonGlobalAccessor.DragonGameUIManager != null)
				transform.SetParent(DragonGlobalAccessor.DragonGameUIManager.TileMapHolder, false);
			else
				Debug.LogError("Can't move map to the UI parent");
			
		}
		
		public void CreateMapElements()
		{
			//BACKGROUND
			if (m_backgroundPrefab != null)
			{
				GameObject background = Instantiate(m_backgroundPrefab);
				background.transform.SetParent(runtimeBaseGameObject.transform, false);
				// The background goes first among siblings so it draws behind the other map parts,
				// while the legend and objective go last so they draw on top.
				background.transform.SetAsFirstSibling();
				m_backgroundManager = background.GetComponent<MapBackgroundManager>();
			}

			//KEYS
			if (m_legendKeysPrefab != null)
			{
				GameObject keys = Instantiate(m_legendKeysPrefab);
				keys.transform.SetParent(runtimeBaseGameObject.transform, false);
				keys.transform.SetAsLastSibling();
				m_legendKeysManager = keys.GetComponent<MapLegendKeysManager>();
			}
			
			//OBJECTIVE
			if (m_objectivePrefab != null)
			{
				GameObject objective = Instantiate(m_objectivePrefab);
				objective.transform.SetParent(runtimeBaseGameObject.transform, false);
				objective.transform.SetAsLastSibling();
				m_objectiveManager = objective.GetComponent<MapObjectiveManager>();
			}
			

			if (m_playerIndicatorPrefab != null)
			{
				GameObject indicator = Instantiate(m_playerIndicatorPrefab);
				// The indicator is parented to the scroll content, so it pans and scales with the
				// map; its base size is stored for UpdateZoomValues.
				indicator.transform.SetParent(m_contentTransform, false);
				indicator.transform.SetAsLastSibling();
				m_playerIndicator = indicator.GetComponent<RectTransform>();
				m_originalIndicatorSize = m_playerIndicator.sizeDelta;
			}
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
		}

		private void LateUpdate()
		{
			ExecuteInput();
		}

		protected virtual void ExecuteInput()
		{
			//Check zoom
			if (m_menuActionZoomIn != null && m_menuActionZoomIn.showOnInputBar && m_inputManager.mapZoomInPressed)
			{
				// Zoom jumps the target between the two limits, and the sound only plays when the
				// target actually changes. Zoom in wins if both are pressed, and each needs its
				// action shown on the input bar.
				if (m_targetScale != m_scaleMultiplierMax)
				{
					if (m_sndMapZoomIn != null)
						m_sndMapZoomIn.PlayEvent();

					m_targetScale = m_scaleMultiplierMax;
				}
			}
			else if (m_menuActionZoomOut != null && m_menuActionZoomOut.showOnInputBar && m_inputManager.mapZoomOutPressed)
			{
				if (m_targetScale != m_scaleMultiplierMin)
				{
					if (m_sndMapZoomOut != null)
						m_sndMapZoomOut.PlayEvent();

					m_targetScale = m_scaleMultiplierMin;
				}
			}
			UpdateZoomValues();

			if (m_inputManager.mapRecenterWasPressed)
			{
				if (m_sndMapCenter != null)
					m_sndMapCenter.PlayEvent();

				ShowCenteredOnUser(false);
			}

			// Outside the stick dead zone, movement goes to panning in map mode and to
			// MoveFastTravel otherwise.
			if (!m_inputManager.inDeadZoneMap)
			{
				if (m_isInMapMode)
					MoveMap();
				else
					MoveFastTravel();	
			}
				

			//Lerp between the min and max scale.
			float zoomMultiplier = (m_contentScale - m_scaleMultiplierMin) / (m_scaleMultiplierMax - m_scaleMultiplierMin);

			//Calculate clamp between 0.5 and 0.0, and 0.5 and 1.0, based on the zoom multiplier.
			float minX = Mathf.Lerp(0.5f, 0f, zoomMultiplier);
			// The allowed horizontal range widens with zoom. With min 1, max 2 and current scale
			// 1.5, the multiplier is 0.5, so x is held in 0.25..0.75. At minimum zoom x is pinned
			// to 0.5, while y may always use the full 0..1.
			float maxX = Mathf.Lerp(0.5f, 1f, zoomMultiplier);

			//Clamp normalized position to avoid getting out of the map
			m_normalizedScrollPos = new Vector2(Mathf.Clamp(m_normalizedScrollPos.x, minX, maxX), Mathf.Clamp01(m_normalizedScrollPos.y));
			// Unscaled time keeps this easing running even when Time.timeScale is zero.
			m_scrollRect.normalizedPosition = Vector2.Lerp(m_scrollRect.normalizedPosition, m_normalizedScrollPos, m_scrollLerpSpeed * Time.unscaledDeltaTime);
			
			// Cancel closes the map through DragonGame rather than closing the menu here.
			if (m_inputManager.cancelWasPressed)
				DragonGlobalAccessor.DragonGame.CloseMap(false);
		}

		protected virtual void MoveMap()
		{
			Vector2 cursorDir = m_inputManager.moveMap;
			
			// Panning is faster when zoomed out. With speed 10, min 1 and max 2, the speed is 20
			// normalized units per second at scale 1 and 10 at scale 2.
			float currentSpeed = (m_moveSpeed * (1f + (m_scaleMultiplierMax - m_contentScale)));
			float positionX = m_normalizedScrollPos.x + (cursorDir.x * currentSpeed * Time.unscaledDeltaTime);
			float positionY = m_normalizedScrollPos.y + (cursorDir.y * currentSpeed * Time.unscaledDeltaTime);
			
			m_normalizedScrollPos = new Vector2(Mathf.Clamp01(positionX), Mathf.Clamp01(positionY));
		}
		
		protected virtual void MoveFastTravel()
		{
		
		}

		protected override void OnMenuOpen(bool justOpened)
		{
			if (m_sndMapOpen != null)
				m_sndMapOpen.PlayEvent();

			if (m_mixMap != null)
				m_mixMap.PushSnapshot();

			(MenuManager.Instance.GetMenu(typeof(HUDManager)) as HUDManager).HideMenu();
			DragonGlobalAccessor.DragonGameUIManager.HideAllBanners();

			// Subscribed on each open and removed in OnGameResumedMap, so one resume closes the
			// map once.
			DragonGlobalAccessor.DragonGame.OnGameResumedMap += OnGameResumedMap;

			//Refresh scales
			m_contentScale = m_scaleMultiplierMin;
			m_targetScale = m_scaleMultiplierMin;
			// Applies the reset minimum scale at once, because easing from min to min leaves the
			// scale at min.
			UpdateZoomValues();
			
			//Reset scroll position
			ShowCenteredOnUser(true);
			CheckRegionProgress();

			//CREATE ELEMENTS
			if (m_backgroundManager != null)
				m_backgroundManager.SetValues(m_scene);
			
			//CREATE ELEMENTS
			if (m_legendKeysManager != null)
				m_legendKeysManager.SetValues(m_legendKeys);

			//OBJECTIVE
			if (m_objectiveManager != null)
				m_objectiveManager.SetValues();

			m_backgroundAnimator.SetTrigger(m_openHash);

			base.OnMenuOpen(justOpened);
		}

		protected virtual void CheckRegionProgress()
		{
			PlayerProgress progress = DragonGlobalAccessor.PlayerProgress;
			
			if (!progress.debugShowAllMap)
			{
				// Regions show only once visited, while each link decides its own visibility.
				for (int i = 0; i < m_uiRegions.Length; i++)
				{
					bool visited = progress.CheckRegionVisited(m_uiRegions[i].RegionStorage);
					m_uiRegions[i].SetActive(visited);
				}

				if (m_uiRegionLinks != null)
				{
					for (int i = 0; i < m_uiRegionLinks.Length; i++)
					{
						bool linkVisible = m_uiRegionLinks[i].IsLinkVisible();
						m_uiRegionLinks[i].SetActive(linkVisible);
					}
				}
				
			}
			else
			{
				for (int i = 0; i < m_uiRegions.Length; i++)
					m_uiRegions[i].SetActive(true);
							
				if (m_uiRegionLinks != null)
				{
					for (int i = 0; i < m_uiRegionLinks.Length; i++)
						m_uiRegionLinks[i].SetActive(true);						
				}
			}
		}
		
		/// <summary>
		/// Reverses OnMenuOpen: shows the HUD again, plays the close animation, closes the menu and
		/// unsubscribes itself.
		/// </summary>
		public void OnGameResumedMap(bool changingPauseMenu)
		{
			HUDManager HUDmgr = MenuManager.Instance.GetMenu(typeof(HUDManager)) as HUDManager;
			HUDmgr.ShowMenu();
			m_backgroundAnimator.SetTrigger(m_closeHash);
			CloseMenu();
			DragonGlobalAccessor.DragonGame.OnGameResumedMap -= OnGameResumedMap;
		}

		protected override void OnClosingMenu()
		{
			if (m_sndMapClose != null)
				m_sndMapClose.PlayEvent();

			if (m_mixMap != null)
				m_mixMap.PopSnapshot();

			base.OnClosingMenu();
		}
		
		

		protected void UpdateZoomValues()
		{
			// Closes a fraction of the remaining gap each frame, so the scale approaches the
			// target without a fixed end time.
			m_contentScale = Mathf.Lerp(m_contentScale, m_targetScale, m_zoomSpeed * Time.unscaledDeltaTime);
			m_contentTransform.localScale = m_originalScale * m_contentScale;

			// The indicator size is multiplied by 1 + max - scale to offset the content scale.
			// With min 1 and max 2, it is twice its base size at scale 1 and its base size at
			// scale 2, so its on-screen size is the same at both limits.
			if (m_playerIndicator != null)
				m_playerIndicator.sizeDelta = m_originalIndicatorSize * (1f + (m_scaleMultiplierMax - m_contentScale));
		}

		public void ShowCenteredOnUser(bool fromOpenMenu = false)
		{
			Vector2 playerPosition = Vector2.zero;
			Vector2 regionMapSize = Vector2.zero;

			Region currentRegion = RegionManager.Instance.ActiveRegion;
			MapRegionUI currentRegionUI = null;
			if (m_uiRegions != null)
			{
				for (int i = 0; i < m_uiRegions.Length; i++)
				{
					// The first region that reports itself as current gives the player position,
					// taken from its local position inside the content.
					if (m_uiRegions[i] != null && m_uiRegions[i].IsCurrentRegion())
					{
						currentRegionUI = m_uiRegions[i];
						playerPosition = currentRegionUI.transform.localPosition;
						regionMapSize = currentRegionUI.RectTransform.rect.size;
						break;
					}
				}
			}

			

			if (currentRegionUI)
			{
				// With levels, the indicator only moves when the menu opens, where the level
				// offset is also added below; recentering leaves it where it is.
				if (m_playerIndicator != null && (!m_hasLevels || fromOpenMenu))
					m_playerIndicator.localPosition = playerPosition;

				//This only happens when the map is open, we need to center and find in which level are we
				if (m_hasLevels && fromOpenMenu)
				{
					// If no level lists the current region, level 0 is chosen and displayed as
					// level 1.
					int idLevel = 0;
					bool levelFound = false;
					for (int i = 0; i < m_regionsInLevels.Count; i++)
					{
						for (int j = 0; j < m_regionsInLevels[i].regionsInLevel.Count; j++)
						{
							if (currentRegionUI.RegionMatchesLevelRegion(m_regionsInLevels[i].regionsInLevel[j]))
							{
								idLevel = i;
								levelFound = true;
								break;
							}
						}

						if (levelFound)
							break;
					}

					int currentLevel = idLevel + 1;
					m_levelNumber.SetText(currentLevel.ToString());
					
					for (int i = 0; i < m_levels.Length; i++)
					{
						// The indicator position becomes the region position plus the level
						// container's local offset.
						if (i == idLevel)
						{
							//If you find the level.  Add the level's offset to the position so we know where to spawn the indicator
							if (m_playerIndicator != null)
								m_playerIndicator.localPosition += m_levels[i].GetComponent<RectTransform>().localPosition;
							
						}

						// Only the matching level and its path are shown, so m_pathsLevels needs
						// at least as many entries as m_levels.
						m_levels[i].SetActive(i == idLevel);
						m_pathsLevels[i].SetActive(i == idLevel);
					}
				}
					
			}

			//Normalize in horizontal and vertical coordinates
			float normalizedX = (playerPosition.x + (0.5f * m_contentTransform.rect.width)) / m_contentTransform.rect.width;
			// Shifts by half the content size and divides by it. With content width 1000 and x
			// 250, (250 + 500) / 1000 = 0.75. With no current region the position stays zero,
			// which gives the centre, 0.5, 0.5.
			float normalizedY = (playerPosition.y + (0.5f * m_contentTransform.rect.height)) / m_contentTransform.rect.height;
			m_normalizedScrollPos = new Vector2(normalizedX, normalizedY);
		}

		public Type GetActionIndexType()
		{
			return typeof(TileMapMenuAction);
		}

		protected override void OnDestroy()
		{
			Debug.Log("Destroying TileMapManager");
			if (m_uiRegions != null)
			{
				for (int i = 0; i < m_uiRegions.Length; i++)
				{
					if (m_uiRegions[i] != null)
					{
						Renderer renderer = m_uiRegions[i].GetComponent<Renderer>();
						if (renderer != null && renderer.material != null && renderer.material.mainTexture != null)
							Destroy(renderer.material.mainTexture);
					}
				}
			}

			base.OnDestroy();
		}
	}
}
