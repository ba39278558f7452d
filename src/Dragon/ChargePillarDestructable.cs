/*
 * A destructible pillar that reacts to hits from the dragon boss. When its health reaches zero it
 * plays a destruction animation, disables the linked puzzle damagers and fires its action. The
 * first break also knocks the dragon out and deals vial damage to it; unless the dragon's combat
 * pattern has reached the win count, it also advances the pattern and switches on the spawners.
 * Disabling the pillar restores the animation, the damagers and the broken flag.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class ChargePillarDestructable : DragonDestructible
    {
        [SerializeField]
        private GameObject[] m_spawners = null;

        [SerializeField]
        private bool m_specificVial = false;

        [SerializeField]
        private int m_vialNumber = 0;

        [SerializeField]
        private Animator m_destructionAnimator = null;

        [SerializeField]
        private PuzzleDamager[] puzzleDeactivesOnDestroy = null;

        [HeaderAttribute("Boss Settings")]
        [SerializeField]
        private int amountbeforeWon = 3;

        [SpaceAttribute]
        [SerializeField]
        private bool m_knockOut = true;

        [SpaceAttribute]
        [SerializeField]
        private bool m_triggerSpawners = true;

        [SpaceAttribute]
        [SerializeField]
        private bool m_incrementCombatPattern = true;

        [SpaceAttribute]
        [SerializeField]
        private bool m_takeVialDmg = true;

        [SerializeField]
        private int m_vialDmg = 10;

        private bool m_broken = false;

        private int m_animDestroyID = Animator.StringToHash("Destroy");

        private AIStateMachineBodyBossDragon AI;

        public override void OnHit(Transform sender, int amount, DamageInfo damageInfo)
        {
            // The dragon found here is kept in AI and used by Hurt, so Hurt depends on an earlier
            // OnHit from the dragon.
            AI = sender.GetComponent<AIStateMachineBodyBossDragon>();
            if (AI != null)
            {
                PlayAudio(m_audioDragonInteractID);
                Hurt(amount, damageInfo);
            }
        }

        public override void Hurt(float damage, DamageInfo damageInfo)
        {
            m_health -= damage;
            // Health is clamped at zero, so every later hit also lands here. The animation bool,
            // the damager disabling and TriggerAction repeat each time, while the boss effects are
            // guarded by m_broken.
            if (m_health <= 0)
            {
                m_health = 0;
                if (!m_broken)
                {
                    if (m_knockOut)
                        AI.Knockout();
                    if (m_takeVialDmg)
                    {
                        if (m_specificVial)
                            AI.HitVial(m_vialNumber, m_vialDmg, true);
                        else
                            AI.HitVial(m_vialDmg, true);
                    }
                    int AIPatternCount = AI.GetCombatPattern();
                    // With amountbeforeWon 3, a pattern of 2 becomes 3 and the spawners wake; at 3
                    // neither happens, though the knockout and vial damage above still apply.
                    if (amountbeforeWon != AIPatternCount)
                    {
                        if (m_incrementCombatPattern)
                            AI.SetCombatPattern(AI.GetCombatPattern() + 1);
                        if (m_triggerSpawners)
                        {
                            for (int i = 0; i < m_spawners.Length; i++)
                            {
                                m_spawners[i].SetActive(true);
                            }
                        }
                    }
                }

                m_destructionAnimator.SetBool(m_animDestroyID, true);

                for (int i = 0; i < puzzleDeactivesOnDestroy.Length; i++)
                {
                    puzzleDeactivesOnDestroy[i].ActiveState = PuzzleDamager.DamagerActiveState.Disabled;
                }

                m_broken = true;

                TriggerAction();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            m_destructionAnimator.SetBool(m_animDestroyID, false);

            for (int i = 0; i < puzzleDeactivesOnDestroy.Length; i++)
            {
                puzzleDeactivesOnDestroy[i].ActiveState = PuzzleDamager.DamagerActiveState.Enabled;
                // The damagers go back to enabled and are retracted, and m_broken is cleared so
                // the next break repeats the boss effects. Health is not restored in this method.
                puzzleDeactivesOnDestroy[i].Retract(false);
            }

            m_broken = false;

            TriggerReset();
        }
    }
}
