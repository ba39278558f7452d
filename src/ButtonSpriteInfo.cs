namespace Sellaren
{
	/// <summary>
	/// Where a button's glyph is: the sprite asset's name and the sprite's index in it (-1 for none).
	/// </summary>
	public class ButtonSpriteInfo
	{
		public string spriteName;
		public int buttonIndex = -1;
	}
}
