// Stand-in for the Unity engine: UnityEngine.SceneManagement.Scene (a handle to a scene the SceneManager keeps).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public string name
        {
            get { return SceneManager.NameOf(m_Handle); }
        }
    }
}
