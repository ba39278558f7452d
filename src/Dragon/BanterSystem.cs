/*
 * Plays banter sequences from a library by timing each action and sending it to the receiver
 * registered for the acting character. TriggerSequence looks the sequence up, checks that every
 * participant has a receiver, raises the started event and hands the first action to
 * ExecuteSequence. ExecuteSequence reschedules itself on the same timer for each following action.
 * After the last action the finished event fires and a cooldown starts, and Reset runs only when
 * the cooldown ends, so new triggers are ignored for the whole sequence plus the cooldown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
	public class BanterSystem
    {
        private BanterLibrary m_library;

        /// <summary>
        /// Keyed by character ID, with one receiver per ID.
        /// </summary>
        private Dictionary<string, IBanterReceiver> m_receivers;

        private string m_sequenceID;
        private BanterSequence m_sequence;
        private BanterAction m_nextAction;

        private GenericTimer m_sequencer;
        private GenericTimer m_cooldownTimer;

        private bool m_executingSequence;

        public delegate void OnBanterSequenceStatusHandler(string sequenceID);
        public OnBanterSequenceStatusHandler OnBanterSequenceStarted;
        public OnBanterSequenceStatusHandler OnBanterSequenceFinished;

        public BanterSystem(BanterLibrary library)
        {
            m_library = library;
            m_receivers = new Dictionary<string, IBanterReceiver>();
            m_cooldownTimer = new GenericTimer();
        }

        public void RegisterListener(IBanterReceiver receiver, string participantID)
        {
            // A second registration for an ID already in use is ignored, and the first receiver is
            // kept.
            if (!m_receivers.ContainsKey(participantID))
            {
                m_receivers.Add(participantID, receiver);
            }
        }

        public void DeregisterListener(string participantID)
        {
            m_receivers.Remove(participantID);
        }
        public void DeregisterListener(IBanterReceiver receiver)
        {
            // The keys are copied first because removing entries while enumerating the
            // dictionary's own key collection would throw.
            List<string> receiverIDs = new List<string>(m_receivers.Keys);

            for (int i = 0; i < receiverIDs.Count; i++)
            {
                if (m_receivers[receiverIDs[i]] == receiver)
                {
                    DeregisterListener(receiverIDs[i]);
                }
            }
        }

        public void TriggerSequence(string sequenceID)
        {
            BanterSequence nextSequence = m_library.GetSequence(sequenceID);

            if (!m_executingSequence && !m_cooldownTimer.IsRunning && nextSequence != null)
            {
                // Assigned before VerifyBindings because that method reads m_sequence; a failed
                // check clears it again through Reset.
                m_sequence = nextSequence;

                if (VerifyBindings())
                {
                    m_sequenceID = sequenceID;

                    m_sequence.InitializeSequence();
                    m_sequencer = new GenericTimer();
                    // ExecuteSequence reads m_nextAction, so the first action is dequeued here;
                    // VerifyBindings has already rejected a sequence with no actions.
                    m_nextAction = m_sequence.GetQueuedAction();

                    OnSequenceStarted();

                    ExecuteSequence();
                }
                else
                {
                    Reset();
                }
            }
        }

        private void ExecuteSequence()
        {
            // The action's Delay is passed to the timer with the callback that performs it, and
            // that callback schedules the next action only after running, so delays are chained
            // one after another rather than measured from the trigger.
            m_sequencer.Start(m_nextAction.Delay, new Action(delegate
            {
                m_receivers[m_nextAction.CharacterID].PerformAction(m_nextAction.ActionID);

                if (m_sequence.Alive)
                {
                    m_nextAction = m_sequence.GetQueuedAction();
                    ExecuteSequence();
                }
                else
                {
                    OnSequenceFinished();
                }
            }));
        }

        /// <summary>
        /// Every character in the sequence needs a receiver, or the dictionary lookup in
        /// ExecuteSequence would throw. A sequence with no actions fails, as it has none to queue.
        /// </summary>
        private bool VerifyBindings()
        {
            List<string> participants = m_sequence.GetParticipants();
            bool allSatisfied = participants.Count > 0;

            for (int i = 0; i < participants.Count; i++)
            {
                allSatisfied &= m_receivers.ContainsKey(participants[i]);
            }

            return allSatisfied;
        }

        private void OnSequenceStarted()
        {
            if (OnBanterSequenceStarted != null)
            {
                OnBanterSequenceStarted.Invoke(m_sequenceID);
            }

            m_executingSequence = true;
        }
        private void OnSequenceFinished()
        {
            if (OnBanterSequenceFinished != null)
            {
                OnBanterSequenceFinished.Invoke(m_sequenceID);
            }

            // Reset waits for the end of the cooldown, which keeps m_executingSequence true and
            // blocks TriggerSequence until then.
            m_cooldownTimer.Start(m_library.Cooldown, new Action(Reset));
        }

        private void Reset()
        {
            m_sequenceID       = string.Empty;
            m_sequence         = null;
            m_nextAction       = null;
            m_executingSequence = false;
        }
    }
}
