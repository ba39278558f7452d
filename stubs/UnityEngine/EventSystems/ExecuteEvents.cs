// Stand-in for the Unity engine: UnityEngine.EventSystems.ExecuteEvents (calls a handler interface on a GameObject).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        private static readonly EventFunction<ISelectHandler> s_SelectHandler = (handler, eventData) => handler.OnSelect(eventData);
        private static readonly EventFunction<IDeselectHandler> s_DeselectHandler = (handler, eventData) => handler.OnDeselect(eventData);

        internal static EventFunction<ISelectHandler> selectHandler
        {
            get { return s_SelectHandler; }
        }

        internal static EventFunction<IDeselectHandler> deselectHandler
        {
            get { return s_DeselectHandler; }
        }

        // Calls the function on every active and enabled component of the object that implements T.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            List<T> handlers = new List<T>();
            foreach (Component component in target.GetComponents<Component>())
            {
                if (!(component is T))
                {
                    continue;
                }
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                handlers.Add((T)(object)component);
            }
            foreach (T handler in handlers)
            {
                // Unity catches and logs an exception thrown by each handler and goes on to the
                // next one; in this stub the exception stops the loop and reaches the caller.
                functor(handler, eventData);
            }
            return handlers.Count > 0;
        }
    }
}
