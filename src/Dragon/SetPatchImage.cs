/*
 * Keeps the patch portrait in step with the dragon's growth stage and health. On enable it binds
 * to the dragon exploration player at once if one exists, otherwise on the players-spawned event;
 * binding subscribes to stage changes on player progress and health changes on the dragon's combat
 * handler, caches both values and redraws. OnDisable releases all three subscriptions, and
 * UpdateImage chooses the sprite from the cached stage and health only.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Sets the image of the patch display based on the player's current stage
	/// and dazed state.
	/// </summary>
	public class SetPatchImage : BaseObject
	{
		[SerializeField] private Image m_image = null;
		[SerializeField] private Sprite m_babyPatchImage = null;
		[SerializeField] private Sprite m_broadWingPatchImage = null;
		[SerializeField] private Sprite m_broadWingPatchDazedImage = null;
		[SerializeField] private Sprite m_titanWingPatchImage = null;
		[SerializeField] private Sprite m_titanWingPatchDazedImage = null;

		private PlayerProgress m_playerProgress;
		private CombatHandler m_statsToFollow;
		private int m_health;
		private DragonStage m_dragonStage;

		protected override void OnEnable()
		{
			base.OnEnable();

			Player dragonPlayer = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon);
			if (dragonPlayer != null)
			{
				InitStatsToFollow();
			}
			else
			{
				DragonGlobalAccessor.DragonGame.OnExplorationPlayersSpawned += InitStatsToFollow;
			}
		}

		private void InitStatsToFollow()
		{
			// Unsubscribing first makes the spawn subscription fire once; when called directly
			// this removal finds nothing to remove.
			DragonGlobalAccessor.DragonGame.OnExplorationPlayersSpawned -= InitStatsToFollow;

			m_playerProgress = DragonGlobalAccessor.PlayerProgress;
			m_statsToFollow = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon).GetCombatHandler();
			m_playerProgress.OnDragonStageChanged += OnDragonStageChanged;
			m_statsToFollow.OnHealthChanged += OnHealthChanged;

			// Seeding the cached stage and health makes the first draw correct before any event
			// fires.
			m_dragonStage = m_playerProgress.GetCurrentDragonStage();
			m_health = m_statsToFollow.CurrentHealth;
			UpdateImage();
		}

		protected override void OnDisable()
		{
			if (DragonGlobalAccessor.DragonGame != null)
			{
				DragonGlobalAccessor.DragonGame.OnExplorationPlayersSpawned -= InitStatsToFollow;
			}
			
			if (m_statsToFollow != null)
			{
				m_statsToFollow.OnHealthChanged -= OnHealthChanged;
			}

			if (m_playerProgress != null)
			{
				m_playerProgress.OnDragonStageChanged -= OnDragonStageChanged;
			}

			base.OnDisable();
		}

		private void OnDragonStageChanged(DragonStage stage)
		{
			m_dragonStage = stage;
			UpdateImage();
		}

		private void OnHealthChanged(int newHealth, int oldHealth)
		{
			m_health = newHealth;
			UpdateImage();
		}

		/// <summary>
		/// Baby has a single sprite whatever the health; BroadWing and TitanWing switch to their
		/// dazed sprite at health 0 or below, so health 0 shows dazed and 1 shows normal; any other
		/// stage clears the sprite.
		/// </summary>
		private void UpdateImage()
		{
			switch (m_dragonStage)
			{
				case DragonStage.Baby:
					m_image.sprite = m_babyPatchImage;
					break;
				case DragonStage.BroadWing:
					if (m_health <= 0)
					{
						m_image.sprite = m_broadWingPatchDazedImage;
					}
					else
					{
						m_image.sprite = m_broadWingPatchImage;
					}
					break;
				case DragonStage.TitanWing:
					if (m_health <= 0)
					{
						m_image.sprite = m_titanWingPatchDazedImage;
					}
					else
					{
						m_image.sprite = m_titanWingPatchImage;
					}
					break;
				default:
					m_image.sprite = null;
					break;
			}
		}
	}
}
