namespace Sellaren.Dragon
{
	/// <summary>
	/// Marks an item data asset that the inventory library hands out by ItemType.
	/// </summary>
	public interface IItem
	{
	}
}
