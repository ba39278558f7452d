// Stand-in for the Unity engine: UnityEngine.EventSystems.EventSystem (holds the selected object).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        public static EventSystem current
        {
            get { return s_Systems.Count > 0 ? s_Systems[0] : null; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        // True while a selection change is sending its messages; Selectable.Select waits for it, as in Unity.
        internal bool alreadySelecting
        {
            get { return m_SelectionGuard; }
        }

        // Sends OnDeselect to the object that had the selection and OnSelect to the new one.
        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            if (selected == m_CurrentSelected)
            {
                m_SelectionGuard = false;
                return;
            }
            BaseEventData eventData = new BaseEventData(this);
            ExecuteEvents.Execute(m_CurrentSelected, eventData, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, eventData, ExecuteEvents.selectHandler);
            m_SelectionGuard = false;
        }

        protected virtual void OnEnable()
        {
            s_Systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_Systems.Remove(this);
        }

        internal static void ClearAll()
        {
            s_Systems.Clear();
        }
    }
}
