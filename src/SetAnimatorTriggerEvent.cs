/*
 * Sets the named trigger parameter on this object's Animator each time the event fires.
 */
using UnityEngine;

namespace Sellaren
{
    [RequireComponent( typeof( Animator ) )]
    public class SetAnimatorTriggerEvent : TriggerEvent
    {
        public string triggerName;

        Animator m_animator;

        protected override void Awake()
        {
            base.Awake();

            m_animator = GetComponent<Animator>();
        }

        public override void Trigger( Collider collider, GameObject sender )
        {
            // The Animator is looked up once in Awake; if none was found, triggering does nothing.
            if ( m_animator != null )
            {
                m_animator.SetTrigger(triggerName);
            }
        }
    }
}
