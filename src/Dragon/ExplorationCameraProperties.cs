/*
 * Holds the two post-processing profiles that ExplorationCamera.Initialize chooses between: the
 * exploration profile when the game state is Exploration, the dungeon profile in any other state;
 * both default to null.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

namespace Sellaren.Dragon
{
	public class ExplorationCameraProperties : CXScriptableObject
	{
		// ======================================================================
		#region Variables

		[Header("Post Processing Profiles")]
		[SerializeField] private PostProcessingProfile			m_explorationProfile		= null;
		[SerializeField] private PostProcessingProfile			m_dungeonProfile			= null;
				
		public PostProcessingProfile ExplorationProfile
		{
			get { return m_explorationProfile; }
		}

		public PostProcessingProfile DungeonProfile
		{
			get { return m_dungeonProfile; }
		}
		#endregion Variables
	}
}
