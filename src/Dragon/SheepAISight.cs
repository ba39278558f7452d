/*
 * AI sight for a sheep. Any AIStateMachineBody entering its trigger while the sheep is alive is
 * added as a visible enemy. Removing an enemy also drops it as the current target when it is the
 * one targeted.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
	public class SheepAISight : BaseAISight
	{
		public override void OnTriggerEnter(Collider other)
		{
			if (m_AIBody.IsAlive())
			{
				AIStateMachineBody enemyBody;
				enemyBody = other.gameObject.GetComponent<AIStateMachineBody>();
				if (enemyBody != null)
				{
					AddVisableEnemy(enemyBody);
				}
			}
		}

		public override bool AddVisableEnemy(AIStateMachineBody enemy)
		{
			// Duplicates are ignored. The return value tells the caller whether the list changed.
			if(!m_visableEnemies.Contains(enemy))
			{
				m_visableEnemies.Add(enemy);
				return true;
			}
			return false;
		}

		public override bool RemoveVisableEnemy(AIStateMachineBody enemy)
		{
			if (m_visableEnemies.Contains(enemy))
			{
				m_visableEnemies.Remove(enemy);
				// The current target is cleared only when it is the enemy being removed, so other
				// targets are kept.
				if (m_AIBody.GetEnemyTarget() == enemy)
				{
					m_AIBody.RemoveEnemyTarget();
				}
				return true;
			}
			return false;
		}
	}
}
