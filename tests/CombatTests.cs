using System;
using System.Reflection;
using Sellaren.Dragon;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static Dragon.Tests.EngineTest;

namespace Dragon.Tests
{
    /// <summary>
    /// Builds fighters as the character prefabs hold them: animator and its controller, status, movement and a
    /// combat handler, a body collider and rigidbody. Used by the combat, status, AI and boss tests.
    /// </summary>
    internal static class Fighters
    {
        public static CharacterStats Stats(int hearts = 5, float heavyHitThreshold = 0.5f)
        {
            CharacterStats stats = ScriptableObject.CreateInstance<CharacterStats>();
            stats.startingHearts = hearts;
            stats.numberOfSegmentsPerHeart = 1;
            stats.heavyHitThreshold = heavyHitThreshold;
            stats.invincibilityTimeAfterHit = 0.1f;
            return stats;
        }

        /// <summary>The character's game object, inactive until every serialized field is set.</summary>
        public static GameObject Body(string name, Vector3 position, params string[] states)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            Animator animator = go.AddComponent<Animator>();
            foreach (string state in states)
            {
                animator.AddState(state);
            }
            foreach (string trigger in new[] { "Attack Deflected", "Hit", "Knock Out", "Revive" })
            {
                animator.AddParameter(trigger, AnimatorControllerParameterType.Trigger);
            }
            animator.AddParameter("Blocked Hit State", AnimatorControllerParameterType.Int);
            animator.AddParameter("AI State", AnimatorControllerParameterType.Int);
            go.AddComponent<Rigidbody>();
            var body = go.AddComponent<BoxCollider>();
            body.size = Vector3.one;
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<CharacterStatus>();
            go.AddComponent<CharacterAnimatorController>();
            AIMovement movement = go.AddComponent<AIMovement>();
            MovementProperties moves = ScriptableObject.CreateInstance<MovementProperties>();
            moves.runSpeed = 3f;
            moves.sprintSpeed = 5f;
            Set(movement, "m_movementProperties", moves);
            return go;
        }

        /// <summary>A shield that blocks all physical damage.</summary>
        public static Shield Shield()
        {
            ShieldStats shieldStats = ScriptableObject.CreateInstance<ShieldStats>();
            shieldStats.blockAllDamageFromPhysicalAttacks = true;
            var shield = new GameObject("Shield").AddComponent<Shield>();
            Set(shield, "m_stats", shieldStats);
            return shield;
        }

        /// <summary>A weapon with base damage and a first combo level, its combo damage collider a trigger in front.</summary>
        public static Weapon Weapon(Transform holder, float baseDamage, ElementalType element = ElementalType.None, float statusChance = 0f)
        {
            WeaponStats stats = ScriptableObject.CreateInstance<WeaponStats>();
            stats.baseDamage = baseDamage;
            foreach (string level in new[] { "m_firstComboLevel", "m_secondComboLevel", "m_thirdComboLevel" })
            {
                NewField(stats, level);
            }
            DamageInfo info = stats.GetComboDamageInfo(1);
            info.elementalType = element;
            info.chanceForStatusEffect = statusChance;
            info.knockbackForce = 0f;
            stats.chargeAttackDamageInfo = new DamageInfo();
            stats.sprintAttackDamageInfo = new DamageInfo();

            var go = new GameObject("Weapon");
            go.SetActive(false);
            go.transform.SetParent(holder, false);
            go.transform.localPosition = new Vector3(0f, 0f, 1.2f);
            var blade = go.AddComponent<BoxCollider>();
            blade.isTrigger = true;
            blade.size = Vector3.one;
            Weapon weapon = go.AddComponent<Weapon>();
            Set(weapon, "m_stats", stats);
            Set(weapon, "m_comboDamageCollider", blade);
            Set(weapon, "m_normalDamageCollider", blade);
            Set(weapon, "m_chargeDamageCollider", blade);
            go.SetActive(true);
            return weapon;
        }

        /// <summary>The attack as the animation runs it: begin, the strike event opens the blade, then the end.</summary>
        public static void Strike(CombatHandler attacker)
        {
            attacker.BeginAttacking();
            attacker.SendMessage("BeginStrike");
            EngineLoop.Frame(1f / 60f);
            EngineLoop.Frame(1f / 60f);
            attacker.EndAttacking();
            EngineLoop.Frame(1f / 60f);
        }

        /// <summary>A serialized class field the inspector would have filled with a default instance.</summary>
        internal static void NewField(object target, string field)
        {
            FieldInfo info = Dragon.Host.BootScene.FindField(target.GetType(), field);
            info.SetValue(target, Activator.CreateInstance(info.FieldType, true));
        }
    }

    public class CombatTests : EngineTest
    {
        /// <summary>
        /// An enemy swings: the attack state's behaviours begin the attack, the strike event opens the weapon's
        /// damage collider, and the trigger deals the weapon's damage to the other fighter. A shield block facing
        /// the swing takes nothing and deflects it; a killing blow knocks the fighter out, and a revive brings it back.
        /// </summary>
        [Fact]
        public void WeaponSwingDamagesBlocksAndKnocksOut()
        {
            GameObject attackerGo = Fighters.Body("Attacker", Vector3.zero, "Idle", "Attack");
            var attacker = attackerGo.AddComponent<HumanCombatHandler>();
            Set(attacker, "m_stats", Fighters.Stats());
            var attackFlag = ScriptableObject.CreateInstance<SetIsAttackingFlagStateBehaviour>();
            Set(attackFlag, "m_valueOnEnter", true);
            attackerGo.GetComponent<Animator>().AddBehaviour(attackFlag, "Attack");
            attackerGo.GetComponent<Animator>().AddBehaviour(ScriptableObject.CreateInstance<UpdateAttackComboStateBehaviour>(), "Attack");
            attackerGo.GetComponent<Animator>().AddBehaviour(ScriptableObject.CreateInstance<SetIsAttackingFlagStateBehaviour>(), "Idle");

            GameObject defenderGo = Fighters.Body("Defender", new Vector3(0f, 0f, 1.5f), "Idle", "Block", "Revive");
            defenderGo.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            var defender = defenderGo.AddComponent<HumanCombatHandler>();
            Set(defender, "m_stats", Fighters.Stats(hearts: 5));
            var blockFlag = ScriptableObject.CreateInstance<SetIsBlockingFlagStateBehaviour>();
            Set(blockFlag, "m_valueOnEnter", true);
            defenderGo.GetComponent<Animator>().AddBehaviour(blockFlag, "Block");
            var unblockFlag = ScriptableObject.CreateInstance<SetIsBlockingFlagStateBehaviour>();
            defenderGo.GetComponent<Animator>().AddBehaviour(unblockFlag, "Idle");
            defenderGo.GetComponent<Animator>().AddBehaviour(ScriptableObject.CreateInstance<OnReviveStateBehaviour>(), "Revive");

            attackerGo.SetActive(true);
            defenderGo.SetActive(true);
            Weapon sword = Fighters.Weapon(attackerGo.transform, 2f);
            attacker.SetEquipment(EquipmentType.Weapon, sword, true);
            defender.SetEquipment(EquipmentType.Shield, Fighters.Shield(), true);
            Run(2);
            Assert.Equal(5, defender.CurrentHealth);

            // Open hit: 2 damage.
            Swing(attackerGo);
            Assert.Equal(3, defender.CurrentHealth);
            Run(20);

            // Blocked hit, facing the swing: no damage, and the attacker's swing is deflected.
            defenderGo.GetComponent<Animator>().Play("Block");
            Run(1);
            Assert.True(defender.IsBlocking);
            Swing(attackerGo);
            Assert.Equal(3, defender.CurrentHealth);
            Assert.True(attackerGo.GetComponent<Animator>().GetBool("Attack Deflected"));
            Assert.Equal((int)CharacterAnimatorController.BlockAnimState.Blocked, defenderGo.GetComponent<Animator>().GetInteger("Blocked Hit State"));
            defenderGo.GetComponent<Animator>().Play("Idle");
            Run(20);
            Assert.False(defender.IsBlocking);

            // Two more open hits knock the defender out.
            bool died = false;
            defender.OnDeath += () => died = true;
            Swing(attackerGo);
            Run(20);
            Swing(attackerGo);
            Assert.True(died);
            Assert.True(defender.IsKnockedOut());
            Assert.False(defender.enabled);
            Assert.True(defenderGo.GetComponent<Animator>().GetBool("Knock Out"));

            // Revive: the animation's end wakes the handler again.
            defender.Revive();
            Assert.False(defender.IsKnockedOut());
            defenderGo.GetComponent<Animator>().Play("Revive");
            Run(1);
            defenderGo.GetComponent<Animator>().Play("Idle");
            Run(1);
            Assert.True(defender.enabled);
            Assert.True(defender.CanTakeDamage);
        }

        /// <summary>
        /// A shield block holds only within the blocking angle of the facing and not against a heavy attack,
        /// which breaks the block. The attacker's armour raises the chance of a status effect on each hit it
        /// lands, while the sword's own chance stays as the sword has it.
        /// </summary>
        [Fact]
        public void BlockFailsFromBehindAndAgainstHeavyHits()
        {
            GameObject attackerGo = Fighters.Body("Attacker", Vector3.zero, "Idle");
            var attacker = attackerGo.AddComponent<HumanCombatHandler>();
            Set(attacker, "m_stats", Fighters.Stats());
            Set(attacker, "m_showHeavyAttackVFX", false);
            GameObject defenderGo = Fighters.Body("Defender", new Vector3(0f, 0f, 1.5f), "Idle");
            var defender = defenderGo.AddComponent<HumanCombatHandler>();
            Set(defender, "m_stats", Fighters.Stats(hearts: 10, heavyHitThreshold: 0.9f));
            attackerGo.SetActive(true);
            defenderGo.SetActive(true);
            Weapon sword = Fighters.Weapon(attackerGo.transform, 2f, statusChance: 0.4f);
            attacker.SetEquipment(EquipmentType.Weapon, sword, true);
            ArmourStats armour = ScriptableObject.CreateInstance<ArmourStats>();
            armour.bonusEffects = new[] { new ItemBonusEffect { effect = ItemBonusStat.StatusEffectChance, modifier = 1.5f } };
            attacker.SetEquipment(EquipmentType.Armour, armour, true);
            defender.SetEquipment(EquipmentType.Shield, Fighters.Shield(), true);
            defender.BeginBlocking();
            Run(2);

            // Facing away from the attacker: the block does not hold.
            Fighters.Strike(attacker);
            Assert.Equal(8, defender.CurrentHealth);

            // Facing the attacker against a heavy swing: the block breaks and the hit lands.
            defenderGo.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            sword.Stats.GetComboDamageInfo(1).isHeavyAttack = true;
            Run(20);
            Fighters.Strike(attacker);
            Assert.Equal(6, defender.CurrentHealth);
            Assert.Equal((int)CharacterAnimatorController.BlockAnimState.Broken, defenderGo.GetComponent<Animator>().GetInteger("Blocked Hit State"));
            Assert.Equal(0.4f, sword.Stats.GetComboDamageInfo(1).chanceForStatusEffect);
        }

        /// <summary>
        /// The player dragon as its prefab holds it, with no armour and no trap: a poison hit lands at full damage,
        /// and once knocked out it revives by itself when the revive timer runs out in exploration.
        /// </summary>
        [Fact]
        public void PlayerDragonTakesPoisonAndRevivesByItself()
        {
            var (game, _) = Heroes.Game();
            game.playerProgress.SetLastObjectiveCompleted(PlayerProgress.ObjectiveCompleted.HavenholmeDungeonAndBoss);
            var (_, dragon) = Heroes.Spawn(game, Vector3.zero, new Vector3(3f, 0f, 0f));
            CombatHandler handler = dragon.GetCombatHandler();
            Run(2);
            int health = handler.CurrentHealth;

            handler.OnHit(null, 2, new DamageInfo { elementalType = ElementalType.Poison });
            Assert.Equal(health - 2, handler.CurrentHealth);

            dragon.KnockOut();
            Assert.True(dragon.IsKnockedOut);
            Assert.True(RunUntil(() => !dragon.IsKnockedOut, 60 * 12), GameRig.Errors);
            Assert.Equal(game.ReviveHealth, handler.CurrentHealth);
        }

        /// <summary>The attack state begins the attack; the animation's strike event opens the blade, its end closes it.</summary>
        private static void Swing(GameObject attacker)
        {
            Animator animator = attacker.GetComponent<Animator>();
            animator.Play("Attack");
            Run(1);
            Assert.True(attacker.GetComponent<CombatHandler>().IsAttacking);
            attacker.SendMessage("BeginStrike");
            Run(2);
            attacker.SendMessage("EndStrike");
            animator.Play("Idle");
            Run(1);
            Assert.False(attacker.GetComponent<CombatHandler>().IsAttacking);
        }
    }
}
