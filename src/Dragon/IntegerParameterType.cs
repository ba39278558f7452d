/*
 * Snapshot for int Animator parameters: Serialize reads the value with GetInteger and Deserialize
 * writes it back with SetInteger.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class IntegerParameterType : AnimatorParameterType<int>
    {
        public override void Serialize(ref Animator animator, int parameterHash)
        {
            m_value = animator.GetInteger(parameterHash);
        }

        public override void Deserialize(ref Animator animator, int parameterHash)
        {
            animator.SetInteger(parameterHash, m_value);
        }
    }
}
