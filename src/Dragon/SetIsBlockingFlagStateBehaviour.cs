/*
 * Starts or ends blocking on the combat handler when the state is entered, depending on
 * m_valueOnEnter. A Fabric sound event plays with each change, posted on the animator's
 * GameObject. The event names from the inspector are turned into IDs once in Awake, so state entry
 * only posts by ID.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class SetIsBlockingFlagStateBehaviour : CombatStateBehaviour
	{
		[SerializeField]
		private bool m_valueOnEnter;

		[SerializeField]
		private string m_sfxEnterEvent;

		[SerializeField]
		private string m_sfxExitEvent;

		protected bool m_hasEnterAudioEvent;
		protected bool m_hasExitAudioEvent;

		protected int m_sfxEnterEventID;
		protected int m_sfxExitEventID;

		protected virtual void Awake()
		{
			// An empty or null name leaves its has-flag false and its ID unset.
			m_hasEnterAudioEvent = !string.IsNullOrEmpty(m_sfxEnterEvent);
			m_hasExitAudioEvent = !string.IsNullOrEmpty(m_sfxExitEvent);

			if (m_hasEnterAudioEvent)
			{
				m_sfxEnterEventID = Fabric.EventManager.GetIDFromEventName(m_sfxEnterEvent);
			}

			if (m_hasExitAudioEvent)
			{
				m_sfxExitEventID = Fabric.EventManager.GetIDFromEventName(m_sfxExitEvent);
			}
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(combatHandler != null)
			{
				if (m_valueOnEnter)
				{
					// The sound and BeginBlocking run only when blocking actually starts.
					// Re-entering while already blocking plays nothing.
					if(!combatHandler.IsBlocking)
					{
						// The sound is posted before the handler's state changes.
						Fabric.EventManager.Instance.PostEvent(m_sfxEnterEventID, Fabric.EventAction.PlaySound, null, animator.gameObject);
						combatHandler.BeginBlocking();
					}
				}
				else
				{
					if(combatHandler.IsBlocking)
					{
						Fabric.EventManager.Instance.PostEvent(m_sfxExitEventID, Fabric.EventAction.PlaySound, null, animator.gameObject);
						combatHandler.EndBlocking();
					}
				}
			}
		}
	}
}
