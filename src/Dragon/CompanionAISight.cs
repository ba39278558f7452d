using UnityEngine;

namespace Sellaren.Dragon {
    public class CompanionAISight : BaseAISight {
        /// <summary>
        /// Unlike the base, this never reboots, so the sight does not shrink back to patrol size
        /// after bodies leave.
        /// </summary>
        public override void OnTriggerExit(Collider other)
        {

            if (m_AIBody.IsAlive())
            {
                AIStateMachineBody body = other.gameObject.GetComponent<AIStateMachineBody>();
                if (body != null)
                {
                    RemoveVisableEnemy(body);
                }
            }
        }

		protected override void TriggerEnemyCharacterSeenVO()
		{
			// don't need it for companions
		}
		

        public override bool AddVisableEnemy(AIStateMachineBody enemy)
        {

            // Only AIStateMachineBodyEnemy bodies that are not sheep are added, and no target is
            // set here. Returns true for any body not already listed, even one that was not added.
            if (!m_visableEnemies.Contains(enemy))
            {
                var body = enemy.gameObject.GetComponent<AIStateMachineBodyEnemy>();
                //dont want to attack torches in the range. torchs are in the enemy layer so adding this check
                if (body != null)
                {
                    if (enemy.gameObject.gameObject.GetComponent<AIStateMachineBodySheep>() == null)
                    
                        m_visableEnemies.Add(enemy);

                    else if (m_AIBody.GetCurrentState() == AIStateMachineBody.AIState.Combat)
                    {
                        body = m_AIBody.GetEnemyTarget().GetComponent<AIStateMachineBodyEnemy>();
                        if (enemy.gameObject.gameObject.GetComponent<AIStateMachineBodySheep>() == null)
                           
                            m_visableEnemies.Add(enemy);
                    }
                }
                return true;
                
            }
               
            //can't set companions visable so they won't have an enemy as thats the player, companions never fight as they are not in the background so the player needs focus


            return false;
        }

        public CombatState IsInCombat()
        {
             // Checked in order. A tracked body that is not knocked out and has a target means
             // combat. An enemy dragon of exactly that type, or any null or non-knocked-out entry,
             // means an enemy is in sight.
             for (int i = 0; i < m_visableEnemies.Count; i++)
             {
              if (!m_visableEnemies[i].IsKnockedOut() && m_visableEnemies[i].GetEnemyTarget()  != null)
                     return CombatState.InCombat;
             }

            for (int i = 0; i < m_visableEnemies.Count; i++)
            {
                if (m_visableEnemies[i].GetType() == typeof(AIStateMachineBodyEnemyDragon))
                    return CombatState.EnemyInSights;
            }
            if (CheckAliveEnemies())
                return CombatState.EnemyInSights;
            return CombatState.Neutral;

         }

    }
}
