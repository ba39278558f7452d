using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Standard event for triggering a transition sequence
	/// </summary>
	public class TriggerTransitionEvent : ConditionalEvent
	{
		[SerializeField]
		TransitionProfile m_profile;

		[SerializeField]
		bool m_suppressRegionFunctionality;

		[SerializeField, FormerlySerializedAs("m_transitionDelay")]
		float m_startTransitionDelay = 0.5f;

		[SerializeField]
		float m_endTransitionDelay;

		// Properties
		public TransitionProfile Profile
		{
			get
			{
				return m_profile;
			}

			set
			{
				m_profile = value;
			}
		}

		// Handlers
		public List<TriggerEvent> startHandlers = new List<TriggerEvent>();
		public List<TriggerEvent> idleHandlers = new List<TriggerEvent>();
		public List<TriggerEvent> endHandlers = new List<TriggerEvent>();

		public override void TriggerEvent(Collider collider, GameObject sender)
		{
            // Only the currently controlled character, or a null collider, starts the transition;
            // a non-player collider also counts as staying.
            bool staysInSameScene = (collider == null);  // A null collider is allowed for transitions without a scene load.

            if (collider != null)
			{
				Player player = collider.GetComponent<Player>();

				if (player != null)
				{
					staysInSameScene = (player.CharacterType == DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType);
				}
			}

			// Each handler below unsubscribes itself after one call, so every trigger subscribes
			// afresh.
			if (staysInSameScene)
			{
				// Subscribe transition handlers.
				TransitionLibrary.OnTransitionShouldStart += OnTransitionShouldStart;
				TransitionLibrary.OnTransitionShouldIdle += OnTransitionShouldIdle;
				TransitionLibrary.OnTransitionShouldFinish += OnTransitionShouldFinish;
				TransitionLibrary.OnTransitionFinished += OnTransitionFinished;

				// Add default profile if none is provided.
				if (m_profile == null || string.IsNullOrEmpty(m_profile.Identifier))
				{
					// Falls back to the first library profile when none or an unnamed one is set.
					m_profile = TransitionLibrary.GetProfileAtIndex(0);
				}

				// Allow for an initial delay - this may enable us to sync the boulder destruction sound with the visual piece!
				StartCoroutine(StartTransition());
			}
		}

		/// <summary>
		/// Input stays disabled until OnTransitionFinished; a transition that never finishes leaves
		/// it off.
		/// </summary>
		protected virtual IEnumerator StartTransition()
		{
			DragonGlobalAccessor.DragonInputManager.DisableInput();
			DragonGlobalAccessor.DragonGame.OnTransitionStart(m_suppressRegionFunctionality);

			// Real time, so the 0.5 second default delay also elapses while game time is paused or
			// scaled.
			yield return new WaitForSecondsRealtime(m_startTransitionDelay);

			// Invoke the transition.
			TransitionLibrary.StartTransition(TransitionLibrary.GetProfileFromIdentifier(m_profile.Identifier), LoadingScreenType.FRONTEND);
        }

		protected virtual void OnTransitionShouldStart(TransitionProfile profile)
		{
			// Unsubscribe.
			TransitionLibrary.OnTransitionShouldStart -= OnTransitionShouldStart;

			// Call handlers.
			Singleton<EventManager>.Instance.CallTriggers(0f, startHandlers, null, gameObject);
		}

		protected virtual void OnTransitionShouldIdle(TransitionProfile profile)
		{
			// Unsubscribe.
			TransitionLibrary.OnTransitionShouldIdle -= OnTransitionShouldIdle;

			// Call handlers.
			Singleton<EventManager>.Instance.CallTriggers(0f, idleHandlers, null, gameObject);

			// Finish transition.
			if (m_endTransitionDelay <= 0)
			{
				TransitionLibrary.FinishTransition(profile);
			}
			else
			{
				TransitionLibrary.FinishTransitionDelayed(profile, m_endTransitionDelay);
			}
		}

		protected virtual void OnTransitionShouldFinish(TransitionProfile profile)
		{
			// Unsubscribe.
			TransitionLibrary.OnTransitionShouldFinish -= OnTransitionShouldFinish;

			// Call handlers.
			Singleton<EventManager>.Instance.CallTriggers(0f, endHandlers, null, gameObject);
		}

		protected virtual void OnTransitionFinished(TransitionProfile profile)
		{
			// Unsubscribe.
			TransitionLibrary.OnTransitionFinished -= OnTransitionFinished;

			// Re-instate input.
			DragonGlobalAccessor.DragonInputManager.EnableInput();

			// Suppress: for transitions that don't 'exit' out of the explore game.
			if (!m_suppressRegionFunctionality)
			{
				DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer().EndRegionTransition();
				DragonGlobalAccessor.DragonGame.GetNonCurrentExplorationPlayer().EndRegionTransition();
			}
        }
	}
}
