using Sellaren.Dragon;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Dragon.Tests
{
    public class EnemyAITests : EngineTest
    {
        /// <summary>An enemy as its prefab holds it: body, combat handler, random-walk patrol and a sight box child.</summary>
        internal static AIStateMachineBodyEnemy Enemy(string name, Vector3 position)
        {
            return Enemy<AIStateMachineBodyEnemy, BaseAISight>(name, position);
        }

        internal static TBody Enemy<TBody, TSight>(string name, Vector3 position) where TBody : AIStateMachineBodyEnemy where TSight : BaseAISight
        {
            GameObject go = Fighters.Body(name, position, "Idle");
            go.GetComponent<Animator>().AddParameter("Attack", AnimatorControllerParameterType.Trigger);
            var handler = go.AddComponent<HumanCombatHandler>();
            Set(handler, "m_stats", Fighters.Stats());
            var patrol = go.AddComponent<AIPatrolRandomWalk>();
            patrol.m_walkAreaFromStartPosition = 6f;
            patrol.m_minRangeFromCharacter = 1f;

            var sightGo = new GameObject(name + " Sight");
            sightGo.transform.SetParent(go.transform, false);
            var box = sightGo.AddComponent<BoxCollider>();
            box.isTrigger = true;
            var sight = sightGo.AddComponent<TSight>();
            Set(sight, "m_ignoreTags", new string[0]);
            Set(sight, "m_PriorityTags", new string[0]);

            var body = go.AddComponent<TBody>();
            Set(sight, "m_AIBody", body);
            Set(body, "m_animator", go.GetComponent<Animator>());
            Set(body, "m_movementSystem", go.GetComponent<AIMovement>());
            Set(body, "m_patrolSystem", patrol);
            Set(body, "m_characterAnimatorController", go.GetComponent<CharacterAnimatorController>());
            Set(body, "m_combatHandler", handler);
            Set(body, "m_sightSystem", sight);
            Set(body, "m_characterStatus", go.GetComponent<CharacterStatus>());
            Set(body, "m_BodyCollider", go.GetComponent<BoxCollider>());
            Set(body, "m_ShouldHaveEnemyHealthBar", false);
            go.GetComponent<NavMeshAgent>().speed = 3f;
            return body;
        }

        /// <summary>
        /// An enemy spawns and patrols; a body that comes within its sight box becomes its target, it turns to
        /// combat, its sight widens to combat size, and it closes in on the target.
        /// </summary>
        [Fact]
        public void EnemySeesABodyTargetsItAndCloses()
        {
            Fighters.Game();
            AIStateMachineBodyEnemy hunter = Enemy("Hunter", Vector3.zero);
            hunter.gameObject.SetActive(true);
            Run(70);
            Assert.Equal(AIStateMachineBody.AIState.Patrol, hunter.GetCurrentState());

            AIStateMachineBodyEnemy prey = Enemy("Prey", new Vector3(0f, 0f, 3f));
            Set(prey.GetComponentInChildren<BaseAISight>(true), "m_ignoreTags", new[] { "Untagged" });
            prey.gameObject.SetActive(true);
            Run(5);

            Assert.Same(prey, hunter.GetEnemyTarget());
            Assert.Equal(AIStateMachineBody.AIState.Combat, hunter.GetCurrentState());
            Run(90);
            BoxCollider sightBox = hunter.GetComponentInChildren<BaseAISight>().GetComponent<BoxCollider>();
            Assert.Equal(20f, sightBox.size.x);
            Assert.True(Vector3.Distance(hunter.transform.position, prey.transform.position) < 2.5f);
        }
    }
}
