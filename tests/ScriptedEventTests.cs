/*
 * Builds a scripted chain in which two trigger volumes feed an AND gate, the gate fires a
 * conditional wrapper that checks a lever's animator bool, and that wrapper fires a timed wrapper
 * that enables a hidden door one second later. The test moves a walker between the plates and
 * toggles the lever, checking that the door opens only when both plates have been entered, the
 * lever is down and the delay has passed.
 */
using System.Collections.Generic;
using Sellaren;
using Sellaren.Dragon;
using UnityEngine;
using Xunit;
using EventTrigger = Sellaren.EventTrigger;
using EventManager = Sellaren.EventManager;

namespace Dragon.Tests
{
    public class ScriptedEventTests : EngineTest
    {
        /// <summary>
        /// Creates a named object at the given position and passes it to the base Volume overload
        /// with a unit size, so each plate is a small volume around its point.
        /// </summary>
        private static EventTrigger Volume(string name, Vector3 position, TriggerEvent handler)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            return Volume(go, Vector3.one, handler);
        }

        [Fact]
        public void TwoVolumesThroughAnAndGateAndAConditionOpenTheDoorAfterItsDelay()
        {
            Make<EventManager>();
            var door = new GameObject("Door");
            door.SetActive(false);

            var open = Make<ActivateEvent>("OpenDoor");
            Set(open, "m_targets", new List<GameObject> { door });
            Set(open, "m_newState", ChangeState.Enable);
            var timed = Make<TimedEventWrapper>("Timed");
            // The single timed entry fires OpenDoor 1 second after the timed wrapper is triggered.
            Set(timed, "m_events", new List<TimedEvent.TimedTrigger> { new TimedEvent.TimedTrigger { time = 1f, handler = open } });

            Animator lever = Make<Animator>("Lever");
            var leverDown = Make<QueryAnimatorValueCondition>("LeverDown");
            Set(leverDown, "m_animator", lever);
            Set(leverDown, "m_valueBool", true);
            // The parameter ID is hashed from "Down", the same name the test later sets with
            // SetBool, so the condition reads that bool.
            Set(leverDown, "m_animParameterID", Animator.StringToHash("Down"));
            var conditional = Make<ConditionalEventWrapper>("IfLeverDown");
            Set(conditional, "m_conditions", new List<EventCondition> { leverDown });
            Set(conditional, "m_operator", ConditionalEvent.Operator.And);
            Set(conditional, "m_events", new List<TriggerEvent> { timed });

            var gate = Make<LogicGateANDEvent>("Gate");
            gate.handlers = new List<TriggerEvent> { conditional };
            Volume("PlateA", new Vector3(0, 0, 0), gate);
            Volume("PlateB", new Vector3(10, 0, 0), gate);

            // The walker starts 50 units above both plates, so it stands in neither volume.
            var hero = Walker(new Vector3(0, 50, 0));
            Run(2);

            // One input is not enough: the gate waits for both volumes it listens to.
            lever.SetBool("Down", true);
            hero.transform.position = new Vector3(0, 0, 0);
            Run(120);
            Assert.False(door.activeSelf);

            // Both inputs in, but the lever is up: the condition holds the door.
            lever.SetBool("Down", false);
            hero.transform.position = new Vector3(10, 0, 0);
            Run(120);
            Assert.False(door.activeSelf);

            // The walker leaves plate B and comes back with the lever down, so plate B is entered
            // again while the condition holds.
            lever.SetBool("Down", true);
            hero.transform.position = new Vector3(0, 50, 0);
            Run(2);
            hero.transform.position = new Vector3(10, 0, 0);
            Run(30);
            // After 30 runs the 1 second delay has not yet ended, and after 45 more it has, so the
            // door is shut at the first check and open at the second.
            Assert.False(door.activeSelf);
            Run(45);
            Assert.True(door.activeSelf);
        }
    }
}
