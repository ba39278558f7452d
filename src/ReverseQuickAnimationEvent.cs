/*
 * When triggered, asks the referenced QuickAnimationEvent to play backward through its
 * RequestPlay, so that animation's controller still schedules it, using either the animation's own
 * tween function or the override set here.
 */
using UnityEngine;
namespace Sellaren
{
	public class ReverseQuickAnimationEvent : EventTriggerBase
	{
		[SerializeField]
		private QuickAnimationEvent m_quickAnimation;

		[SerializeField]
		private bool m_overrideTween;

		[SerializeField]
		private QuickAnimationEvent.TinyTweenScaleEnum m_overrideTweenFunction;

		public override void Trigger(Collider collider, GameObject sender)
		{
			if ( CanTrigger( collider ) )
			{
				if ( m_overrideTween )
				{
					m_quickAnimation.RequestPlay( collider, m_overrideTweenFunction, true );
				}
				else
				{
                    m_quickAnimation.RequestPlay( collider, m_quickAnimation.tweenFunction, true );
				}
			}
		}
	}
}
