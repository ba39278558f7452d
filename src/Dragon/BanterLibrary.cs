using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// The banter sequences characters can play, and the pause between two sequences.
	/// </summary>
	[CreateAssetMenu(menuName = "Dragon/Dialogue/Banter Library")]
	public class BanterLibrary : ScriptableObject
	{
		[SerializeField]
		private float m_cooldown = 30.0f;
		[SerializeField]
		private List<BanterSequence> m_sequences = new List<BanterSequence>();

		public float Cooldown
		{
			get { return m_cooldown; }
		}

		/// <summary>
		/// Returns null when no sequence has the id.
		/// </summary>
		public BanterSequence GetSequence(string sequenceID)
		{
			for (int i = 0; i < m_sequences.Count; i++)
			{
				if (m_sequences[i].ID == sequenceID)
				{
					return m_sequences[i];
				}
			}

			return null;
		}
	}
}
