using Sellaren.Dragon;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class BossTests : EngineTest
    {
        /// <summary>
        /// A poisoned boss dragon is freed by breaking its vials: a weapon swing breaks one vial and the boss
        /// reacts, the last vial frees it, and a freed boss takes no more damage.
        /// </summary>
        [Fact]
        public void BreakingEveryVialFreesTheBossDragon()
        {
            GameRig.Game();
            GameObject bossGo = Fighters.Body("BossDragon", new Vector3(10f, 0f, 0f), "Idle");
            Animator bossAnimator = bossGo.GetComponent<Animator>();
            bossAnimator.AddParameter("Vial Destroyed", AnimatorControllerParameterType.Trigger);
            bossAnimator.AddParameter("Free", AnimatorControllerParameterType.Bool);
            var boss = bossGo.AddComponent<DragonBossCombatHandler>();
            Set(boss, "m_stats", Fighters.Stats(hearts: 10));
            Set(boss, "m_canTakeVialDamage", true);
            Set(boss, "m_poisonedVFXs", new GameObject[0]);
            PoisonVial left = Vial(boss, new Vector3(0f, 0f, 1.5f));
            PoisonVial right = Vial(boss, new Vector3(20f, 0f, 1.5f));
            Set(boss, "m_poisonVials", new[] { left, right });

            GameObject heroGo = Fighters.Body("Hero", Vector3.zero, "Idle");
            var hero = heroGo.AddComponent<HumanCombatHandler>();
            Set(hero, "m_stats", Fighters.Stats());
            bossGo.SetActive(true);
            heroGo.SetActive(true);
            Weapon sword = Fighters.Weapon(heroGo.transform, 2f);
            hero.SetEquipment(EquipmentType.Weapon, sword, true);
            Run(2);

            Fighters.Strike(hero);
            Assert.True(left.IsBroken);
            Assert.False(right.IsBroken);
            Assert.False(boss.IsFree);
            Assert.True(bossAnimator.GetBool("Vial Destroyed"));

            heroGo.transform.position = new Vector3(20f, 0f, 0f);
            Run(30);
            Fighters.Strike(hero);
            Assert.True(right.IsBroken);
            Assert.True(boss.IsFree);
            Assert.True(bossAnimator.GetBool("Free"));

            int health = boss.CurrentHealth;
            heroGo.transform.position = new Vector3(10f, 0f, -1.5f);
            Run(30);
            Fighters.Strike(hero);
            Assert.Equal(health, boss.CurrentHealth);
        }

        private static PoisonVial Vial(DragonBossCombatHandler boss, Vector3 position)
        {
            var go = new GameObject("Vial");
            go.SetActive(false);
            go.transform.SetParent(boss.transform, false);
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider>();
            box.size = Vector3.one;
            PoisonVial vial = go.AddComponent<PoisonVial>();
            Set(vial, "m_initialHealth", 2f);
            Set(vial, "m_combatHandler", boss);
            go.SetActive(true);
            return vial;
        }
    }
}
