using System.Collections.Generic;
using Sellaren;
using Sellaren.Dragon;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class CollectibleTests : EngineTest
    {
        private static DestructibleCage MakeCage(FreedDragons dragon, float health, TriggerEvent onBroken = null)
        {
            var go = new GameObject("Cage_" + dragon);
            go.SetActive(false);
            DestructibleCage cage = go.AddComponent<DestructibleCage>();
            Set(cage, "m_dragonID", dragon);
            Set(cage, "m_health", health);
            Set(cage, "m_animator", go.AddComponent<Animator>());
            if (onBroken != null)
            {
                Set(cage, "m_onTriggeredEvents", new List<TimedEvent.TimedTrigger> { new TimedEvent.TimedTrigger { time = 0f, handler = onBroken } });
            }
            go.SetActive(true);
            return cage;
        }

        [Fact]
        public void BreakingACageFreesItsDragonAndTheCageStaysOpenOnTheNextVisit()
        {
            DragonGame game = GameRig.NewGame();
            Make<EventManager>();
            FreeDragonUnlockEvent unlock = Make<FreeDragonUnlockEvent>();
            Set(unlock, "m_dragonsToFree", new List<FreedDragons> { FreedDragons.Stormcutter });

            DestructibleCage cage = MakeCage(FreedDragons.Stormcutter, 2f, unlock);
            Run(1);
            Assert.Equal(BinaryGatedAction.BinaryState.Untriggered, cage.CurrentState);

            cage.Hurt(1f, null);
            Run(2);
            Assert.False(game.playerProgress.IsDragonFreed(FreedDragons.Stormcutter));
            cage.Hurt(1f, null);
            Run(2);
            Assert.Equal(BinaryGatedAction.BinaryState.Triggered, cage.CurrentState);
            Assert.True(game.playerProgress.IsDragonFreed(FreedDragons.Stormcutter));

            // The next visit: the freed dragon's cage starts open without breaking; another stays shut.
            DestructibleCage freed = MakeCage(FreedDragons.Stormcutter, 2f);
            DestructibleCage shut = MakeCage(FreedDragons.Hotburple, 2f);
            Run(1);
            Assert.Equal(BinaryGatedAction.BinaryState.Triggered, freed.CurrentState);
            Assert.True(freed.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Anim_Cage_Opened"));
            Assert.Equal(BinaryGatedAction.BinaryState.Untriggered, shut.CurrentState);
        }
    }
}
