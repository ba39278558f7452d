/*
 * Serializable chest record: an ID within a scene, plus flags for counting toward achievement and
 * map totals.
 */
using System;

namespace Sellaren.Dragon
{
	[Serializable]
	public struct ChestStorage
	{
		public string ID;
		public SceneLoader.Scene scene;
		public bool CountForAchievement;
		public bool CountForMaps;


		public override string ToString()
		{
			return scene + " - " + ID + " (ach: " + CountForAchievement + ", map: " + CountForMaps + ")";
		}

	}
}
