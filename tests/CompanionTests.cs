using Sellaren.Dragon;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class CompanionTests : EngineTest
    {
        /// <summary>
        /// The companion dragon follows the hero the player controls, and once an enemy in its sight has a
        /// target it reports the fight as in combat.
        /// </summary>
        [Fact]
        public void CompanionFollowsTheHeroAndSeesTheFight()
        {
            GameRig.Game();
            // The hero as the companion sees it: the registered current exploration player, with the combat handler
            // and companion body its prefab holds.
            GameObject heroGo = EnemyAITests.Enemy<AIStateMachineBodyCompanion, CompanionAISight>("Hero", Vector3.zero).gameObject;
            Player hero = heroGo.AddComponent<Player>();
            Set(hero, "m_playerType", ExplorationCharacterType.Human);
            heroGo.tag = "Player";
            heroGo.SetActive(true);
            hero.enabled = false;

            AIStateMachineBodyCompanion patch = EnemyAITests.Enemy<AIStateMachineBodyCompanion, CompanionAISight>("Patch", new Vector3(12f, 0f, 0f));
            Set(patch.GetComponentInChildren<CompanionAISight>(true), "m_ignoreTags", new[] { "Player" });
            patch.gameObject.SetActive(true);
            Run(240);
            Assert.Equal(AIMovement.State.Follow, patch.GetComponent<AIMovement>().CurrentState);
            Assert.True(Vector3.Distance(patch.transform.position, hero.transform.position) < 5f);
            Assert.Equal(CombatState.Neutral, patch.IsInCombat());

            AIStateMachineBodyEnemy hunter = EnemyAITests.Enemy("Hunter", patch.transform.position + new Vector3(0f, 0f, 3f));
            hunter.gameObject.SetActive(true);
            Run(90);
            Assert.NotNull(hunter.GetEnemyTarget());
            Assert.Equal(CombatState.InCombat, patch.IsInCombat());
        }
    }
}
