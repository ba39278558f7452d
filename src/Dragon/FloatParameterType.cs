/*
 * Snapshot for float Animator parameters: Serialize reads the value with GetFloat and Deserialize
 * writes it back with SetFloat.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class FloatParameterType : AnimatorParameterType<float>
    {
        public override void Serialize(ref Animator animator, int parameterHash)
        {
            m_value = animator.GetFloat(parameterHash);
        }

        public override void Deserialize(ref Animator animator, int parameterHash)
        {
            animator.SetFloat(parameterHash, m_value);
        }
    }
}
