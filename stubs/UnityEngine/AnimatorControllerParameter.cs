// Stand-in for the Unity engine: UnityEngine.AnimatorControllerParameter.
namespace UnityEngine
{
    public class AnimatorControllerParameter
    {
        internal string m_Name = string.Empty;
        internal AnimatorControllerParameterType m_Type;

        /// <summary>
        /// Read-only here; Unity's property can also be set.
        /// </summary>
        public string name
        {
            get { return m_Name; }
        }

        public int nameHash
        {
            get { return Animator.StringToHash(m_Name); }
        }

        public AnimatorControllerParameterType type
        {
            get { return m_Type; }
        }
    }
}
