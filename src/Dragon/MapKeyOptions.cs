namespace Sellaren.Dragon
{
	/// <summary>
	/// Keys a map legend can show.
	/// </summary>
	public enum MapKeyOptions
	{
		Boss,
		Shop,
		ShopGobber,
		Objective
	}
}
