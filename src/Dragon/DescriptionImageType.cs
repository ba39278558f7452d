namespace Sellaren.Dragon
{
	/// <summary>
	/// Which row of icons a description box shows for an item.
	/// </summary>
	public enum DescriptionImageType
	{
		NONE,
		ATTACK,
		ELEMENT,
		HEARTS
	}
}
