/*
 * Tests for the puzzle pieces. Pressure plates are trigger boxes, and kinematic blocks moved onto
 * them complete those plates. A PuzzleMaster completes only when all of its listed plates are
 * complete, and it runs its completed events or its uncompleted events as that changes. A
 * SequentialPuzzleMaster hands event sets to plates in the order they are pressed. Movable blocks
 * step along a track in cells, and breakable blocks complete when their health is gone. Blocks are
 * moved by setting their position and then running frames, so the trigger enter and exit callbacks
 * do the work.
 */
using System.Collections.Generic;
using Sellaren;
using Sellaren.Dragon;
using UnityEngine;
using Xunit;
using EventManager = Sellaren.EventManager;

namespace Dragon.Tests
{
    public class PuzzleTests : EngineTest
    {
        /// <summary>
        /// The trigger collider detects blocks entering and leaving. The plate posts the
        /// "Puzzle/PlateDown" audio event, looked up by name, when it completes.
        /// </summary>
        private static PuzzlePressurePlateBlock Plate(string name, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().isTrigger = true;
            var plate = go.AddComponent<PuzzlePressurePlateBlock>();
            Set(plate, "m_puzzleCompleteAudioEventID", Fabric.EventManager.GetIDFromEventName("Puzzle/PlateDown"));
            return plate;
        }

        /// <summary>
        /// The kinematic Rigidbody lets the block raise trigger callbacks on a plate when its
        /// position is set directly, with no physics forces acting on it.
        /// </summary>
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

            // The plates sit 10 units apart, so a block on one never touches the other.
            PuzzlePressurePlateBlock left = Plate("PlateLeft", new Vector3(0, 0, 0));
            PuzzlePressurePlateBlock right = Plate("PlateRight", new Vector3(10, 0, 0));
            var masterGo = new GameObject("Master");
            // The master stays inactive until its plate list and events are in place.
            masterGo.SetActive(false);
            var master = masterGo.AddComponent<PuzzleMaster>();
            Set(master, "m_puzzles", new List<PuzzleBase> { left, right });
            // Time 0 runs the gate events in the same step as the completion change.
            master.puzzleCompletedEvents.Add(new TimedEvent.TimedTrigger { time = 0f, handler = open });
            master.puzzleUncompletedEvents.Add(new TimedEvent.TimedTrigger { time = 0f, handler = close });
            masterGo.SetActive(true);

            // Both blocks start 20 units above their plates, so neither plate is pressed at first.
            DestructableBlock first = Block("BlockA", new Vector3(0, 20, 0));
            DestructableBlock second = Block("BlockB", new Vector3(10, 20, 0));
            Run(2);

            first.transform.position = new Vector3(0, 0, 0);
            Run(5);
            Assert.Equal(PuzzleBase.PuzzleState.PuzzleComplete, left.PuzzleStatus);
            // With one of its two plates pressed, the master stays incomplete and the gate stays
            // shut.
            Assert.Equal(PuzzleBase.PuzzleState.PuzzleIncomplete, master.PuzzleStatus);
            Assert.Contains(Fabric.EventManager.PostedEvents, e => e.EventName == "Puzzle/PlateDown" && e.Parent == left.gameObject);

            second.transform.position = new Vector3(10, 0, 0);
            Run(5);
            // Both plates are pressed, so the master completes and its open event enables the
            // gate.
            Assert.Equal(PuzzleBase.PuzzleState.PuzzleComplete, master.PuzzleStatus);
            Assert.True(gate.activeSelf);

            // Lifting one block makes its plate incomplete again. The master follows, and its
            // close event disables the gate.
            first.transform.position = new Vector3(0, 20, 0);
            Run(5);
            Assert.Equal(PuzzleBase.PuzzleState.PuzzleIncomplete, left.PuzzleStatus);
            Assert.Equal(PuzzleBase.PuzzleState.PuzzleIncomplete, master.PuzzleStatus);
            Assert.False(gate.activeSelf);
        }

        /// <summary>
        /// Each EventSet switches one lamp: it is turned on when the set completes and off when it
        /// is taken back.
        /// </summary>
        private static EventSet Lamp(GameObject lamp)
        {
            var on = Make<ActivateEvent>(lamp.name + "On");
            Set(on, "m_targets", new List<GameObject> { lamp });
            Set(on, "m_newState", ChangeState.Enable);
            var off = Make<ActivateEvent>(lamp.name + "Off");
            Set(off, "m_targets", new List<GameObject> { lamp });
            Set(off, "m_newState", ChangeState.Disable);
            var set = Make<EventSet>(lamp.name + "Set");
            Set(set, "m_eventsComplete", new List<TriggerEvent> { on });
            Set(set, "m_eventsUncomplete", new List<TriggerEvent> { off });
            return set;
        }

        [Fact]
        public void SequentialMasterHandsOutEventSetsInListOrderAndTakesOneBackWhenItsPlateIsReleased()
        {
            Make<EventManager>();
            var lamp1 = new GameObject("Lamp1");
            var lamp2 = new GameObject("Lamp2");
            lamp1.SetActive(false);
            lamp2.SetActive(false);
            PuzzlePressurePlateBlock left = Plate("PlateLeft", new Vector3(0, 0, 0));
            PuzzlePressurePlateBlock right = Plate("PlateRight", new Vector3(10, 0, 0));
            var masterGo = new GameObject("Sequence");
            masterGo.SetActive(false);
            var master = masterGo.AddComponent<SequentialPuzzleMaster>();
            Set(master, "m_puzzles", new List<PuzzleBase> { left, right });
            // The sets are handed out in this list order, lamp 1 first, however the plates are
            // ordered.
            Set(master, "m_events", new List<EventSet> { Lamp(lamp1), Lamp(lamp2) });
            masterGo.SetActive(true);
            DestructableBlock block = Block("Block", new Vector3(10, 20, 0));
            Run(2);

            // The right plate is listed second but pressed first: it takes the first set.
            block.transform.position = new Vector3(10, 0, 0);
            Run(3);
            Assert.True(lamp1.activeSelf);
            Assert.False(lamp2.activeSelf);

            // Releasing the plate runs the uncomplete events of the set it held, so lamp 1 goes
            // out.
            block.transform.position = new Vector3(10, 20, 0);
            Run(3);
            Assert.False(lamp1.activeSelf);

            // The set given back is the next one handed out.
            block.transform.position = new Vector3(0, 0, 0);
            Run(3);
            Assert.True(lamp1.activeSelf);
            Assert.False(lamp2.activeSelf);
        }

        /// <summary>
        /// A movable block on a plain track (block and track speed 1) pushed one cell arrives there and takes the next
        /// push, for its full depth; a breakable block hit down to no health completes its puzzle.
        /// </summary>
        [Fact]
        public void PushedBlockArrivesAndTakesTheNextPushAndABlockHitToNoHealthCompletesItsPuzzle()
        {
            GameRig.Game();
            var track = new GameObject("Track");
            track.SetActive(false);
            BoxCollider area = track.AddComponent<BoxCollider>();
            area.isTrigger = true;
            // The track's trigger box spans x from -1 to 9 and is cut into 5 columns.
            area.center = new Vector3(4, 0, 0);
            area.size = new Vector3(10, 2, 2);
            Set(track.AddComponent<MoveTrack>(), "m_width", 5);
            track.SetActive(true);
            MovableBlock block = Make<MovableBlock>("MovableBlock", false);
            block.gameObject.AddComponent<BoxCollider>();
            block.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            Set(block, "m_moveSpeed", 1f);
            block.gameObject.SetActive(true);
            Run(2);

            // One push moves the block one cell, to x 2. The asserts show that cells are 2 units
            // apart.
            block.Push(new Vector3(-2, 0, 0));
            Run(90);
            Assert.Equal(new Vector3(2, 0, 0), block.transform.position);
            // A depth of 3 moves the block three more cells: 2 + 3 × 2 = 8.
            block.Push(Vector3.zero, 3);
            Run(240);
            Assert.Equal(new Vector3(8, 0, 0), block.transform.position);

            DestructableBlock crate = Make<DestructableBlock>("Crate", false);
            Set(crate, "m_maxHealth", 3);
            crate.gameObject.SetActive(true);
            // A hit of 3 against a maximum health of 3 brings health to 0, which completes the
            // block's puzzle in the same call.
            crate.OnHit(block.transform, 3);
            Assert.Equal(PuzzleBase.PuzzleState.PuzzleComplete, crate.PuzzleStatus);
        }
    }
}
