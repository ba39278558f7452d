/*
 * Drives the airstrike HUD icon from a shared cooldown value. HUDManager calls UpdateAirstrike
 * each visible frame, which turns the cooldown into a fill amount and a Charged animator flag, and
 * plays the charged sound once per charge. When the airstrike input is pressed, it either opens
 * the airstrike menu or plays an error sound. Combat start and end, plus boss-region entry and
 * exit through a lock counter, switch the Active flag on and off. Events are subscribed in Start,
 * once the max cooldown can be read, and removed in OnDestroy, which also resets the shared
 * cooldown to 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
	public class AirstrikeHUDIcon : BaseObject
	{
		/// <summary>
		/// Animator parameter hashes are computed once per instance. Charged and Active are bools
		/// and Use is a trigger.
		/// </summary>
		private int m_animatorCharged = Animator.StringToHash("Charged");
		private int m_animatorUse = Animator.StringToHash("Use");
		private int m_animatorActive = Animator.StringToHash("Active");

		[SerializeField]
		private Animator m_animator;

		[SerializeField]
		private Image m_fillImage;

		[SerializeField]
		private FloatVariable m_airstrikeCooldown;

		/// <summary>
		/// Counts boss-region entries minus exits. The setter only reacts when the value lands
		/// exactly on 1 or 0, and scene load zeroes it without touching the animator.
		/// </summary>
		private int m_airstrikeLock;

		private float m_maxAirstrikeCooldown;
		private DragonInputManager m_inputManager;
		/// <summary>
		/// Seconds the fill bar takes to empty after an airstrike is triggered.
		/// </summary>
		private float m_drainTimeMax = 1.5f;
		private float m_drainTime;
		private bool m_needsToDrain;
		private bool m_isAirstrikeActive;
		[SerializeField]
		private PostFabricEvent m_sndAirstrikeCharged;
		[SerializeField]
		private PostFabricEvent m_sndAirstrikeError;
		/// <summary>
		/// Set once the charged sound has played, so it plays only once per charge;
		/// TriggerAirstrike clears it.
		/// </summary>
		private bool m_sndAirstrikeFull;

		public int AirstrikeLock
		{
			get
			{
				return m_airstrikeLock;
			}

			set{
				m_airstrikeLock = value;
				// Going to 1 hides the icon. Returning to 0 shows it again only if combat state is
				// strictly above WeakenedCombat. Other values, such as 2 after two entries, change
				// nothing.
				if(m_airstrikeLock == 1)
				{
					Deactivate();
				}
				else if (m_airstrikeLock == 0 && DragonGlobalAccessor.DragonGame.CurrentCombatState > DragonCombatState.WeakenedCombat)
				{
                    Activate();
				}
			}
		}

		protected override void Awake()
		{
			base.Awake();

			m_inputManager = DragonGlobalAccessor.DragonInputManager;
			m_fillImage.fillAmount = 0f;
			m_airstrikeCooldown.AddListener(updateCooldown);
		}

        // at 0 refresh the animator's active state
        private void updateCooldown(float value)
        {
            if(value == 0)
            {
                UpdateIcon();
            }
        }

        private void UpdateIcon()
        {
			if (isActiveAndEnabled)
			{
				m_animator.SetBool(m_animatorActive, CanTriggerAirstrike());
			}
        }

		/// <summary>
		/// Same refresh as the overload above. The character-type argument is ignored and only lets
		/// this method be bound to events that pass one.
		/// </summary>
		private void UpdateIcon(ExplorationCharacterType newPlayer)
		{
			if (isActiveAndEnabled)
			{
				m_animator.SetBool(m_animatorActive, CanTriggerAirstrike());
			}
		}

		protected override void Start()
		{
			base.Start();

			// CooldownTimeSeconds is not set at Awake
			m_maxAirstrikeCooldown = DragonGlobalAccessor.DragonGame.GetMaxAirstrikeCooldown();

			AirstrikeEvents.OnTriggerAirstrike += TriggerAirstrike;
			DragonGlobalAccessor.DragonGame.OnCombatStart += Activate;
			DragonGlobalAccessor.DragonGame.OnCombatEnd += Deactivate;
			DragonGlobalAccessor.DragonGame.OnSceneLoadedComplete += ResetAirstrikeLock;

			RegionEvents.OnEnterBossRegion += IncreaseAirStrikeLock;
			RegionEvents.OnExitBossRegion += DecreaseAirStrikeLock;
			DragonGlobalAccessor.DragonGame.OnSwitchPlayer += UpdateIcon;
			DragonGlobalAccessor.DragonGame.OnAnyPlayerRevived += UpdateIcon;
		}

		public void UpdateAirstrike()
		{
			if(m_airstrikeCooldown != null)
			{
				var currentCooldown = m_airstrikeCooldown.Value;
                // While the raw value is above the max cooldown, the bar drains instead of
                // tracking the cooldown.
                bool cooldownActive = m_airstrikeCooldown.Value > m_maxAirstrikeCooldown;
                bool airstrikeCharged = false;
                if(currentCooldown <= 0)
				{
					currentCooldown = 0;
					airstrikeCharged = true;

					if(!m_sndAirstrikeFull && m_sndAirstrikeCharged != null)
                    {
						m_sndAirstrikeCharged.PlayEvent();
						m_sndAirstrikeFull = true;
                    }
				}
				else
				{
					// Equals value divided by max: with max 10 and value 4, this gives 1 - 6/10 =
					// 0.4, which is shown below as a fill of 0.6.
					currentCooldown = 1 - (m_maxAirstrikeCooldown - currentCooldown) / m_maxAirstrikeCooldown;
				}

				m_animator.SetBool(m_animatorCharged, airstrikeCharged);

				if(!cooldownActive)
				{
					// Re-arms the drain timer so the next airstrike starts a full drain.
					m_drainTime = m_drainTimeMax;
					m_fillImage.fillAmount = 1 - currentCooldown;
					m_needsToDrain = false;
				}
				else if(m_needsToDrain)
				{
					// Linear drain: after 0.75 s of the 1.5 s window the fill is 0.5.
					m_drainTime -= Time.deltaTime;

					m_fillImage.fillAmount = m_drainTime / m_drainTimeMax;
				}

				if(m_inputManager.callAirstrikeWasPressed)
				{ 
					if (CanTriggerAirstrike())
					{
						Singleton<MenuManager>.Instance.PushMenu(typeof(HUD_AirstrikeMenu));
					} 
					else
                    {
                        if(m_sndAirstrikeError != null)
                        {
                            m_sndAirstrikeError.PlayEvent();
                        }

						
					}
				}
			}
		}

		private bool CanTriggerAirstrike()
        {
			var dragonGame = DragonGlobalAccessor.DragonGame;
			bool rm = RegionManager.Instance != null && RegionManager.Instance.ActiveRegion != null;
			// A missing game or region, a non-exploration state or a boss region each block the
			// airstrike before the cooldown is read.
			if(dragonGame == null || !dragonGame.IsInExplorationState() || !rm || RegionManager.Instance.ActiveRegion.IsBossRegion())
            {
				return false;
            }
			
			// Also needs a finished cooldown, a human player who is not knocked out, and combat
			// state at least WeakenedCombat; Activate instead requires strictly above.
			return (m_airstrikeCooldown.Value <= 0 && !dragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Human).IsKnockedOut && dragonGame.CurrentCombatState >= DragonCombatState.WeakenedCombat);
		}

		public void TriggerAirstrike()
		{
			m_animator.SetTrigger(m_animatorUse);
			m_needsToDrain = true;
			m_sndAirstrikeFull = false;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// explicitly set to 0 to make sure it is
			m_airstrikeCooldown.RemoveListener(updateCooldown);
			m_airstrikeCooldown.Value = 0;

			AirstrikeEvents.OnTriggerAirstrike -= TriggerAirstrike;
			DragonGlobalAccessor.DragonGame.OnCombatStart -= Activate;
			DragonGlobalAccessor.DragonGame.OnCombatEnd -= Deactivate;
			DragonGlobalAccessor.DragonGame.OnSceneLoadedComplete -= ResetAirstrikeLock;

			RegionEvents.OnEnterBossRegion -= IncreaseAirStrikeLock;
			RegionEvents.OnExitBossRegion -= DecreaseAirStrikeLock;
			DragonGlobalAccessor.DragonGame.OnSwitchPlayer -= UpdateIcon;
			DragonGlobalAccessor.DragonGame.OnAnyPlayerRevived -= UpdateIcon;
		}

		private void ResetAirstrikeLock()
		{
			m_airstrikeLock = 0;	
		}

		private void Activate()
		{
			// A nonzero lock keeps the icon hidden even when combat starts.
			if (AirstrikeLock == 0)
			{
				m_animator.SetBool(m_animatorActive, true);
				m_isAirstrikeActive = true;
			}
		}

		private void Deactivate()
		{
			m_animator.SetBool(m_animatorActive, false);
			m_isAirstrikeActive = false;
		}

		private void IncreaseAirStrikeLock()
		{
			AirstrikeLock += 1;
		}

		private void DecreaseAirStrikeLock()
		{
			AirstrikeLock -= 1;
		}
	}
}
