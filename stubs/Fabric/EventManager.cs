// Stand-in for the Fabric audio middleware: Fabric.EventManager. Nothing is heard: every post is recorded in PostedEvents and logged, and routed to listening Fabric components.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    public class EventManager
    {
        private static readonly EventManager s_instance = new EventManager();
        private static readonly Dictionary<int, string> s_eventNames = new Dictionary<int, string>();

        /// <summary>Everything the game sent to Fabric, oldest first. Tests read and clear it.</summary>
        public static readonly List<PostedEvent> PostedEvents = new List<PostedEvent>();

        public static EventManager Instance
        {
            get { return s_instance; }
        }

        public static bool IsInitialised()
        {
            return FabricManager.IsInitialised();
        }

        /// <summary>
        /// Stable id for an event name (32-bit FNV-1a, positive, never 0), the same in every run.
        /// An empty name gives 0, which names no event.
        /// </summary>
        public static int GetIDFromEventName(string eventName)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                return 0;
            }

            uint hash = 2166136261;
            for (int i = 0; i < eventName.Length; i++)
            {
                hash ^= eventName[i];
                hash *= 16777619;
            }

            int id = (int)(hash & 0x7FFFFFFF);
            if (id == 0)
            {
                id = 1;
            }

            s_eventNames[id] = eventName;
            return id;
        }

        /// <summary>The name an id was made from, or null for an id no name has produced.</summary>
        public static string GetEventNameFromID(int eventID)
        {
            string name;
            return s_eventNames.TryGetValue(eventID, out name) ? name : null;
        }

        public bool PostEvent(string eventName, EventAction eventAction)
        {
            return PostEvent(eventName, eventAction, null, null);
        }

        public bool PostEvent(string eventName, EventAction eventAction, GameObject parentGameObject)
        {
            return PostEvent(eventName, eventAction, null, parentGameObject);
        }

        public bool PostEvent(string eventName, EventAction eventAction, object parameter, GameObject parentGameObject)
        {
            return Post(GetIDFromEventName(eventName), eventName, eventAction, null, parameter, parentGameObject);
        }

        public bool PostEvent(int eventID)
        {
            return PostEvent(eventID, EventAction.PlaySound, null, null);
        }

        public bool PostEvent(int eventID, EventAction eventAction)
        {
            return PostEvent(eventID, eventAction, null, null);
        }

        public bool PostEvent(int eventID, EventAction eventAction, GameObject parentGameObject)
        {
            return PostEvent(eventID, eventAction, null, parentGameObject);
        }

        public bool PostEvent(int eventID, EventAction eventAction, object parameter)
        {
            return PostEvent(eventID, eventAction, parameter, null);
        }

        public bool PostEvent(int eventID, EventAction eventAction, object parameter, GameObject parentGameObject)
        {
            return Post(eventID, GetEventNameFromID(eventID), eventAction, null, parameter, parentGameObject);
        }

        public bool SetParameter(string eventName, string parameterName, float value, GameObject parentGameObject)
        {
            return Post(GetIDFromEventName(eventName), eventName, EventAction.SetParameter, parameterName, value, parentGameObject);
        }

        public bool SetParameter(int eventID, string parameterName, float value, GameObject parentGameObject)
        {
            return Post(eventID, GetEventNameFromID(eventID), EventAction.SetParameter, parameterName, value, parentGameObject);
        }

        /// <summary>
        /// Records and logs the post. Returns false, like Fabric for an unknown event, when the id
        /// comes from no event name (0 included); the post is still recorded.
        /// </summary>
        private bool Post(int eventID, string eventName, EventAction eventAction, string parameterName, object parameter, GameObject parentGameObject)
        {
            PostedEvent posted = new PostedEvent();
            posted.EventId = eventID;
            posted.EventName = eventName;
            posted.Action = eventAction;
            posted.ParameterName = parameterName;
            posted.Parameter = parameter;
            posted.Parent = parentGameObject;
            posted.Frame = Time.frameCount;
            PostedEvents.Add(posted);

            if (eventName == null)
            {
                Debug.LogWarning("[Fabric] " + posted + ": no event has this id");
                return false;
            }

            Debug.Log("[Fabric] " + posted);
            Component.RouteEvent(eventName, eventAction);
            return true;
        }
    }
}
