/*
 * Holds the text rows in one shared instance that is created on first access, and finds a row by
 * its text id. The first GetRow call builds a dictionary from id to row, and every later call
 * reads it; callers then pick a language with TranslationsRow.GetText by column index. Rows may
 * carry fewer columns than the seven languages, such as the place names, which have only the first
 * column.
 */
using System.Collections.Generic;

namespace Google2u
{
	/// <summary>
	/// The translation sheet. Columns: English, French, Italian, German, Spanish, Latin American
	/// Spanish, Portuguese.
	/// </summary>
	public class Translations
	{
		private static Translations s_instance;

		public static Translations Instance
		{
			get
			{
				// The first read constructs the rows; every later read returns that same object.
				if (s_instance == null)
				{
					s_instance = new Translations();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// Column counts vary: TID_UI_WARNING has two texts, so GetText(2) on it returns an empty
		/// string instead of throwing.
		/// </summary>
		public readonly List<TranslationsRow> Rows = new List<TranslationsRow>()
		{
			new TranslationsRow("TID_UI_PRESSANYBUTTONTOCONTINUE", "Press any button to continue", "Appuyez sur une touche pour continuer", "Premi un tasto qualsiasi per continuare", "Drücke eine beliebige Taste, um fortzufahren", "Pulsa cualquier botón para continuar", "Presiona cualquier botón para continuar", "Pressione qualquer botão para continuar"),
			new TranslationsRow("TID_UI_CONTROLLER_DISCONNECTED_RECONNECT_GENERIC", "Controller disconnected. Please reconnect a controller to continue.", "Manette déconnectée. Veuillez reconnecter une manette pour continuer.", "Controller scollegato. Ricollega un controller per continuare.", "Controller getrennt. Bitte schließe einen Controller an, um fortzufahren.", "Mando desconectado. Vuelve a conectar un mando para continuar.", "Control desconectado. Vuelve a conectar un control para continuar.", "Comando desligado. Volte a ligar um comando para continuar."),
			new TranslationsRow("TID_UI_TERROR_MAIL_OPEN_PREVIOUS", "Previous", "Précédent", "Precedente", "Zurück", "Anterior", "Anterior", "Anterior"),
			new TranslationsRow("TID_UI_TERROR_MAIL_OPEN_NEXT", "Next", "Suivant", "Successivo", "Weiter", "Siguiente", "Siguiente", "Seguinte"),
			new TranslationsRow("TID_UI_WARNING", "Warning", "Avertissement"),
			new TranslationsRow("TID_CorruptData_SaveDelete", "The save data is corrupted and will be deleted.", "Les données de sauvegarde sont corrompues et vont être supprimées."),
			new TranslationsRow("TID_CorruptData_Progress", "The progress data is corrupted.", "Les données de progression sont corrompues."),
			new TranslationsRow("TID_SaveSpace_Progress", "There is not enough space to save your progress.", "Il n'y a pas assez d'espace pour sauvegarder votre progression."),
			new TranslationsRow("TID_SaveSpace_Settings", "There is not enough space to save your settings.", "Il n'y a pas assez d'espace pour sauvegarder vos paramètres."),
			new TranslationsRow("TID_NAME_HAVENHOLME", "Havenholme"),
			new TranslationsRow("TID_NAME_VALKAS_MOUNTAIN", "Valkas Mountain"),
			new TranslationsRow("TID_NAME_BLOOD_BRIAR", "Blood Briar"),
			new TranslationsRow("TID_NAME_AIR_HUB", "The Skies"),
			new TranslationsRow("TID_LOADING_TIP_07", "Press <Interact> to talk to the people you meet.", "Appuyez sur <Interact> pour parler aux personnes que vous rencontrez."),
			new TranslationsRow("TID_OBJECTIVE_02", "Find the way into the dungeon", "Trouvez l'entrée du donjon"),
			new TranslationsRow("TID_DLG_HH_INTRO_01", "Our camp is burning! We have to help them.", "Notre camp brûle ! Nous devons les aider."),
			new TranslationsRow("TID_DLG_HH_INTRO_02", "Stay close to me, little one.", "Reste près de moi, petit."),
			new TranslationsRow("TID_DLG_HH_INTRO_03", "Do we go in now?", "On y va maintenant ?"),
			new TranslationsRow("TID_DLG_HH_INTRO_04", "Then follow the river to the gate.", "Alors suivez la rivière jusqu'à la porte."),
			new TranslationsRow("TID_DLG_HH_INTRO_05", "Come back when you are ready.", "Revenez quand vous serez prêts."),
		};

		/// <summary>
		/// Id-to-row lookup built on the first GetRow call; it is null before that call.
		/// </summary>
		private Dictionary<string, TranslationsRow> m_rowsByID;

		/// <summary>
		/// Returns the row of the text id, or null when the sheet has none.
		/// </summary>
		public TranslationsRow GetRow(string id)
		{
			// The map is built only once, so rows added to Rows after the first lookup are never
			// found, and removed rows still are.
			if (m_rowsByID == null)
			{
				m_rowsByID = new Dictionary<string, TranslationsRow>();
				for (int i = 0; i < Rows.Count; i++)
				{
					// Indexer assignment instead of Add: a repeated id keeps the later row instead
					// of throwing.
					m_rowsByID[Rows[i].ID] = Rows[i];
				}
			}

			TranslationsRow row;
			// The null check comes first because Dictionary.TryGetValue throws on a null key; an
			// unknown id gives null, not an empty row.
			return id != null && m_rowsByID.TryGetValue(id, out row) ? row : null;
		}
	}
}
