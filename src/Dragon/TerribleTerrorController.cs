/*
 * Drives a creature's animator through caged, free-idle and free states, and lets players interact
 * with it while it idles free. SetState turns the requested and current state into an integer
 * animator parameter and, for some moves, a direct jump to an animator state. OnEnable reapplies
 * the stored state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class TerribleTerrorController : MonoBehaviour, IInteractable
	{
		public enum TerrorState
		{
			IdleCaged,
			IdleFree,
			Free
		}
#region Vars
		[SerializeField] private Animator						m_animator;
		[SerializeField] private TerrorState					m_state;
		[SerializeField] private bool							m_interactable = false;
		[SerializeField] [HideInInspector] private List<TimedEvent.TimedTrigger> 	m_onInteractedEvents;
		
		private int								m_animFreeIdleHash = Animator.StringToHash("Base Layer.Idle Free");
		private int								m_animHiddenHash = Animator.StringToHash("Base Layer.Hidden");
		private int								m_animTerrorStateHash = Animator.StringToHash("TerrorState");
#endregion // Vars
#region IInteractable
		public bool CanInteractWith(ExplorationCharacterType playerType)
		{
			return (m_interactable && m_state == TerrorState.IdleFree);
		}
		
		public void OnInteract(ExplorationCharacterType playerType)
		{
			// The timed triggers get the game object of the exploration player matching the
			// interacting type.
			Singleton<EventManager>.Instance.CallTimedTriggers(m_onInteractedEvents, DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(playerType).gameObject, null);
		}
		
		public Vector3 GetInteractionDirection(Transform playerTransform)
		{
			return transform.position - playerTransform.position;
		}
#endregion // IInteractable
#region Monobheaviour
		public void OnEnable()
		{
			SetState(m_state);
		}
#endregion // Monobheaviour
#region Methods
		public void SetState(TerrorState state)
		{
			int hash = 0;
			int value = -1;
			// IdleFree sets 1 from IdleCaged and 3 from Free; from IdleFree it sets 1 and jumps
			// straight to Idle Free. Free sets 2 and jumps to Hidden unless it comes from
			// IdleFree.
			switch(state)
			{
			case TerrorState.IdleCaged:
				value = 0;
				break;
			case TerrorState.IdleFree:
				if(m_state == TerrorState.IdleCaged)
				{
					value = 1;
				}
				else if(m_state == TerrorState.Free)
				{
					value = 3;
				}
				else
				{
					value = 1;
					hash = m_animFreeIdleHash;
				}
				break;
			case TerrorState.Free:
				value = 2;
				if(m_state != TerrorState.IdleFree)
					hash = m_animHiddenHash;
				break;
			}
			m_state = state;
			SetState(value, hash);
		}

		private void SetState(int value, int hash)
		{
			// A value of -1 leaves the parameter alone, and a hash of 0 skips the jump.
			if (value != -1)
				m_animator.SetInteger(m_animTerrorStateHash, value);
			if (hash != 0)
				m_animator.Play(hash, 0);
		}
#endregion // Methods
	}
}
