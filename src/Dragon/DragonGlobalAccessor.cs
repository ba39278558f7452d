using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// The dragon game's typed view of GlobalAccessor, plus the player data and managers it owns.
	/// </summary>
	public class DragonGlobalAccessor : GlobalAccessor
	{
		private static DragonCameraController s_cameraController;

		public static bool IsQuitting { get; set; }

		public static DragonGame DragonGame
		{
			get { return Game as DragonGame; }
		}

		public static DragonInputManager DragonInputManager
		{
			get { return InputManager as DragonInputManager; }
		}

		public static DragonGameUIManager DragonGameUIManager
		{
			get { return GameUIManager as DragonGameUIManager; }
		}

		public static PlayerProgress PlayerProgress
		{
			get
			{
				DragonGame game = DragonGame;
				return game != null ? game.playerProgress : null;
			}
		}

		public static PlayerProgressManager PlayerProgressManager
		{
			get
			{
				DragonGame game = DragonGame;
				return game != null ? game.playerProgressManager : null;
			}
		}

		public static AchievementManager AchievementManager
		{
			get
			{
				DragonGame game = DragonGame;
				return game != null ? game.m_AchievementManager : null;
			}
		}

		public static DragonCameraController DragonCameraController
		{
			get
			{
				// The camera controller lives on the boot prefab; it is looked up once and again
				// only after it has been destroyed.
				if (s_cameraController == null)
				{
					s_cameraController = Object.FindObjectOfType<DragonCameraController>();
				}
				return s_cameraController;
			}
		}
	}
}
