namespace Sellaren
{
	/// <summary>
	/// Languages the game is translated into. The value is the column of the translation table.
	/// </summary>
	public enum SupportedLocale
	{
		English = 0,
		French,
		Italian,
		German,
		Spanish,
		SpanishLatinAmerican,
		Portuguese
	}
}
