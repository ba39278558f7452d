namespace Google2u
{
	/// <summary>
	/// One row of the emotions sheet: how long the text typer pauses after each kind of
	/// punctuation while a line is spoken with this emotion.
	/// </summary>
	public class EmotionsRow
	{
		public string ID;
		public float Default_Delay;
		public float Comma_Delay;
		public float Period_Delay;
		public float Exclamation_Delay;
		public float Question_Delay;
		public float Ellipses_Delay;
	}
}
