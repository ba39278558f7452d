namespace Google2u
{
	/// <summary>
	/// One row of the translation sheet: a text id and its text in each language, in the order of
	/// the language columns.
	/// </summary>
	public class TranslationsRow
	{
		public string ID;
		public string[] Texts;

		public TranslationsRow(string id, params string[] texts)
		{
			ID = id;
			Texts = texts;
		}

		/// <summary>
		/// A column past the end of the row reads as empty.
		/// </summary>
		public string GetText(int column)
		{
			return column >= 0 && column < Texts.Length ? Texts[column] : string.Empty;
		}
	}
}
