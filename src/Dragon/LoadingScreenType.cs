namespace Sellaren.Dragon
{
	/// <summary>
	/// Which loading screen art and tips a transition shows.
	/// </summary>
	public enum LoadingScreenType
	{
		FRONTEND,
		HAVENHOLME,
		HAVENHOLME_FIRE,
		VALKAS,
		BLOOD_BRIAR,
		AIR_HUB,
		DUNGEON,
		BOSS,
		SIDEQUEST_ISLAND,
		VANAHEIM
	}
}
