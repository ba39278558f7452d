/*
 * Counts a block's health down from its configured maximum, by one per interaction or by the
 * damage of a hit, and marks the puzzle complete when health reaches zero; Awake must run first so
 * health starts at the maximum.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class DestructableBlock : PuzzleBlock
	{
		[SerializeField]
		private int m_maxHealth;

		private int m_currentHealth;

		public override ElementalType Element
		{
			get
			{
				return ElementalType.Normal;
			}
		}

		public override void OnInteract(ExplorationCharacterType characterSender)
		{
			m_currentHealth--;
			if (m_currentHealth == 0)
			{
				SetPuzzleState(PuzzleState.PuzzleComplete);
			}
		}

		public override void OnHit(Transform sender, int damage)
		{
			// A block already at 0 or below is left as it is, as in OnInteract.
			if (m_currentHealth <= 0)
			{
				return;
			}
			// Clamped at zero, so a hit of 5 on health 3 leaves 0 and completes the block rather
			// than going negative.
			m_currentHealth = Mathf.Max(m_currentHealth - damage, 0);
			if (m_currentHealth == 0)
			{
				SetPuzzleState(PuzzleState.PuzzleComplete);
			}
		}

		protected override void Awake()
		{
			base.Awake();
			m_currentHealth = m_maxHealth;
		}
	}
}
