using UnityEngine;
using System.Collections.Generic;

namespace Sellaren
{
    /// <summary>
    /// A timed event trigger that can respond to the state of a puzzle.
    /// </summary>
    public class TimedPuzzleEventTrigger : TimedEventTriggerBase
    {
        /// <summary>
        /// Hidden from the inspector, so these lists are edited through a custom editor.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public List<TimedEvent.TimedTrigger> puzzleCompletedEvents = new List<TimedEvent.TimedTrigger>();

        [HideInInspector]
        [SerializeField]
        public List<TimedEvent.TimedTrigger> puzzleUncompletedEvents = new List<TimedEvent.TimedTrigger>();

        protected override void Start()
        {
            // Init all of the events.
            base.Start();

            // Each handler registers this object and does the firing, which is why Trigger is
            // empty.
            RegisterHandlers(ref puzzleCompletedEvents);
            RegisterHandlers(ref puzzleUncompletedEvents);
        }

        public override void Trigger(Collider collider, GameObject sender)
        {
            // nothing to do here...events will do the triggering.
        }

        private void RegisterHandlers(ref List<TimedEvent.TimedTrigger> events)
        {
            // Entries without a handler are skipped.
            for (int i = 0, count = events.Count; i < count; ++i)
            {
                if (events[i].handler != null)
                {
                    events[i].handler.RegisterEventTrigger(gameObject);
                }
            }
        }
    }
}
