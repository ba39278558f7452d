/*
 * Puzzle target that reacts to hits from a valid exploration player of m_character whose attack
 * carries an element within m_elements.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class SequentialPuzzleTarget : PuzzleBase
	{
#region Vars
		[SerializeField][EnumFlags] private ElementalType		m_elements		= ElementalType.None;
		[SerializeField] private ExplorationCharacterType		m_character		= ExplorationCharacterType.Dragon;
		[SerializeField] private bool							m_oneShot		= true;
#endregion // Vars
#region PuzzleBase
		public override void OnHit(Transform sender, int damage, DamageInfo damageInfo)
		{
			base.OnHit(sender, damage, damageInfo);
			
			Player player = null;
			if (!DragonGlobalAccessor.DragonGame.IsValidExplorationPlayer(damageInfo.ownerOfAttack.gameObject, ref player))
				return;
			
			// The attack's element must be a subset of m_elements; with Fire|Ice configured, a
			// Fire hit qualifies.
			if (damageInfo.HasElementalType &&
				(damageInfo.elementalType & m_elements) == damageInfo.elementalType &&
				player.CharacterType == m_character)
			{
				// A one-shot target only completes; otherwise each qualifying hit toggles the
				// state.
				if (!m_oneShot)
					SetPuzzleState((PuzzleStatus == PuzzleState.PuzzleComplete) ? PuzzleState.PuzzleIncomplete : PuzzleState.PuzzleComplete);
				else
					SetPuzzleState(PuzzleState.PuzzleComplete);
			}
		}
#endregion // PuzzleBase
	}
}
