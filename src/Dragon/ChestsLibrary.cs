using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	[CreateAssetMenu(menuName = "Dragon/Loot System/Chests Library")]
	public class ChestsLibrary : ScriptableObject
	{
		[SerializeField]
		private List<int> m_sceneChestCount = new List<int>()
		{
			28,		//Cinematic Intro
			15,		//Landing Site
			0,		//Landing Site Cutscene
			15,		//Landing Site Airlock
			21,		//Exodus
			0,		//Exodus Com...
			24,		//Backup...
			11,		//Backup...
			0,		//Temple Gla...
			0,		//Forest Chase
			0,		//Outskirts
			0,		//Forest Villa...
			0,		//Station
			0,		//Valley
			0,		//Protest
			0,		//Launch Prep
			0,		//Stronghold
			0,		//Main Menu
			5,		//Cave
			1,		//Hub
			3,		//Upgrade Room
			1,		//Cave End Cutscene
			0,		//Bespoke Level
			0,		//Bespoke Level 
			0 		//test slaughter level
		};

		public int GetChestCount(SceneLoader.Scene scene)
		{
			// Scenes past the end of the list count as having no chests.
			if (m_sceneChestCount != null && (int)scene < m_sceneChestCount.Count)
			{
				return m_sceneChestCount[(int)scene];
			}
			else
			{
				return 0;
			}
		}
	}
}
