using Sellaren.Dragon;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class ExplorationTests : EngineTest
    {
        /// <summary>
        /// The heroes spawn at the checkpoint with the human under the player's control and the dragon run by its AI;
        /// the stick moves the human and turns it, interact opens the chest it faces, and the switch button hands
        /// control to the dragon, which the stick then moves.
        /// </summary>
        [Fact]
        public void HeroesSpawnMoveInteractAndSwitch()
        {
            var (game, pad) = Heroes.Game();
            game.playerProgress.SetLastObjectiveCompleted(PlayerProgress.ObjectiveCompleted.HavenholmeDungeonAndBoss);
            var (human, dragon) = Heroes.Spawn(game, new Vector3(0f, 0f, 0f), new Vector3(3f, 0f, 0f));
            Run(2);
            Assert.Equal(new Vector3(0f, 0f, 0f), human.transform.position);
            Assert.Equal(new Vector3(3f, 0f, 0f), dragon.transform.position);
            Assert.True(human.IsPlayerControlled);
            Assert.False(dragon.IsPlayerControlled);
            Assert.True(human.GetComponent<PlayerMovement>().enabled);
            Assert.False(dragon.GetComponent<PlayerMovement>().enabled);
            Assert.True(human.GetComponent<Animator>().GetBool("Is Player"));

            // Stick down (towards the camera's far side): the hero runs along +z at its run speed and faces it.
            pad.SetAxis(RewiredConsts.Action.MoveVertical, -1f);
            Run(30);
            pad.SetAxis(RewiredConsts.Action.MoveVertical, 0f);
            Assert.InRange(human.transform.position.z, 1.6f, 2.4f);
            Assert.True(Vector3.Angle(Vector3.forward, human.transform.forward) < 1f);
            Assert.True(human.GetComponent<Animator>().GetBool("Is Moving"));
            Run(3);
            Assert.False(human.GetComponent<Animator>().GetBool("Is Moving"));

            // A chest ahead: interact starts opening it.
            var chestGo = new GameObject("Chest_Camp");
            chestGo.transform.position = human.transform.position + new Vector3(0f, 0f, 2f);
            chestGo.AddComponent<BoxCollider>().size = new Vector3(1f, 3f, 1f);
            chestGo.AddComponent<LootChest>();
            Run(1);
            Press(pad, RewiredConsts.Action.Interact);
            Assert.True(human.GetComponent<Animator>().GetBool("Open Chest"));

            // Switch: the dragon takes the stick, the human's AI takes over.
            Press(pad, RewiredConsts.Action.SwitchPlayer);
            Assert.Equal(ExplorationCharacterType.Dragon, game.CurrentExplorationCharacterType);
            Assert.True(dragon.IsPlayerControlled);
            Assert.False(human.IsPlayerControlled);
            Assert.True(dragon.GetComponent<PlayerMovement>().enabled);
            Assert.False(human.GetComponent<PlayerMovement>().enabled);
            Assert.True(dragon.GetComponent<Animator>().GetBool("Is Player"));
            Assert.False(human.GetComponent<Animator>().GetBool("Is Player"));

            Vector3 from = dragon.transform.position;
            pad.SetAxis(RewiredConsts.Action.MoveHorizontal, -1f);
            Run(30);
            Assert.InRange(dragon.transform.position.x - from.x, 1.6f, 2.4f);
        }
    }
}
