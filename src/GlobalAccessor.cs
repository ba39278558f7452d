using Sellaren.Dragon;

namespace Sellaren
{
	/// <summary>
	/// Static access to the live game, input and UI managers. Each manager registers itself when
	/// it wakes and clears itself when it goes away.
	/// </summary>
	public class GlobalAccessor
	{
		public static Game Game { get; set; }

		public static SellarenInputManager InputManager { get; set; }

		public static GameUIManager GameUIManager { get; set; }

		public static PlayerConfig PlayerConfig
		{
			get
			{
				if (Game == null)
				{
					return null;
				}
				return Game.playerConfig;
			}
		}
	}
}
