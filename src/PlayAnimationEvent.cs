/*
 * Plays the assigned Animation's clip forward, or backward when m_reverse is set.
 */
using UnityEngine;

namespace Sellaren
{
	public class PlayAnimationEvent : TriggerEvent
	{
		[SerializeField]
		private Animation m_animation;

		[SerializeField]
		private bool m_reverse;


		public override void Trigger( Collider collider, GameObject sender )
		{
			m_animation.clip.legacy = true;

			AnimationState state = m_animation[m_animation.clip.name];
			// A reversed clip still at time zero starts from its end, so it has frames to run back
			// over.
			if ( m_reverse && state.time == 0.0f )
			{
				state.time = state.length;
			}

			state.speed = ( m_reverse ? (-1) : 1 );
			m_animation.Play();
		}
	}
}
