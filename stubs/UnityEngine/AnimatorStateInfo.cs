// Stand-in for the Unity engine: UnityEngine.AnimatorStateInfo.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_Name;
        internal float m_NormalizedTime;
        internal float m_Length;

        public int fullPathHash
        {
            get { return m_FullPath; }
        }

        public int shortNameHash
        {
            get { return m_Name; }
        }

        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }

        public float length
        {
            get { return m_Length; }
        }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }
    }
}
