/*
 * Extends the tile map with a fast-travel mode in which the player steps between unlocked
 * checkpoints and confirms a jump to one. CheckRegionProgress decides whether fast travel is
 * allowed and which checkpoint starts selected. ExecuteInput, polled from LateUpdate, switches
 * between map mode and fast-travel mode and fires the jump, while MoveFastTravel walks the
 * checkpoint chain. UpdateInputBarStyle keeps the accept and toggle prompts in step with
 * m_isInMapMode, m_canFastTravel and m_currentCheckpoint, and is re-run after each change to them.
 */
using UnityEngine;
using System;
using Rewired;

namespace Sellaren.Dragon
{
	public class CheckpointMapManager : TileMapManager
	{
		/// <summary>
		/// Index into globalActionDefinitions of the move prompt that
		/// OnPlayerActiveControllerChanged hides for keyboard; it must be a valid index for that
		/// list.
		/// </summary>
		[SerializeField] private int m_mapMoveActionDefinitionIndex = 3;

		//UI
		[SerializeField] protected RectTransform m_contentCheckpointsTransform;

		//Fast Travel
		[SerializeField] private string m_toggleFastTravelActiveString = "Toggle Map";
		/// <summary>
		/// Labels for the toggle prompt: map mode shows the deactivated string and fast-travel mode
		/// the active one, so with these defaults the prompt names the mode a press would switch
		/// to.
		/// </summary>
		[SerializeField] private string m_toggleFastTravelDeactivatedString = "Toggle FastTravel";

		[SerializeField] private PostFabricEvent m_sndMapFastTravelToggle;
		[SerializeField] private PostFabricEvent m_sndMapFastTravelAccept;
		[SerializeField] private PostFabricEvent m_musMapFastTravelAccept;
		
		[SerializeField] private MapCheckpointUI[] m_mapCheckpoints;

		/// <summary>
		/// Cached in Awake from globalActionDefinitions; if either is not found it stays null and
		/// UpdateInputBarStyle leaves both prompts untouched.
		/// </summary>
		private MenuActionDef m_menuActionFastTravelAccept;
		private MenuActionDef m_menuActionFastTravelToggle;
		/// <summary>
		/// Selected checkpoint in fast-travel mode; set to null whenever fast travel is not
		/// allowed.
		/// </summary>
		private MapCheckpointUI m_currentCheckpoint;
		private bool m_canFastTravel;
		
		protected override void Awake()
		{
			base.Awake();

			for (int i = 0; i < globalActionDefinitions.Count; i++)
			{
				// menuAction is reinterpreted as TileMapMenuAction by its integer value; entries
				// matching neither fast-travel action are ignored.
				switch ((TileMapMenuAction)(int)globalActionDefinitions[i].menuAction)
				{
					case TileMapMenuAction.FastTravel:
						m_menuActionFastTravelAccept = globalActionDefinitions[i];
						break;
					case TileMapMenuAction.ToggleFastTravel:
						m_menuActionFastTravelToggle = globalActionDefinitions[i];
						break;
					default:
						break;
				}
			}
		}

		protected override void Start()
		{
			base.Start();
            // Subscribed here and removed in OnDestroy, so the map-move prompt follows the
            // player's current controller.
            GlobalAccessor.InputManager.OnInputMethodChangedEvent += OnPlayerActiveControllerChanged;
		}

        protected override void OnDestroy()
        {
            base.OnDestroy();
            GlobalAccessor.InputManager.OnInputMethodChangedEvent -= OnPlayerActiveControllerChanged;
        }

        protected override void CheckRegionProgress()
		{
            base.CheckRegionProgress();

            // Each check resets the view to map mode, so checkpoint selection starts switched off.
            m_isInMapMode = true;

            PlayerProgress playerProgress = DragonGlobalAccessor.PlayerProgress;

			// With debugShowAllMap set, the unlock scan is skipped and m_canFastTravel keeps its
			// previous value.
			if (!playerProgress.debugShowAllMap)
            {
                int totalUnlocked = 0;
                // CheckToUnlock also refreshes each checkpoint's cached unlock state and icon
                // visibility, which GetPrev and GetNext later read.
                for (int i = 0; i < m_mapCheckpoints.Length; i++)
                {
                    if (m_mapCheckpoints[i].CheckToUnlock())
                    {
                        totalUnlocked++;
                    }
                }

                // Fast travel needs at least two unlocked checkpoints and a dragon past the Egg
                // stage; for example, three checkpoints with only one unlocked gives false.
                if (totalUnlocked > 1)
                {
                    DragonStage currentStage = playerProgress.GetCurrentDragonStage();
                    if (currentStage != DragonStage.Egg)
                    {
                        m_canFastTravel = true;
                    }
                }
                else
                {
                    m_canFastTravel = false;
                }
            }

            DragonGame dragonGame = DragonGlobalAccessor.DragonGame;
            if( (m_canFastTravel) && (dragonGame != null) )
            {
                // Even when allowed, fast travel is blocked during combat or while either the
                // human or the dragon character is knocked out.
                bool isInCombat = (dragonGame.CurrentCombatState == CombatState.InCombat);
                bool isCharacterKnockedOut = ((dragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Human).IsKnockedOut) || (dragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon).IsKnockedOut));
                if ( isInCombat || isCharacterKnockedOut )
                {
                    m_canFastTravel = false;
                }
            }

            // An empty checkpoint array leaves the selection and prompts as they were.
            if (m_mapCheckpoints.Length > 0)
            {
                GetActiveCheckpoint();
                UpdateInputBarStyle();
            }
        }

        private void GetActiveCheckpoint()
        {
            if (m_canFastTravel)
            {
                // Falls back to the first checkpoint, then takes the first later one whose ID is a
                // prefix of the last checkpoint ID, e.g. ID "Camp" matches a last ID of "Camp_2".
                // Index 0 is not tested because it is already the fallback.
                m_currentCheckpoint = m_mapCheckpoints[0];
                PlayerProgress playerProgress = DragonGlobalAccessor.PlayerProgress;
                string lastCheckpoint = playerProgress.GetLastCheckpointID();
                for (int i = 1; i < m_mapCheckpoints.Length; i++)
                {
                    if (lastCheckpoint.StartsWith( m_mapCheckpoints[i].CheckpointID ))
                    {
                        m_currentCheckpoint = m_mapCheckpoints[i];
                        break;
                    }
                }
            }
            else
            {
                m_currentCheckpoint = null;
            }
        }

		protected override void OnMenuOpen(bool justOpened)
		{
			base.OnMenuOpen(justOpened);

            // Opening always shows the zoom prompts, which belong to map mode.
            if( m_menuActionZoomIn != null )
            {
                m_menuActionZoomIn.showOnInputBar = true;
            }
            if( m_menuActionZoomOut != null )
            {
                m_menuActionZoomOut.showOnInputBar = true;
            }

			UpdateInputBarStyle();
		}

		private void LateUpdate()
		{
			// Input is polled once per frame here, after all Update calls.
			ExecuteInput();
		}

        protected override void ExecuteInput()
        {
            bool refreshInputBarStyle = false;

            // The toggle is ignored unless fast travel is allowed; each press flips between map
            // mode and fast-travel mode.
            if (m_canFastTravel && m_inputManager.mapToggleFastTravelWasPressed)
            {
                m_isInMapMode = !m_isInMapMode;
                refreshInputBarStyle = true;

                if( m_sndMapFastTravelToggle != null )
                {
                    m_sndMapFastTravelToggle.PlayEvent();
                }
            }

            if( refreshInputBarStyle )
            {
                for (int i = 0; i < m_mapCheckpoints.Length; i++)
                {
                    // Checkpoint icons are shown only in fast-travel mode, and showing them also
                    // refreshes their prev and next arrows.
                    m_mapCheckpoints[i].ShowIcon(!m_isInMapMode);
                }

                if( m_menuActionZoomIn != null )
                {
                    m_menuActionZoomIn.showOnInputBar = m_isInMapMode;
                }
                if( m_menuActionZoomOut != null )
                {
                    m_menuActionZoomOut.showOnInputBar = m_isInMapMode;
                }

                //Once we toggle zoom, smoothly zoom out until default
                if (!m_isInMapMode)
                {
                    m_targetScale = m_scaleMultiplierMin;
                }

                UpdateInputBarStyle();
            }

            base.ExecuteInput();

            //Accept (fast travel)
            if( (!m_isInMapMode) && (m_currentCheckpoint != null) && m_inputManager.confirmWasPressed && m_menuActionFastTravelAccept.showOnInputBar)
            {
                // The jump happens only in fast-travel mode, with a selection and the accept
                // prompt visible. UpdateInputBarStyle hides that prompt when the selection lies in
                // the active region, so confirming there does nothing.
                if( m_sndMapFastTravelAccept != null)
                {
                    m_sndMapFastTravelAccept.PlayEvent();
                }
                if(m_musMapFastTravelAccept != null)
                {
                    m_musMapFastTravelAccept.PlayEvent();
                }
                    
                Debug.Log("Fast travel TO " + m_currentCheckpoint.CheckpointID);
                // Travels by checkpoint ID, after the accept sound and music have been posted.
                DragonGlobalAccessor.DragonGame.FastTravel(m_currentCheckpoint.CheckpointID);
            }
        }

        private void OnPlayerActiveControllerChanged()
        {
            // The move prompt is hidden for keyboard and shown for any other controller type, then
            // the bar is rebuilt.
            if( GlobalAccessor.InputManager.currentControllerType == Rewired.ControllerType.Keyboard )
            {
                globalActionDefinitions[m_mapMoveActionDefinitionIndex].showOnInputBar = false;
            }
            else
            {
                globalActionDefinitions[m_mapMoveActionDefinitionIndex].showOnInputBar = true;
            }

            UpdateInputBarStyle();
        }

		/// <summary>
		/// Updates the input bar style.
		/// </summary>
		private void UpdateInputBarStyle()
		{
			if (m_menuActionFastTravelAccept != null && m_menuActionFastTravelToggle != null)
			{
                // The accept prompt appears only in fast-travel mode with a checkpoint selected
                // outside the active region, and in that case the view is also recentred on it.
                if( (!m_isInMapMode) && (m_currentCheckpoint != null) )
                {
                    m_menuActionFastTravelAccept.showOnInputBar = !m_currentCheckpoint.IsCurrentRegion();
					ShowCenteredOnCheckpoint();
                }
                else
                {
                    m_menuActionFastTravelAccept.showOnInputBar = false;
                }

                // The toggle prompt is visible only when fast travel is allowed; otherwise its
                // label is left unchanged.
                m_menuActionFastTravelToggle.showOnInputBar = m_canFastTravel;
                if( m_canFastTravel )
                {
                    m_menuActionFastTravelToggle.inputActionTagName = m_isInMapMode ? m_toggleFastTravelDeactivatedString : m_toggleFastTravelActiveString;
                }
			}

			// The bar is rebuilt on every call, even when the fast-travel actions were not found.
			MenuManager.Instance.UpdateInputBar();
		}

		protected override void MoveFastTravel()
		{
			base.MoveFastTravel();

			// Down or left steps to the previous unlocked checkpoint; up or right is checked only
			// when neither of those was pressed.
			if (m_inputManager.CheckForDPadPressedDirection(SellarenInputManager.DPadDirection.Down, true) || m_inputManager.CheckForDPadPressedDirection(SellarenInputManager.DPadDirection.Left, true))
			{
				if (m_currentCheckpoint != null)
				{
					// GetPrev skips locked checkpoints and returns null when none lies that way;
					// in that case the selection stays put and no sound plays.
					MapCheckpointUI contextualCheckpoint = m_currentCheckpoint.GetPrev();
					if( contextualCheckpoint != null )
                    {
						m_currentCheckpoint.ClearSelection();
						m_currentCheckpoint = contextualCheckpoint;
						// UpdateInputBarStyle recentres only in fast-travel mode; the next call
						// centres regardless of mode.
						UpdateInputBarStyle();
						ShowCenteredOnCheckpoint();

						Debug.Log("Fast travel prev " + m_currentCheckpoint.name);

						//Play Sound Effects
						if (m_sndMapFastTravelToggle != null)
						{
							m_sndMapFastTravelToggle.PlayEvent();
						}
					}
				}
			}
			else if (m_inputManager.CheckForDPadPressedDirection(SellarenInputManager.DPadDirection.Up, true) || m_inputManager.CheckForDPadPressedDirection(SellarenInputManager.DPadDirection.Right, true))
			{
				if (m_currentCheckpoint != null)
				{
					// Mirrors the previous-checkpoint branch using GetNext.
					MapCheckpointUI contextualCheckpoint = m_currentCheckpoint.GetNext();
					if(contextualCheckpoint != null)
					{
						m_currentCheckpoint.ClearSelection();
						m_currentCheckpoint = contextualCheckpoint;                    
						UpdateInputBarStyle();
						ShowCenteredOnCheckpoint();

						Debug.Log("Fast travel next " + m_currentCheckpoint.name);

						//Play Sound Effects
						if (m_sndMapFastTravelToggle != null)
						{
							m_sndMapFastTravelToggle.PlayEvent();
						}
					}
				}
			}
		}

		/// <summary>
		/// Atempt to center map on the selected checkpoint
		/// </summary>
		public void ShowCenteredOnCheckpoint()
		{
			// Without a selection both stay zero and the scroll position is not changed.
			Vector2 currentPosition = Vector2.zero;
			Vector2 currentSize = Vector2.zero;

			if (m_currentCheckpoint != null)
			{
				m_currentCheckpoint.SetSelected();
				currentPosition = m_currentCheckpoint.transform.localPosition;
				currentSize = m_currentCheckpoint.RectTransform.rect.size;

				// If a MapRegionUI matches the checkpoint's region, its position replaces the
				// checkpoint's so the whole region is centred; the first match wins.
				MapRegionUI currentRegion = null;
				if (m_uiRegions != null)
				{
					for (int i = 0; i < m_uiRegions.Length; i++)
					{
						if( m_uiRegions[i] != null )
						{
							if (m_currentCheckpoint.IsInSpecifiedRegion(m_uiRegions[i]))
							{
								currentRegion = m_uiRegions[i];
								currentPosition = currentRegion.transform.localPosition;
								currentSize = currentRegion.RectTransform.rect.size;
								break;
							}
						}
					}
				}

				float contentSizeX = m_contentTransform.rect.width;
				float contentSizeY = m_contentTransform.rect.height;

				// Converts a local position measured from the content centre into a 0 to 1 scroll
				// value: with width 2000 and x 500, (500 + 1000) / 2000 = 0.75, and x -1000 gives
				// 0.
				float normalizedX = (currentPosition.x + 0.5f * contentSizeX) / contentSizeX;
				float normalizedY = (currentPosition.y + 0.5f * contentSizeY) / contentSizeY;

				m_normalizedScrollPos = new Vector2(normalizedX, normalizedY);
			}

		}
	}
}
