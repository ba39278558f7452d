// Stand-in for the Unity engine: UnityEngine.Behaviour (enabled state).
namespace UnityEngine
{
    public partial class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (!m_Destroyed && (object)m_GameObject != null)
                    RefreshState();
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && !m_Destroyed && (object)m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }
}
