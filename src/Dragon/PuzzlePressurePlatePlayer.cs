/*
 * Pressure plate held down by players standing on it. Each registered player is told it is on a
 * puzzle trigger, and the plate is pressed while any player is registered. Entering a transition
 * idle, or disabling, releases every player and clears the plate.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
	public class PuzzlePressurePlatePlayer : PuzzlePressurePlate<Player>
	{
		protected override void Awake()
		{
			base.Awake();
			m_objects = new List<Player>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			TransitionLibrary.OnTransitionShouldIdle += new TransitionLibrary.OnTransitionStatusEvent(ResetState);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			ResetState(null);
		}

		protected override bool VerifyTriggerObject(GameObject instanceObject, ref Player instance)
		{
			instance = instanceObject.GetComponent<Player>();
			// Accepts only the current exploration player, or one already registered so it can
			// still be removed after control switches.
			return (instance != null && (DragonGlobalAccessor.DragonGame.IsCurrentExplorationPlayer(instanceObject) || m_objects.Contains(instance)));
		}

		protected override void RegisterObject(Player instance)
		{
			if (!m_objects.Contains(instance))
			{
				m_objects.Add(instance);
				instance.SetOnPuzzleTrigger(true, false);
				Evaluate();
			}
		}
		protected override void DeregisterObject(Player instance)
		{
			if (m_objects.Contains(instance))
			{
				m_objects.Remove(instance);
				instance.SetOnPuzzleTrigger(false, true);
				Evaluate();
			}
		}

		private void Evaluate()
		{
			SetState(m_objects.Count > 0);
		}

		private void ResetState(TransitionProfile profile)
		{
			// Unsubscribes itself, so it runs at most once per OnEnable subscription.
			TransitionLibrary.OnTransitionShouldIdle -= new TransitionLibrary.OnTransitionStatusEvent(ResetState);
			for (int i = 0; i < m_objects.Count; i++)
			{
				if (m_objects[i] != null)
					m_objects[i].SetOnPuzzleTrigger(false, true);
			}
			m_objects.Clear();
			Evaluate();
		}
	}
}
