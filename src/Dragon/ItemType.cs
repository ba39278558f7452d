namespace Sellaren.Dragon
{
	/// <summary>
	/// Consumable items. The order follows LootSystem.LootItem from SmallHeal on, so an item is its
	/// LootItem value minus 5.
	/// </summary>
	public enum ItemType
	{
		SmallHeal,
		MediumHeal,
		BigHeal,
		Beetroot,
		Porridge,
		Yaknog
	}
}
