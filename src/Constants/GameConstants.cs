namespace Sellaren.Constants
{
	public static class GameConstants
	{
		public const int SAVE_SLOT_COUNT = 3;
	}
}
