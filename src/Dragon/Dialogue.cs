/*
 * Loads the rows of one dialogue from the Google2u dialogue table into a list of nodes and plays
 * them one sub-dialogue at a time. Initialize groups the nodes into one queue per sub-dialogue ID
 * and starts on sub-dialogue 0. Callers then draw nodes with GetNextNode until Finished, and
 * SelectOption jumps to the queue that the chosen option of the current node links to. Drawing
 * from a queue empties it, so Initialize has to run again before the dialogue can be replayed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Google2u;
using System;

namespace Sellaren.Dragon
{
    [Serializable]
    public class Dialogue
    {
        [SerializeField] private string m_dialogueID;

        [SerializeField] private List<DialogueNode> m_dialogueNodes = new List<DialogueNode> ();
        [SerializeField] private DialogueDictionary m_subDialogueMapping;
        [SerializeField] private DialogueLinkDictionary m_linkMapping;

        /// <summary>
        /// The last node handed out by GetNextNode; SelectOption reads its option links.
        /// </summary>
        private DialogueNode m_currentNode;
        /// <summary>
        /// The queue of the sub-dialogue now playing; it is taken from the mapping itself, so
        /// dequeuing consumes that sub-dialogue.
        /// </summary>
        private Queue<DialogueNode> m_nodeQueue;

        private int m_currentSubDialogue;

        public Dialogue (string dialogueID)
        {
            m_dialogueID = dialogueID;
            ImportDialogue ();
        }

        public string ID
        {
            get { return m_dialogueID; }
        }
        /// <summary>
        /// Also true before Initialize, when no queue exists yet.
        /// </summary>
        public bool Finished
        {
            get { return m_nodeQueue == null || m_nodeQueue.Count == 0; }
        }
        public int LineCount
        {
            get
            {
                return m_dialogueNodes != null ? m_dialogueNodes.Count : 0;
            }
        }
        /// <summary>
        /// Distinct speaker IDs in order of first appearance, or null when there is no node list.
        /// </summary>
        public List<string> Participants
        {
            get
            {
                if (m_dialogueNodes != null)
                {
                    List<string> characterIDs = new List<string> ();

                    for (int i = 0; i < m_dialogueNodes.Count; i++)
                    {
                        string characterID = m_dialogueNodes[i].Participant;

                        if (!characterIDs.Contains (characterID))
                        {
                            characterIDs.Add (characterID);
                        }
                    }

                    return characterIDs;
                }

                return null;
            }
        }
        /// <summary>
        /// Counts distinct sub-dialogue IDs: nodes tagged 0, 0, 2, 1 give 3.
        /// </summary>
        public int SubDialogueCount
        {
            get
            {
                if (m_dialogueNodes != null)
                {
                    List<int> subDialogueIDs = new List<int> ();

                    for (int i = 0; i < m_dialogueNodes.Count; i++)
                    {
                        if (!subDialogueIDs.Contains (m_dialogueNodes[i].SubDialogueID))
                        {
                            subDialogueIDs.Add (m_dialogueNodes[i].SubDialogueID);
                        }
                    }

                    return subDialogueIDs.Count;
                }

                return 0;
            }
        }
        public string Description
        {
            get
            {
                string description = string.Format (
                    "Total Lines: {0}\n" +
                    "Total Sub Dialogues: {1}\n" +
                    "Total Characters: {2}\n" +
                    "\nCharacters:\n",
                    LineCount,
                    SubDialogueCount,
                    Participants.Count
                );

                for (int i = 0; i < Participants.Count; i++)
                {
                    // One character per line, tab-indented, with no newline after the last.
                    description += "\t" + Participants[i] + (i < Participants.Count - 1 ? "\n" : string.Empty);
                }

                return description;
            }
        }
        public List<DialogueNode> Nodes
        {
            get { return m_dialogueNodes; }
        }
        public bool Visual
        {
            get
            {
                bool visual = false;

                for (int i = 0; i < m_dialogueNodes.Count; i++)
                {
                    // True if at least one node is visual; false for an empty list.
                    visual |= m_dialogueNodes[i].Visual;
                }

                return visual;
            }
        }

        public void Initialize ()
        {
            PrepareDialog ();

            // Without a sub-dialogue 0 the queue is left as it was, which is null on a fresh
            // dialogue, so Finished stays true.
            if (m_subDialogueMapping.ContainsKey (0))
            {
                m_currentSubDialogue = 0;
                m_nodeQueue = m_subDialogueMapping[0];
            }
        }

        public List<DialogueParticipant> GetDialogueParticipants ()
        {
            List<string> participants = Participants;
            return DialogueCharacterLibrary.AcquireParticipants (participants);
        }
        /// <summary>
        /// Stops at the first participant whose type is not registered; an empty list passes.
        /// </summary>
        public bool VerifyParticipants (List<DialogueParticipant> participants)
        {
            for (int i = 0; i < participants.Count; i++)
            {
                if (!DialogueCharacterLibrary.VerifyRegistered (participants[i].ParticipantType))
                {
                    return false;
                }
            }

            return true;
        }

        public DialogueNode PeekNextNode ()
        {
            // Null once the current queue is empty, or before Initialize has set a queue.
            return Finished ? null : m_nodeQueue.Peek ();
        }
        public DialogueNode GetNextNode ()
        {
            if (!Finished)
            {
                m_currentNode = m_nodeQueue.Dequeue ();
                return m_currentNode;
            }
            else
            {
                return null;
            }
        }

        public void SelectOption (int optionIndex)
        {
            // OptionLinks gives the sub-dialogue ID for each option index; an ID missing from the
            // mapping only logs an error and leaves the current queue playing.
            SetSubDialogue (m_currentNode.OptionLinks[optionIndex]);
        }

        public void Stop ()
        {
            // Clearing the active queue ends the dialogue, because Finished checks its count.
            if (m_nodeQueue != null)
                m_nodeQueue.Clear ();
        }

        private void ImportDialogue ()
        {
            // Scans every row of the table and keeps those with a matching Dialogue_ID, in table
            // order.
            m_dialogueNodes = new List<DialogueNode>();

            Debug.Log ("Importing Dialogue Information for Dialogue " + m_dialogueID);

            for (int i = 0; i < Google2u.Dialogue.Instance.Rows.Count; ++i)
            {
                DialogueRow row = Google2u.Dialogue.Instance.Rows[i];
                if (row.Dialogue_ID == m_dialogueID)
                {
                    DialogueNode node = new DialogueNode ();
                    node.FromRow (row);

                    m_dialogueNodes.Add (node);
                }
            }
        }

        private void PrepareDialog ()
        {
            // Split dialogue into the sub dialogues
            m_subDialogueMapping = new DialogueDictionary ();

            for (int i = 0; i < m_dialogueNodes.Count; i++)
            {
                int subDialogueID = m_dialogueNodes[i].SubDialogueID;

                // Nodes keep their list order inside each sub-dialogue: IDs 0, 1, 0 give queue 0
                // the first and third nodes and queue 1 the second.
                if (!m_subDialogueMapping.ContainsKey (subDialogueID))
                {
                    m_subDialogueMapping.Add (subDialogueID, new Queue<DialogueNode>());
                }

                m_subDialogueMapping[subDialogueID].Enqueue (m_dialogueNodes[i]);
            }
        }

        private void SetSubDialogue (int subDialogueID)
        {
            if (m_subDialogueMapping.ContainsKey (subDialogueID))
            {
                m_currentSubDialogue = subDialogueID;
                m_nodeQueue = m_subDialogueMapping[m_currentSubDialogue];
            }
            else
            {
                Debug.LogError ("Dialogue redirected to a sub dialogue that does not exist.\nThe dialogue sequence is likely going to continue incorrectly.");
            }
        }
        private int GetNextSubDialogue ()
        {
            // Returns -1 when the current sub-dialogue has no outgoing link.
            return (m_linkMapping.ContainsKey (m_currentSubDialogue)) ? m_linkMapping[m_currentSubDialogue] : -1;
        }

        [Serializable]
        private class DialogueDictionary : SerializableDictionary<int, Queue<DialogueNode>> { }
        [Serializable]
        private class DialogueLinkDictionary : SerializableDictionary<int, int> { }
    }
}
