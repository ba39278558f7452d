using UnityEngine;
using Sellaren;

namespace Sellaren
{
	public class AnimatorEvent : EventTriggerBase
	{
		// return the duration of the animation
		public float duration
		{
			get
			{
				Animator animator = GetComponent<Animator>();
				// Length of the current state on layer 0, not of any particular clip.
				float duration = animator.GetCurrentAnimatorStateInfo( 0 ).length;
				return duration;
			}
		}

		public void PreviewAnimation( float time )
		{
			Animator animator = GetComponent<Animator>();
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo( 0 );

			// The time is relative, for example 0.5f = half way of the
			// animation, so we have to deduce the correct time in seconds.
			float animationTime = time * info.length;

			// Set the time inside the animator
			animator.Play(0, 0, time);
			// Stops playback so the previewed pose is not advanced afterwards.
			animator.StopPlayback();

			// Also update the clip manually
			AnimatorClipInfo[] clipInfos = animator.GetCurrentAnimatorClipInfo(0);
			if ( clipInfos.Length > 0 )
			{
				AnimatorClipInfo clipInfo = clipInfos[0];
				// Sampling the first clip directly applies the pose even when the animator is not
				// updating, such as in the editor.
				clipInfo.clip.SampleAnimation( this.gameObject, animationTime );
			}
		}

		public override void Trigger( Collider collider, GameObject sender )
		{
			if ( CanTrigger( collider ) )
			{
				Animator animator = GetComponent<Animator>();
				// Restarts the state at index 0 on the default layer.
				animator.Play(0, 0, 0f);
			}
		}
	}
}
