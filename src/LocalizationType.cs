namespace Sellaren
{
	/// <summary>
	/// Sheet of the translation table that a text id belongs to.
	/// </summary>
	public enum LocalizationType
	{
		Generic,
		Menu,
		Items,
		Dialogue,
		Names,
		TerrorMails
	}
}
