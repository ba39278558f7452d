using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// The dialogue participants present in the loaded scenes, by participant type. A participant
	/// registers itself when it binds and leaves when it unbinds.
	/// </summary>
	public static class DialogueCharacterLibrary
	{
		private static Dictionary<string, DialogueParticipant> s_participants = new Dictionary<string, DialogueParticipant>();

		public static void RegisterParticipant(DialogueParticipant participant)
		{
			if (participant == null || string.IsNullOrEmpty(participant.ParticipantType))
			{
				return;
			}

			s_participants[participant.ParticipantType] = participant;
		}

		/// <summary>
		/// Only removes the entry if it still points at this participant, so a newer one of the
		/// same type stays registered.
		/// </summary>
		public static void UnregisterParticipant(DialogueParticipant participant)
		{
			if (participant == null || string.IsNullOrEmpty(participant.ParticipantType))
			{
				return;
			}

			DialogueParticipant registered;
			if (s_participants.TryGetValue(participant.ParticipantType, out registered) && registered == participant)
			{
				s_participants.Remove(participant.ParticipantType);
			}
		}

		public static DialogueParticipant GetDialogueParticipant(string participantID)
		{
			DialogueParticipant participant;
			if (!string.IsNullOrEmpty(participantID) && s_participants.TryGetValue(participantID, out participant) && participant != null)
			{
				return participant;
			}

			return null;
		}

		public static bool VerifyRegistered(string participantID)
		{
			return GetDialogueParticipant(participantID) != null;
		}

		/// <summary>
		/// Returns the registered participants for the ids, in order; missing ones are logged and
		/// left out.
		/// </summary>
		public static List<DialogueParticipant> AcquireParticipants(List<string> participantIDs)
		{
			List<DialogueParticipant> participants = new List<DialogueParticipant>();
			if (participantIDs == null)
			{
				return participants;
			}

			for (int i = 0; i < participantIDs.Count; i++)
			{
				DialogueParticipant participant = GetDialogueParticipant(participantIDs[i]);
				if (participant != null)
				{
					participants.Add(participant);
				}
				else
				{
					Debug.LogWarning("DialogueCharacterLibrary: participant " + participantIDs[i] + " is not registered.");
				}
			}

			return participants;
		}
	}
}
