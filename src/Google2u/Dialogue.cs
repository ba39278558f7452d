/*
 * Keeps the dialogue rows in one shared instance that is created on first access, with its whole
 * row list built at that moment. The rows form one conversation: three lines in sub-dialogue 0,
 * with the third branching to sub-dialogues 1 and 2, which hold one line each. Each TID names a
 * row of the Translations sheet, and each Emotion names an Emotions row.
 */
using System.Collections.Generic;

namespace Google2u
{
	/// <summary>
	/// The dialogue sheet. Rows with the same Dialogue_ID form one conversation, split into
	/// sub-dialogues by Sub_ID; Option_Links name the sub-dialogues a line leads to.
	/// </summary>
	public class Dialogue
	{
		private static Dialogue s_instance;

		public static Dialogue Instance
		{
			get
			{
				// The first read builds the instance and its rows; every later read returns that
				// same object.
				if (s_instance == null)
				{
					s_instance = new Dialogue();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// Readonly fixes only the list reference, so rows can still be added, removed or edited.
		/// Companion_Emotion "Suppressed" has no Emotions row, so Emotions.GetRow returns the
		/// Neutral row for it.
		/// </summary>
		public readonly List<DialogueRow> Rows = new List<DialogueRow>()
		{
			new DialogueRow { Dialogue_ID = "DLG_HH_INTRO", Sub_ID = 0, Participant_ID = "HUMAN_PLAYER", Visual = true, Duration = 3, Pre_Events = "", Post_Events = "", TID = "TID_DLG_HH_INTRO_01", Emotion = "Shocked", Companion_Emotion = "Sad", Option_Links = null, Camera_ID = 0, Camera_Transition = 0, Yield_Fallback = 0, Transition_ID = 0, Location = "LEFT" },
			new DialogueRow { Dialogue_ID = "DLG_HH_INTRO", Sub_ID = 0, Participant_ID = "DRAGON_PLAYER", Visual = true, Duration = 2, Pre_Events = "", Post_Events = "", TID = "TID_DLG_HH_INTRO_02", Emotion = "Happy", Companion_Emotion = "Suppressed", Option_Links = null, Camera_ID = 1, Camera_Transition = 1, Yield_Fallback = 0, Transition_ID = 0, Location = "RIGHT" },
			new DialogueRow { Dialogue_ID = "DLG_HH_INTRO", Sub_ID = 0, Participant_ID = "ELDER", Visual = true, Duration = 3, Pre_Events = "", Post_Events = "", TID = "TID_DLG_HH_INTRO_03", Emotion = "Thinking", Companion_Emotion = "Suppressed", Option_Links = new List<int> { 1, 2 }, Camera_ID = 0, Camera_Transition = 0, Yield_Fallback = 0, Transition_ID = 0, Location = "DEFAULT" },
			new DialogueRow { Dialogue_ID = "DLG_HH_INTRO", Sub_ID = 1, Participant_ID = "ELDER", Visual = true, Duration = 3, Pre_Events = "", Post_Events = "", TID = "TID_DLG_HH_INTRO_04", Emotion = "Happy", Companion_Emotion = "Suppressed", Option_Links = null, Camera_ID = 0, Camera_Transition = 0, Yield_Fallback = 5, Transition_ID = 0, Location = "DEFAULT" },
			new DialogueRow { Dialogue_ID = "DLG_HH_INTRO", Sub_ID = 2, Participant_ID = "ELDER", Visual = true, Duration = 3, Pre_Events = "", Post_Events = "", TID = "TID_DLG_HH_INTRO_05", Emotion = "Sad", Companion_Emotion = "Suppressed", Option_Links = null, Camera_ID = 0, Camera_Transition = 0, Yield_Fallback = 0, Transition_ID = 0, Location = "DEFAULT" },
		};
	}
}
