/*
 * Holds the typing delays for each emotion in one shared instance that is created on first access,
 * and looks up rows by id. GetRow scans the list in order on each call, so the first row with a
 * matching id wins, and the first row is the fallback.
 */
using System.Collections.Generic;

namespace Google2u
{
	/// <summary>
	/// The emotions sheet, keyed by emotion id.
	/// </summary>
	public class Emotions
	{
		private static Emotions s_instance;

		public static Emotions Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new Emotions();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// Neutral must stay first: GetRow returns Rows[0] for any unknown id, so reordering the
		/// rows changes the fallback.
		/// </summary>
		public readonly List<EmotionsRow> Rows = new List<EmotionsRow>()
		{
			new EmotionsRow { ID = "Neutral", Default_Delay = 0.03f, Comma_Delay = 0.2f, Period_Delay = 0.4f, Exclamation_Delay = 0.4f, Question_Delay = 0.4f, Ellipses_Delay = 0.6f },
			new EmotionsRow { ID = "Happy", Default_Delay = 0.025f, Comma_Delay = 0.15f, Period_Delay = 0.3f, Exclamation_Delay = 0.3f, Question_Delay = 0.3f, Ellipses_Delay = 0.5f },
			new EmotionsRow { ID = "Sad", Default_Delay = 0.05f, Comma_Delay = 0.3f, Period_Delay = 0.6f, Exclamation_Delay = 0.5f, Question_Delay = 0.6f, Ellipses_Delay = 0.9f },
			new EmotionsRow { ID = "Angry", Default_Delay = 0.02f, Comma_Delay = 0.1f, Period_Delay = 0.3f, Exclamation_Delay = 0.4f, Question_Delay = 0.3f, Ellipses_Delay = 0.5f },
			new EmotionsRow { ID = "Shocked", Default_Delay = 0.02f, Comma_Delay = 0.15f, Period_Delay = 0.35f, Exclamation_Delay = 0.5f, Question_Delay = 0.45f, Ellipses_Delay = 0.7f },
			new EmotionsRow { ID = "Thinking", Default_Delay = 0.04f, Comma_Delay = 0.25f, Period_Delay = 0.5f, Exclamation_Delay = 0.4f, Question_Delay = 0.5f, Ellipses_Delay = 0.8f },
		};

		/// <summary>
		/// An unknown id reads the Neutral row, so every line still gets delays.
		/// </summary>
		public EmotionsRow GetRow(string id)
		{
			// Linear scan using string equality; a null id matches none of these rows.
			for (int i = 0; i < Rows.Count; i++)
			{
				if (Rows[i].ID == id)
				{
					return Rows[i];
				}
			}

			// For example, GetRow("Suppressed") finds no row and returns Neutral; an empty Rows
			// list would throw here.
			return Rows[0];
		}
	}
}
