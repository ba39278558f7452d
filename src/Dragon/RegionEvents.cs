namespace Sellaren.Dragon
{
	/// <summary>
	/// Scene-wide notifications for entering and leaving boss regions. Listeners keep a count, so
	/// each enter is matched by one exit.
	/// </summary>
	public static class RegionEvents
	{
		public delegate void OnBossRegionHandler();
		public static event OnBossRegionHandler OnEnterBossRegion;
		public static event OnBossRegionHandler OnExitBossRegion;

		public static void EnterBossRegion()
		{
			if (OnEnterBossRegion != null)
			{
				OnEnterBossRegion();
			}
		}

		public static void ExitBossRegion()
		{
			if (OnExitBossRegion != null)
			{
				OnExitBossRegion();
			}
		}
	}
}
