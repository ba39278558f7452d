/*
 * Damage sources for players and combat targets. DamageCombatInducedActionObjectEvent hurts a
 * fixed list of targets by a fixed amount. DamagePlayersEvent and DamagePlayersOnEnter never push
 * a player's health below a floor; they compute the clamped amount themselves before calling
 * CombatHandler.OnHit. DamagePlayersOnEnter hits each player at most once per enable of the
 * component.
 */
namespace Sellaren.Dragon
{
    using System.Collections.Generic;
    using UnityEngine;

    public class DamageCombatInducedActionObjectEvent : TriggerEvent
    {
        [SerializeField]
        private List<CombatInducedAction> m_targets;

        [SerializeField]
        private int m_damage;

        [SerializeField]
        private DamageInfo m_damageInfo;

        public override void Trigger(Collider collider, GameObject sender)
        {
            for (int i = 0; i < m_targets.Count; ++i)
            {
                // Null entries in the target list are skipped.
                if (m_targets[i] != null)
                {
                    m_targets[i].Hurt(m_damage, m_damageInfo);
                }
            }
        }
    }

    public class DamagePlayersEvent : TriggerEvent
    {
        private enum Target
        {
            LeaderOnly,
            FollowerOnly,
            Both,
        }

        [SerializeField]
        private Target m_target;

        // Note: damage will stop if it reaches the damage floor
        [SerializeField]
        private int m_minRemainingHealth = 4;

        [SerializeField]
        private int m_damageAmount = 4;

        [SerializeField]
        private DamageInfo m_damageInfo = new DamageInfo()
        {
            damageType = CombatHandler.DamageType.Puzzle,
            knockbackForce = 0.0f,
        };

        public override void Trigger(Collider collider, GameObject sender)
        {
            if (m_target == Target.Both || m_target == Target.LeaderOnly)
            {
                // The leader is the current exploration player and the follower is the other one;
                // Both damages each in turn.
                DamagePlayer(DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer(), sender);
            }

            if (m_target == Target.Both || m_target == Target.FollowerOnly)
            {
                DamagePlayer(DragonGlobalAccessor.DragonGame.GetNonCurrentExplorationPlayer(), sender);
            }
        }

        private void DamagePlayer(Player target, GameObject sender)
        {
            if (target != null)
            {
                CombatHandler playerCombatHandler = target.GetCombatHandler();
                if (playerCombatHandler != null)
                {
                    // Damage is the drop from current health to the larger of (health minus
                    // amount) and the floor. For example, with floor 4 and amount 4, health 10
                    // takes 4 and ends at 6, health 6 takes 2 and ends at 4, and health 4 or less
                    // takes 0, so no hit is sent.
                    int actualDamageDealt = playerCombatHandler.CurrentHealth - Mathf.Max(playerCombatHandler.CurrentHealth - m_damageAmount, m_minRemainingHealth);
                    if (actualDamageDealt > 0)
                    {
                        // The trigger's sender is reported as the hit source when given; otherwise
                        // this object is.
                        playerCombatHandler.OnHit((sender == null ? transform : sender.transform), actualDamageDealt, m_damageInfo);
                    }
                }
            }
        }
    }

    [RequireComponent(typeof(Collider))]
    public class DamagePlayersOnEnter : MonoBehaviour
    {
        /// <summary>
        /// Players already hit since the last OnEnable; clearing it on enable arms the volume
        /// again.
        /// </summary>
        private List<Player> m_playersHit = new List<Player>();

        // Note: damage will stop if it reaches the damage floor
        [SerializeField]
        private int m_minRemainingHealth = 4;

        [SerializeField]
        private int m_damageAmount = 4;

        [SerializeField]
        private DamageInfo m_damageInfo = new DamageInfo()
        {
            damageType = CombatHandler.DamageType.Puzzle,
            knockbackForce = 0.0f,
        };

        private void OnEnable()
        {
            m_playersHit.Clear();
        }

        private void OnTriggerEnter(Collider collider)
        {
            if (collider != null)
            {
                Player entered = collider.GetComponent<Player>();
                // Only a Player component on the collider's own GameObject counts, and players
                // already in the list are ignored.
                if (entered != null && !m_playersHit.Contains(entered))
                {
                    // The player is recorded before damage is computed, so one already at the
                    // floor is still marked and will not be damaged again until the next enable.
                    m_playersHit.Add(entered);

                    CombatHandler playerCombatHandler = entered.GetCombatHandler();
                    if (playerCombatHandler != null)
                    {
                        // Same floor clamp as DamagePlayersEvent, with this object as the hit
                        // source.
                        int actualDamageDealt = playerCombatHandler.CurrentHealth - Mathf.Max(playerCombatHandler.CurrentHealth - m_damageAmount, m_minRemainingHealth);
                        if (actualDamageDealt > 0)
                        {
                            playerCombatHandler.OnHit(transform, actualDamageDealt, m_damageInfo);
                        }
                    }
                }
            }
        }
    }
}
