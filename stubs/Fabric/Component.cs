// Stand-in for the Fabric audio middleware: Fabric.Component, a node of the audio hierarchy that plays when its event is posted. Nothing is heard; it is active from PlaySound to StopSound.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    public class Component : MonoBehaviour
    {
        private static readonly List<Component> s_components = new List<Component>();

        [SerializeField]
        private string m_eventName;

        private bool m_isPlaying;

        public bool IsComponentActive()
        {
            return m_isPlaying;
        }

        public void SetPitch(float pitch)
        {
        }

        internal static void RouteEvent(string eventName, EventAction eventAction)
        {
            for (int i = 0; i < s_components.Count; i++)
            {
                Component component = s_components[i];
                if (component.m_eventName != eventName)
                {
                    continue;
                }
                if (eventAction == EventAction.PlaySound)
                {
                    component.m_isPlaying = true;
                }
                else if (eventAction == EventAction.StopSound)
                {
                    component.m_isPlaying = false;
                }
            }
        }

        private void OnEnable()
        {
            if (!s_components.Contains(this))
            {
                s_components.Add(this);
            }
        }

        private void OnDisable()
        {
            s_components.Remove(this);
            m_isPlaying = false;
        }
    }
}
