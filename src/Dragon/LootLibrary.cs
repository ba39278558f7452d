/*
 * Picks at most one weighted random drop from an inspector list into a normal pickup package, with
 * a random quantity in that entry's range.
 */
using System.Collections.Generic;
using UnityEngine;
using static Sellaren.Dragon.LootSystem;

namespace Sellaren.Dragon
{
	[CreateAssetMenu(menuName = "Dragon/Loot System/Loot Library")]
	public class LootLibrary : ScriptableObject
	{
		[SerializeField]
		private List<LootLibraryEntry> m_lootItems;

		public LootPackage GetLoot()
		{
			LootPackage package = new LootPackage(PickupType.Normal);
			int rand = Mathf.RoundToInt(Random.Range(0f, 100f));
			float chance = 0;
			for (int i = 0; i < m_lootItems.Count; i++)
			{
				chance += m_lootItems[i].dropChance;

				// Drop chances add up as the loop goes. With chances 30 and 50, rolls 0 to 29 pick
				// the first entry and 30 to 79 pick the second, while 80 to 100 pick nothing and
				// leave the package empty.
				if (rand < chance)
				{
					AwardLoot(m_lootItems[i], ref package);
					break;
				}
			}
			return package;
		}

		private void AwardLoot(LootLibraryEntry entry, ref LootPackage package)
		{
			// Integer Random.Range excludes its upper bound, so the +1 lets maxQuantity be rolled.
			int quantity = Random.Range(entry.minQuantity, entry.maxQuantity + 1);
			package.AddLoot(entry.item, quantity);
		}
	}

	[System.Serializable]
	public class LootLibraryEntry
	{
		[SerializeField]
		public LootItem item;
		[SerializeField]
		public float dropChance;
		[SerializeField]
		public int minQuantity;
		[SerializeField]
		public int maxQuantity;
	}

	[System.Serializable]
	public class AILootPackage
	{
		public AILootLibrary key;
		public LootLibrary library;
	}
}
