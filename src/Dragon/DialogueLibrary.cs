using System.Collections.Generic;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Builds each conversation from the dialogue sheet the first time it is asked for and keeps
	/// it for later requests.
	/// </summary>
	public static class DialogueLibrary
	{
		private static Dictionary<string, Dialogue> s_dialogues = new Dictionary<string, Dialogue>();

		/// <summary>
		/// Returns null for an id with no rows in the sheet.
		/// </summary>
		public static Dialogue GetDialogue(string dialogueID)
		{
			if (string.IsNullOrEmpty(dialogueID))
			{
				return null;
			}

			Dialogue dialogue;
			if (!s_dialogues.TryGetValue(dialogueID, out dialogue))
			{
				dialogue = new Dialogue(dialogueID);
				if (dialogue.LineCount == 0)
				{
					return null;
				}

				s_dialogues.Add(dialogueID, dialogue);
			}

			return dialogue;
		}
	}
}
