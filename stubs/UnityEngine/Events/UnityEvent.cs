// Stand-in for the Unity engine: UnityEngine.Events.UnityEvent (the inspector's listeners are not set up here, so it calls none).
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        public void Invoke()
        {
        }
    }
}
