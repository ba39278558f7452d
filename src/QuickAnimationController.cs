using System.Collections.Generic;
using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// Runs the quick animations of one game object one at a time. A play request that arrives
	/// while another animation runs waits in a queue and starts when the running one stops, unless
	/// the request overrides the queue.
	/// </summary>
	public class QuickAnimationController : MonoBehaviour
	{
		private struct PlayRequest
		{
			public QuickAnimationEvent animation;
			public QuickAnimationEvent.TinyTweenScaleEnum tweenFunction;
			public bool reverse;
		}

		private Queue<PlayRequest> m_queue = new Queue<PlayRequest>();

		private QuickAnimationEvent m_current = null;

		private bool Busy
		{
			// An animation that was force stopped or destroyed without telling the controller no
			// longer holds the queue.
			get { return m_current != null && m_current.IsRunning(); }
		}

		public void RequestPlay(QuickAnimationEvent animation, QuickAnimationEvent.TinyTweenScaleEnum tweenFunction, bool reverse, bool overrideQueue)
		{
			PlayRequest request = new PlayRequest();
			request.animation = animation;
			request.tweenFunction = tweenFunction;
			request.reverse = reverse;

			if (overrideQueue)
			{
				// Drops every waiting request and cuts the running animation short to its end pose.
				m_queue.Clear();

				if (Busy && m_current != animation)
				{
					m_current.ForceStop();
				}

				Play(request);
			}
			else if (!Busy)
			{
				Play(request);
			}
			else
			{
				m_queue.Enqueue(request);
			}
		}

		/// <summary>
		/// Called by an animation when it finishes; the next queued request, if any, starts.
		/// </summary>
		public void Stop(QuickAnimationEvent animation)
		{
			if (m_current != animation)
			{
				return;
			}

			m_current = null;

			// A queued animation whose object went inactive does not start, so the next one is
			// tried.
			while (m_current == null && m_queue.Count > 0)
			{
				Play(m_queue.Dequeue());
			}
		}

		private void Play(PlayRequest request)
		{
			if (request.animation == null)
			{
				m_current = null;
				return;
			}

			request.animation.Play(request.reverse, request.tweenFunction);

			m_current = request.animation.IsRunning() ? request.animation : null;
		}
	}
}
