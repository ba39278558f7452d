/*
 * Base class for snapshots of Animator parameters. The explicit interface methods bind an animator
 * and a parameter once; after that, Store reads the parameter into m_value through the subclass's
 * Serialize, and Restore writes it back through Deserialize.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public abstract class AnimatorParameterType<T> : IAnimatorParameterType
    {
        private Animator m_animator;

        private AnimatorControllerParameter m_parameter;

        /// <summary>
        /// Holds the last stored value; before the first Store it is default(T), and that is what
        /// Restore would write.
        /// </summary>
        protected T m_value;


        //---------------------------------------------
        public abstract void Serialize(ref Animator animator, int parameterHash);

        public abstract void Deserialize(ref Animator animator, int parameterHash);
        //---------------------------------------------
        void IAnimatorParameterType.Initialize(Animator animator, AnimatorControllerParameter parameter)
        {
             m_animator = animator;
             m_parameter = parameter;
        }
        //---------------------------------------------
        void IAnimatorParameterType.Store()
        {
             Serialize(ref m_animator, m_parameter.nameHash);
        }
        //---------------------------------------------
        void IAnimatorParameterType.Restore()
        {
             Deserialize(ref m_animator, m_parameter.nameHash);
        }
    }
}
