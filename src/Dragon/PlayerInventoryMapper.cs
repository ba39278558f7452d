namespace Sellaren.Dragon
{
	/// <summary>
	/// This is the player inventory mapper.
	/// The base behviour sets itself up to use the inventory asset supplied in the editor.
	/// This version adds another initialisation step that waits for the game to load persistent data before initialising.
	/// And another initialisation step to equip airstrikes at the start of the level, specifically for the primary player.
	/// 
	/// Useful because -
	///  - we only create the primary player once at the beginning of the game (it will persist between scenes).
	///  - however, we don't have the persistent progress data until after the primary menu load is complete, which could be quite some time after the game begins.
	/// </summary>
	public class PlayerInventoryMapper : InventoryMapper
	{
		protected override void Start()
		{
			if (m_inventory == null)
			{
				return;
			}

			// When progress is already loaded, initialisation runs straight away; if not, it waits
			// for the load event.
			if (DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady())
			{
				Initialise();
			}
			else
			{
				//This is really just a failsafe; the primary menu should ensure the inventory is loaded first thing.
				DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= Initialise;
				DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += Initialise;
			}
		}

		protected override void Initialise()
		{
			// The base setup spawns the starting equipment; the airstrikes are equipped after
			// that, and they need progress to be loaded.
			base.Initialise();

			//If we're initialising with our inventory and we're the primary player, since we're persistent across the game, we should equip our air strikes
			PlayerInventoryAsset playerInvAsset = (PlayerInventoryAsset)m_inventory;

			PlayerProgress playProg = DragonGlobalAccessor.PlayerProgress;
			for(int i = 0; i < 3; ++i)
			{
				// This writes each airstrike back to progress as well, with the same value it was
				// read from.
				playerInvAsset.EquipAirstrike(playProg.GetEquippedAirstrike(i), i);
			}
		}

		private void OnDestroy()
		{
			if (DragonGlobalAccessor.DragonGame != null)
			{
				DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= Initialise;
			}
		}
	}
}
