using System.Collections.Generic;
using System.Linq;
using Sellaren;
using Sellaren.Dragon;
using UnityEngine;
using Xunit;
using EventManager = Sellaren.EventManager;

namespace Dragon.Tests
{
    public class PuzzleTests : EngineTest
    {
        private static PuzzlePressurePlateBlock Plate(string name, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().isTrigger = true;
            var plate = go.AddComponent<PuzzlePressurePlateBlock>();
            Set(plate, "m_puzzleCompleteAudioEventID", Fabric.EventManager.GetIDFromEventName("Puzzle/PlateDown"));
            return plate;
        }

        private static DestructableBlock Block(string name, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            go.AddComponent<BoxCollider>();
            go.AddComponent<Rigidbody>().isKinematic = true;
            return go.AddComponent<DestructableBlock>();
        }

        [Fact]
        public void BlocksOnBothPlatesCompleteTheMasterWhichOpensTheGateAndCloseItWhenOneLeaves()
        {
            Make<EventManager>();
            Fabric.EventManager.PostedEvents.Clear();
            var gate = new GameObject("Gate");
            gate.SetActive(false);
            var open = Make<ActivateEvent>("OpenGate");
            Set(open, "m_targets", new List<GameObject> { gate });
            Set(open, "m_newState", ChangeState.Enable);
            var close = Make<ActivateEvent>("CloseGate");
            Set(close, "m_targets", new List<GameObject> { gate });
            Set(close, "m_newState", ChangeState.Disable);

            PuzzlePressurePlateBlock left = Plate("PlateLeft", new Vector3(0, 0, 0));
            PuzzlePressurePlateBlock right = Plate("PlateRight", new Vector3(10, 0, 0));
            var masterGo = new GameObject("Master");
            masterGo.SetActive(false);
            var master = masterGo.AddComponent<PuzzleMaster>();
            Set(master, "m_puzzles", new List<PuzzleBase> { left, right });
            master.puzzleCompletedEvents.Add(new TimedEvent.TimedTrigger { time = 0f, handler = open });
            master.puzzleUncompletedEvents.Add(new TimedEvent.TimedTrigger { time = 0f, handler = close });
            masterGo.SetActive(true);

            DestructableBlock first = Block("BlockA", new Vector3(0, 20, 0));
            DestructableBlock second = Block("BlockB", new Vector3(10, 20, 0));
            Run(2);

            first.transform.position = new Vector3(0, 0, 0);
            Run(5);
            Assert.Equal(PuzzleBase.PuzzleState.PuzzleComplete, left.PuzzleStatus);
            Assert.Equal(PuzzleBase.PuzzleState.PuzzleIncomplete, master.PuzzleStatus);
            Assert.Contains(Fabric.EventManager.PostedEvents, e => e.EventName == "Puzzle/PlateDown" && e.Parent == left.gameObject);

            second.transform.position = new Vector3(10, 0, 0);
            Run(5);
            Assert.Equal(PuzzleBase.PuzzleState.PuzzleComplete, master.PuzzleStatus);
            Assert.True(gate.activeSelf);

            first.transform.position = new Vector3(0, 20, 0);
            Run(5);
            Assert.Equal(PuzzleBase.PuzzleState.PuzzleIncomplete, left.PuzzleStatus);
            Assert.Equal(PuzzleBase.PuzzleState.PuzzleIncomplete, master.PuzzleStatus);
            Assert.False(gate.activeSelf);
        }
    }
}
