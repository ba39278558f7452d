/*
 * Snapshot for bool and trigger Animator parameters: Serialize reads the value with GetBool and
 * Deserialize writes it back with SetBool.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class BoolParameterType : AnimatorParameterType<bool>
    {
        public override void Serialize(ref Animator animator, int parameterHash)
        {
            m_value = animator.GetBool(parameterHash);
        }

        public override void Deserialize(ref Animator animator, int parameterHash)
        {
            animator.SetBool(parameterHash, m_value);
        }
    }
}
