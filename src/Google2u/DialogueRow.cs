/*
 * Plain data record for one dialogue line, whose public fields are set by the object initializers
 * in Dialogue.
 */
using System.Collections.Generic;

namespace Google2u
{
	/// <summary>
	/// One line of the dialogue sheet.
	/// </summary>
	public class DialogueRow
	{
		public string Dialogue_ID;
		public int Sub_ID;
		public string Participant_ID;
		public bool Visual;
		public int Duration;
		public string Pre_Events;
		public string Post_Events;
		public string TID;
		public string Emotion;
		public string Companion_Emotion;
		/// <summary>
		/// Null when the line links nowhere; otherwise it holds the Sub_ID values the line leads
		/// to.
		/// </summary>
		public List<int> Option_Links;
		public int Camera_ID;
		public int Camera_Transition;
		public int Yield_Fallback;
		public int Transition_ID;
		public string Location;
	}
}
