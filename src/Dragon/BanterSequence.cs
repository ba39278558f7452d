/*
 * Holds an authored, serialized list of banter actions and replays it as a queue.
 * InitializeSequence copies the list into a fresh queue, callers pull actions one at a time with
 * GetQueuedAction while Alive reports whether any remain, and GetParticipants reads the list
 * itself, so how far the queue has run does not affect it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
	[Serializable]
	public class BanterSequence
	{
		/// <summary>
		/// Each new sequence gets its own default ID from a fresh GUID.
		/// </summary>
		[SerializeField] private string m_identifier = Guid.NewGuid().ToString();
		[SerializeField] private List<BanterAction> m_actions;

		private Queue<BanterAction> m_queue;

		public string ID
		{
			get { return m_identifier; }
		}
		public bool Alive
		{
            get { return m_queue != null && m_queue.Count > 0; }
        }

        public void InitializeSequence()
        {
            // Rebuilt on every call, so a sequence can be replayed from its first action.
            m_queue = new Queue<BanterAction>(m_actions);
        }

        public BanterAction GetQueuedAction()
        {
            // Throws on an empty queue or before InitializeSequence has run, so callers check
            // Alive first.
            return m_queue.Dequeue();
        }

        public List<string> GetParticipants()
        {
            List<string> participants = new List<string>();

            for (int i = 0; i < m_actions.Count; i++)
            {
                string characterID = m_actions[i].CharacterID;

                if (!participants.Contains(characterID))
                {
                    participants.Add(characterID);
                }
            }

            return participants;
        }
	}

    [Serializable]
    public class BanterAction
    {
        [SerializeField] private float m_delay;
        [SerializeField] private string m_characterID;
        [SerializeField] private string m_actionID;

        public string CharacterID
        {
            get { return m_characterID; }
        }
        public string ActionID
        {
            get { return m_actionID; }
        }
        public float Delay
        {
            get { return m_delay; }
        }
    }
}
