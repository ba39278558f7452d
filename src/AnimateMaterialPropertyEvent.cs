/*
 * Trigger event that starts the assigned AnimateMaterialProperty each time it fires, and ignores
 * the collider and the sender.
 */
using UnityEngine;

namespace Sellaren
{
    public class AnimateMaterialPropertyEvent : TriggerEvent
    {
        [SerializeField] AnimateMaterialProperty m_target;

        public override void Trigger(Collider collider, GameObject sender)
        {
            m_target.Animate();
        }
    }
}
