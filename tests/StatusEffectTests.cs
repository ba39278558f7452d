using System.Collections.Generic;
using Sellaren.Dragon;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class StatusEffectTests : EngineTest
    {
        private static T Effect<T>(float time) where T : StatusEffectData
        {
            T effect = ScriptableObject.CreateInstance<T>();
            Set(effect, "m_effectTime", time);
            return effect;
        }

        /// <summary>
        /// A fire weapon with a sure status chance sets its target on fire; the burn deals its damage at its
        /// frequency, an ice hit meanwhile does not replace it, and the effect ends when its time runs out.
        /// </summary>
        [Fact]
        public void FireHitBurnsForItsTimeAndIsNotReplaced()
        {
            OnFireStatusEffect fire = Effect<OnFireStatusEffect>(2f);
            Set(fire, "m_damageFrequency", 0.6f);
            Set(fire, "m_damageAmount", 1);
            FrozenStatusEffect frozen = Effect<FrozenStatusEffect>(2f);
            Set(frozen, "m_movementSpeedModifier", new ItemBonusEffect());
            Set(frozen, "m_dodgeSpeedModifier", new ItemBonusEffect());
            GameRig.Game(fire, frozen, Effect<StaticStatusEffect>(2f), Effect<PoisonedStatusEffect>(2f), Effect<StunnedStatusEffect>(2f));

            GameObject attackerGo = Fighters.Body("Attacker", Vector3.zero);
            var attacker = attackerGo.AddComponent<HumanCombatHandler>();
            Set(attacker, "m_stats", Fighters.Stats());
            GameObject targetGo = Fighters.Body("Target", new Vector3(0f, 0f, 1.5f));
            var target = targetGo.AddComponent<HumanCombatHandler>();
            Set(target, "m_stats", Fighters.Stats(hearts: 20));
            attackerGo.SetActive(true);
            targetGo.SetActive(true);
            Weapon torch = Fighters.Weapon(attackerGo.transform, 2f, ElementalType.Fire, 1f);
            attacker.SetEquipment(EquipmentType.Weapon, torch, true);
            Run(2);

            CharacterStatus status = targetGo.GetComponent<CharacterStatus>();
            Fighters.Strike(attacker);
            Assert.True(status.IsOnFire);
            Assert.Equal(18, target.CurrentHealth);

            // Ice on a burning target: the burn stays.
            Weapon ice = Fighters.Weapon(attackerGo.transform, 0f, ElementalType.Ice, 1f);
            torch.gameObject.SetActive(false);
            attacker.SetEquipment(EquipmentType.Weapon, ice, true);
            Run(12);
            Fighters.Strike(attacker);
            Assert.True(status.IsOnFire);
            Assert.False(status.IsFrozen);

            // Burn ticks 1 every 0.6 s over its 2 s.
            Run(150);
            Assert.False(status.IsOnFire);
            Assert.Equal(15, target.CurrentHealth);
        }

        /// <summary>
        /// The interaction matrix is keyed projectile first, node second; a supported pairing raises the node's
        /// new state, a missing pair is Nothing, and a listed but unsupported pairing raises no state.
        /// </summary>
        [Fact]
        public void InteractionMatrixIsReadProjectileThenNode()
        {
            ElementInteractionMatrix matrix = ScriptableObject.CreateInstance<ElementInteractionMatrix>();
            matrix.SetInteraction(ElementalType.Fire, ElementalType.Ice, ElementInteractionResult.Melt);
            matrix.SetInteraction(ElementalType.Ice, ElementalType.Fire, ElementInteractionResult.Extinguish);
            matrix.SetInteraction(ElementalType.Fire, ElementalType.Fire, ElementInteractionResult.Nothing);
            matrix.SetInteraction(ElementalType.Fire, ElementalType.Fire, ElementInteractionResult.Ignite);
            matrix.SetInteraction(ElementalType.Ice, ElementalType.Electricity, ElementInteractionResult.Freeze);

            var handler = new ElementInteractionHandler(matrix);
            var states = new List<ElementalState>();
            handler.OnInteractionHandled += states.Add;

            // Fire projectile on an ice node melts it; ice projectile on a fire node puts it out.
            Assert.True(handler.QueryInteraction(ElementalType.Ice, ElementalType.Fire));
            handler.ProcessInteraction(ElementalType.Ice, ElementalType.Fire);
            handler.ProcessInteraction(ElementalType.Fire, ElementalType.Ice);
            // A later entry for the same pair replaces the earlier one.
            handler.ProcessInteraction(ElementalType.Fire, ElementalType.Fire);
            Assert.Equal(new[] { ElementalState.Decreased, ElementalState.Decreased, ElementalState.Increased }, states);

            // A pair the matrix lacks is Nothing; a listed but unsupported pairing raises no state.
            Assert.False(handler.QueryInteraction(ElementalType.Electricity, ElementalType.Electricity));
            Assert.True(handler.QueryInteraction(ElementalType.Electricity, ElementalType.Ice));
            handler.ProcessInteraction(ElementalType.Electricity, ElementalType.Ice);
            Assert.Equal(3, states.Count);
        }
    }
}
