// Stand-in for the Unity engine: UnityEngine.Component.

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return (object)m_GameObject == null ? null : m_GameObject.transform; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        internal override string GetName()
        {
            return (object)m_GameObject == null ? base.GetName() : m_GameObject.name;
        }

        internal override void SetName(string value)
        {
            if ((object)m_GameObject == null)
                base.SetName(value);
            else
                m_GameObject.name = value;
        }

        public bool CompareTag(string tag)
        {
            return m_GameObject.CompareTag(tag);
        }

        // Called when the component is added to an active object, and whenever its object's active
        // state or its own enabled state changes; MonoBehaviour sends Awake/OnEnable/OnDisable here.
        internal virtual void RefreshState()
        {
        }

        // Called once when the component is destroyed, after OnDisable/OnDestroy.
        internal virtual void OnEngineDestroy()
        {
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        public void SendMessage(string methodName)
        {
            m_GameObject.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            m_GameObject.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }
    }
}
