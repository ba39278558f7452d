// Stand-in for the Fabric audio middleware: one event post (or parameter set) recorded by the stand-in EventManager.
using UnityEngine;

namespace Fabric
{
    /// <summary>
    /// Formats a recorded post as action, name or &lt;unknown&gt;, id, parameter and parent.
    /// </summary>
    public class PostedEvent
    {
        public int EventId;
        public string EventName;
        public EventAction Action;
        public object Parameter;
        public string ParameterName;
        public GameObject Parent;
        public int Frame;

        public override string ToString()
        {
            string text = Action + " " + (EventName ?? "<unknown>") + " (" + EventId + ")";
            if (ParameterName != null)
            {
                text += " " + ParameterName + "=" + Parameter;
            }
            else if (Parameter != null)
            {
                text += " [" + Parameter + "]";
            }
            if (Parent != null)
            {
                text += " on " + Parent.name;
            }
            return text;
        }
    }
}
