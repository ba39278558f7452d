/*
 * Puzzle statue that marks itself complete when its two-argument hit handler runs; the damage-info
 * overload only forwards electric hits from the current exploration player while that player is
 * the dragon and the statue is active. With m_autoReturn set, completion reverts to incomplete one
 * frame later.
 */
using UnityEngine;
using System.Collections;

namespace Sellaren.Dragon
{
	public class ElectricStatue : PuzzleBase
	{
		[SerializeField] bool m_autoReturn;
		private bool isActive = true;
		public bool IsActive { get { return isActive; } set { isActive = value; } }

		public override void OnHit(Transform sender, int damage)
		{
			base.OnHit ( sender, damage );
			SetPuzzleState( PuzzleState.PuzzleComplete );
			if (m_autoReturn)
			{
				StartCoroutine( YieldForNextFrame() );
			}
		}

		public override void OnHit(Transform sender, int damage, DamageInfo damageInfo)
		{
			// Hits failing any of these checks are ignored entirely.
			if ( IsActive && DragonGlobalAccessor.DragonGame.IsCurrentExplorationPlayer( damageInfo.ownerOfAttack.gameObject ) && DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType == ExplorationCharacterType.Dragon )
			{
				if (damageInfo.HasElementalType && damageInfo.elementalType == ElementalType.Electricity)
				{
					base.OnHit ( sender, damage, damageInfo );
				}
			}
		}

		private IEnumerator YieldForNextFrame()
		{
			// The complete state lasts exactly one frame before reverting.
			yield return null;
			SetPuzzleState( PuzzleState.PuzzleIncomplete );
		}
	}
}
