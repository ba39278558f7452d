using System;

namespace Sellaren.Dragon
{
	/// <summary>
	/// One stat multiplier. A modifier of 1 is neutral; CharacterStatus adds its offset from 1.
	/// </summary>
	[Serializable]
	public class ItemBonusEffect
	{
		public ItemBonusStat effect;
		public float modifier = 1f;
	}
}
