using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Triggers a full region transition.
	/// </summary>
	public class TriggerRegionTransitionEvent : TriggerTransitionEvent
	{
		static CinemachineBlendDefinition s_cutToPlayerCam = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.Cut, 0f);

		[SerializeField]
		bool m_autoTraversal = true;

		Vector3 m_direction;
		TriggerRegionLinkEvent m_originAnchor;
		TriggerRegionLinkEvent m_destinationAnchor;
		bool m_validTransition;

		protected override void Awake()
		{
			base.Awake();

			// Ignore if this is an linker-independent.
			m_originAnchor = GetComponent<TriggerRegionLinkEvent>();
			// A transition is valid only when this object has a link anchor with a baked link;
			// otherwise StartTransition yields nothing.
			m_validTransition = (m_originAnchor != null && m_originAnchor.Link != null);

			if (m_originAnchor != null && m_originAnchor.Link != null)
			{
				// The destination is whichever end of the link is not this anchor.
				m_destinationAnchor = (m_originAnchor.Link.AnchorA == m_originAnchor) ? m_originAnchor.Link.AnchorB : m_originAnchor.Link.AnchorA;
			}
		}

		protected override IEnumerator StartTransition()
		{
			if (m_validTransition)
			{
				// Let the leader head to the exit.
				if (m_autoTraversal)
				{
					// The leader walks to the exit straight away; idle subscription is added below
					// so every transition also moves both characters on arrival.
					DragonGlobalAccessor.DragonGame.SetCharacterDestination(0f, ExplorationCharacterRole.Leader, m_originAnchor.ExitDestination, AIMovement.State.LeavingRegion);
				}
				TransitionLibrary.OnTransitionIdle += OnTransitionIdle;

				return base.StartTransition();
			}

			// No transition runs, so the handlers the base class subscribed are removed again, and
			// an empty enumerator is returned so the base class can still hand it to StartCoroutine.
			TransitionLibrary.OnTransitionShouldStart -= OnTransitionShouldStart;
			TransitionLibrary.OnTransitionShouldIdle -= OnTransitionShouldIdle;
			TransitionLibrary.OnTransitionShouldFinish -= OnTransitionShouldFinish;
			TransitionLibrary.OnTransitionFinished -= OnTransitionFinished;
			return EmptyTransition();
		}

		private IEnumerator EmptyTransition()
		{
			yield break;
		}

		protected override void OnTransitionShouldIdle(TransitionProfile profile)
		{
			DragonGlobalAccessor.DragonCameraController.ResetExplorationCamera();

			// Call the base method.
			base.OnTransitionShouldIdle(profile);
		}

		/// <summary>
		/// One-shot handler; it removes itself before moving characters so a later transition does
		/// not reuse this anchor.
		/// </summary>
		private void OnTransitionIdle(TransitionProfile profile)
		{
			// Unsubscribe.
			TransitionLibrary.OnTransitionIdle -= OnTransitionIdle;
			// Leader will head to destination, ignore input.
			DragonGlobalAccessor.DragonInputManager.canSwitchPlayer = false;
			DragonGame dg = DragonGlobalAccessor.DragonGame;
            dg.SetCharacterDestination(0f, ExplorationCharacterRole.Leader, m_destinationAnchor.LeaderSpawn, AIMovement.State.LeavingRegion);
			// The follower starts one second after the leader, and only its arrival restores
			// player switching.
			dg.SetCharacterDestination(1f, ExplorationCharacterRole.Follower, m_destinationAnchor.FollowerSpawn, AIMovement.State.LeavingRegion, OnFollowerReachedDestination);

			// Allow the next region to load.
			m_destinationAnchor.SetRegionTriggerEnabled(false);
            dg.SetCurrentRegionLinkEvent(m_destinationAnchor);
			// A zero-length cut snaps to the player camera instead of blending across the region
			// jump.
			DragonCameraEvents.TransitionToPlayerCamera(s_cutToPlayerCam);
		}

		private void OnFollowerReachedDestination(YieldableEvent instance)
		{
			// Reinstate input.
			DragonGlobalAccessor.DragonInputManager.canSwitchPlayer = true;
		}
	}
}
