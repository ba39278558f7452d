/*
 * Exposes the base accessor's shared objects as their dragon-specific types. Each cast uses `as`,
 * so a property yields null both when nothing is set and when the instance is of another type. The
 * progress and achievement properties then also yield null instead of throwing.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// The dragon game's typed view of GlobalAccessor, plus the player data and managers it owns.
	/// </summary>
	public class DragonGlobalAccessor : GlobalAccessor
	{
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

		/// <summary>
		/// Each read looks the game up again, so the value follows whichever DragonGame is current.
		/// </summary>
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
			get { return CameraController.Instance as DragonCameraController; }
		}
	}
}
