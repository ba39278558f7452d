using Sellaren;
using Sellaren.Dragon;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class AirstrikeTests : EngineTest
    {
        /// <summary>
        /// With the progress loaded, an unlock event gives the player the Goregutter's airstrike and frees the
        /// Crimson Goregutter. In a fight, calling an attack airstrike locks player switching and greys the
        /// cooldown; the hero's animation triggers it at the hero, where it gathers the enemies around. With none
        /// left standing when it fires it completes, and the cooldown restarts and runs down while switching is
        /// allowed again.
        /// </summary>
        [Fact]
        public void AttackAirstrikeIsCalledTriggeredAndCoolsDown()
        {
            FloatVariable cooldown = ScriptableObject.CreateInstance<FloatVariable>();
            DragonInputManager input = GameRig.Input();
            DragonGame game = GameRig.Game(go =>
            {
                AirstrikeManager manager = go.AddComponent<AirstrikeManager>();
                Set(manager, "m_cooldownTimer", cooldown);
                Set(manager, "m_cooldownTime", 2f);
            });
            GameRig.LoadProgress(game);
            UnlockAirstrikeEvent unlock = Make<UnlockAirstrikeEvent>();
            Set(unlock, "m_airstrikeType", AirstrikeType.Goregutter);
            unlock.Trigger(null, unlock.gameObject);
            Assert.True(game.playerProgress.IsAirstrikeUnlocked(AirstrikeType.Goregutter));
            Assert.True(game.playerProgress.IsDragonFreed(FreedDragons.CrimsonGoregutter));

            // The hero: the current exploration player, its companion body watching for enemies.
            AIStateMachineBodyCompanion heroBody = EnemyAITests.Enemy<AIStateMachineBodyCompanion, CompanionAISight>("Hero", new Vector3(5f, 0f, 0f));
            Player hero = heroBody.gameObject.AddComponent<Player>();
            Set(hero, "m_playerType", ExplorationCharacterType.Human);
            heroBody.gameObject.SetActive(true);
            hero.enabled = false;
            AIStateMachineBodyEnemy hunter = EnemyAITests.Enemy("Hunter", new Vector3(5f, 0f, 3f));
            hunter.gameObject.layer = LayerMask.NameToLayer("Enemy");
            hunter.gameObject.SetActive(true);
            Run(90);
            Assert.Equal(CombatState.InCombat, hero.CombatState);

            var strikeGo = new GameObject("Nadder Strike");
            strikeGo.SetActive(false);
            var model = new GameObject("Model");
            model.transform.SetParent(strikeGo.transform, false);
            model.AddComponent<AttackAnimationEvents>();
            AttackAirstrike strike = strikeGo.AddComponent<AttackAirstrike>();
            Set(strike, "m_model", model);
            Set(strike, "m_projectileDamageInfo", new DamageInfo());

            // Called from the airstrike menu.
            AirstrikeEvents.StartAirstrike(strike);
            Assert.False(input.canSwitchPlayer);
            Assert.Equal(600f, cooldown.Value);

            // The hero's call animation triggers it.
            AirstrikeEvents.TriggerAirstrike();
            Run(2);
            AttackAirstrike live = Object.FindObjectOfType<AttackAirstrike>();
            Assert.NotSame(strike, live);
            Assert.Equal(hero.transform.position, live.transform.position);
            Assert.True(live.GetComponentInChildren<AttackAnimationEvents>().gameObject.activeSelf);

            // The hunter falls before the strike fires: nothing to shoot, the strike completes.
            hunter.gameObject.SetActive(false);
            live.GetComponentInChildren<AttackAnimationEvents>().SendMessage("BeginFiring");
            Run(2);
            Assert.False(live.gameObject.activeSelf);
            Assert.True(input.canSwitchPlayer);
            Assert.True(cooldown.Value > 1.9f && cooldown.Value <= 2f);
            Run(150);
            Assert.Equal(0f, cooldown.Value);
        }
    }
}
