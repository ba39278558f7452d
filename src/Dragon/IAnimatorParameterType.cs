using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// One animator parameter whose value can be stored and later restored.
    /// </summary>
    public interface IAnimatorParameterType
    {
        void Initialize(Animator animator, AnimatorControllerParameter parameter);
        void Store();
        void Restore();
    }
}
