/*
 * Binds to the human exploration player's combat handler, immediately if that player exists or
 * else when players spawn, and swaps between normal and dazed sprites as its health changes. The
 * sprite is not set at bind time, only on the first health change after it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Sets Scriblers patch image to either the normal or dazed version,
	/// based on their current health.
	/// </summary>
	public class SetScribblerImage : BaseObject
	{
		[SerializeField] private Image m_image = null;
		[SerializeField] private Sprite m_normalImage = null;
		[SerializeField] private Sprite m_dazedImage = null;

		private CombatHandler m_statsToFollow;

		protected override void OnEnable()
		{
			base.OnEnable();

			Player humanPlayer = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Human);
			if (humanPlayer != null)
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
			DragonGlobalAccessor.DragonGame.OnExplorationPlayersSpawned -= InitStatsToFollow;

			// Dropping the previous handler's subscription before rebinding leaves no stale link
			// to an old combat handler.
			if (m_statsToFollow != null)
			{
				m_statsToFollow.OnHealthChanged -= OnHealthChanged;
			}

			m_statsToFollow = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Human).GetCombatHandler();
			m_statsToFollow.OnHealthChanged += OnHealthChanged;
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

			base.OnDisable();
		}

		private void OnHealthChanged(int newHealth, int oldHealth)
		{
			// Zero or negative health shows the dazed sprite.
			if (newHealth <= 0)
			{
				m_image.sprite = m_dazedImage;
			}
			else
			{
				m_image.sprite = m_normalImage;
			}
		}
	}
}
