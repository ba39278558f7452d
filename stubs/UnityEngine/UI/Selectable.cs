// Stand-in for the Unity engine: UnityEngine.UI.Selectable (Select makes it the event system's selection).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private bool m_Interactable = true;

        public Navigation navigation
        {
            get { return m_Navigation; }
            set { m_Navigation = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.alreadySelecting)
            {
                return;
            }
            system.SetSelectedGameObject(gameObject);
        }
    }
}
