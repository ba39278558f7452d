using UnityEngine;


namespace Sellaren.Dragon
{
	/// <summary>
	/// PlayerInventoryAsset tells us how to configure our player.
	///  - it maintains a mapping of what items the player wants to use for weapons/shield/headgear etc
	///  - it maintains a mapping of what items the player wants to use for their dragon elements/dragon armour etc
	///  - it configures the primary player with their weapons/shields/headgear and adds the dragon stuff to the secondary
	///  - it can be changed between missions at the cave menu so the player can configure their loadout
	///  - by default it sets up the persistent player's mapping based on the progress
	///  - then the PlayerInventoryMapper will associate a player with that mapping once they are spawned
	/// </summary>
	public class PlayerInventoryAsset : InventoryAsset
	{
		[Space(10)]
		[SerializeField]
		private PlayerInventoryLibrary m_assetLibrary;

		//Currently Equipped
		[Header("Currently Equipped"), ReadOnly]
		public PlayerWeaponType		currentWeaponType = PlayerWeaponType.NoWeapon;


		private Weapon m_equippedWeapon;

		// Note: all of these are readonly since we don't want to change them in inspector.
		// they're just here to be debugged if needed but never changed.
		[ReadOnly]
		public Weapon[]             currentWeapons = new Weapon[3];

		[Space(10), ReadOnly]
		public Shield				currentShield = null;
		[ReadOnly]
		public ArmourStats			currentArmour = null;
		[ReadOnly]
		public HeadgearStats		currentHeadgear = null;

		[Space(10), ReadOnly]
		public Airstrike[]			currentAirstrikes = new Airstrike[3];
		[Space(10), ReadOnly]
		public DragonAttackStats	currentDragonAttack = null;
		[ReadOnly]
		public DragonDefenceStats	currentDragonArmour = null;


		public ShieldType currentShieldType					{ get { return (currentShield == null) ? ShieldType.NoShield : (currentShield.Stats as PlayerShieldStats).shieldType; } }
		public HeadgearType currentHeadgearType					{ get { return (currentHeadgear == null) ? HeadgearType.None : currentHeadgear.headgearType; } }
		public ArmourType currentArmourType						{ get { return (currentArmour == null) ? ArmourType.None : (currentArmour as PlayerArmourStats).armourType; } }


		/// <summary>
		/// This gets called from the primary player's inventory mapper at game load time OR whenever the player changes their inventory mapping
		/// in the cave
		/// </summary>
		public override IEquippable SpawnStartingEquipment(EquipmentSlot slot)
		{
			PlayerProgress playerProgress = DragonGlobalAccessor.PlayerProgress;

			if (playerProgress == null)
			{
				Debug.LogWarning("No player progress found. Some issues might occur with the Inventory.");
			}

			//based on what the slot is, equip relevant stuff from our mapping onto the player.
			switch (slot.equipmentType)
			{
				case EquipmentType.Weapon:
				{
					// Weapon types 0 to 2 are assumed to be the only weapons, matching the size of
					// currentWeapons; any type past 2 would not be spawned here.
					for (int weaponType = 0; weaponType < 3; ++weaponType)
					{
						PlayerWeaponType type = (PlayerWeaponType)weaponType;

						// If progress is null this call throws; the warning above only logs and
						// does not stop the method.
						int level = playerProgress.GetWeaponLevel(type);

						if (level > 0)
						{
							// Weapon levels are 1-based in progress but 0-based in the library, so
							// level 1 selects the prefab at index 0.
							Weapon weaponPrefab = m_assetLibrary.GetWeaponPrefab(type, level - 1);

							// Each weapon type gets one hidden instance up front, so switching
							// later only toggles which one is active instead of spawning a new
							// one.
							currentWeapons[weaponType] = Instantiate<Weapon>(weaponPrefab);
							currentWeapons[weaponType].gameObject.SetActive(false);
						}
					}


					currentWeaponType = playerProgress.savedLoadout.weapon;
				
					if (currentWeaponType != PlayerWeaponType.NoWeapon)
					{
						// This can be null when the saved weapon has level 0, and then an empty
						// slot gets equipped.
						m_equippedWeapon = currentWeapons[(int)currentWeaponType];
						if (m_equippedWeapon != null)
						{
							m_equippedWeapon.gameObject.SetActive(true);
						}
					}
					else
					{
						m_equippedWeapon = null;
					}

					slot.Equip(m_equippedWeapon);

					return m_equippedWeapon;
				}

				case EquipmentType.Shield:
				{
					ShieldType shieldType = playerProgress.savedLoadout.shield;

					if(shieldType != ShieldType.NoShield)
					{
						Shield shieldPrefab = m_assetLibrary.GetShieldPrefab(shieldType);

						currentShield = Instantiate<Shield>(shieldPrefab);
					}
					else
					{
						currentShield = null;
					}

					slot.Equip(currentShield);

					return currentShield;
				}

				case EquipmentType.Armour:
				{
					ArmourType armourType = playerProgress.savedLoadout.armour;

					// Armour and headgear are stats assets, not instantiated objects, so the
					// shared library asset is what gets equipped.
					currentArmour = m_assetLibrary.GetArmourStats(armourType);

					slot.Equip(currentArmour);

					return currentArmour;
				}

				case EquipmentType.Headgear:
				{
					HeadgearType headgearType = playerProgress.savedLoadout.headgear;
					currentHeadgear = m_assetLibrary.GetHeadgearStats(headgearType);

					slot.Equip(currentHeadgear);

					return currentHeadgear;
				}

				case EquipmentType.DragonAttack:
				{
					DragonElementType element = playerProgress.savedLoadout.dragonAttackStats;

					// Attack stats depend on both the element and the dragon's current stage, so a
					// stage change needs this looked up again.
					currentDragonAttack = m_assetLibrary.GetDragonAttackStats(element, playerProgress.GetCurrentDragonStage());

					// This case does not call slot.Equip, unlike every other case here.
					return currentDragonAttack;
				}

				case EquipmentType.DragonArmour:
				{
					currentDragonArmour = m_assetLibrary.GetDragonDefenceStats(playerProgress.GetCurrentDragonStage());

					slot.Equip(currentDragonArmour);

					return currentDragonArmour;
				}
			}

			// This is reached for any slot type without a case above, and nothing gets equipped.
			return null;
		}

		#region Equipment
		public void ChangeWeapon(PlayerWeaponType weaponType)
		{
			//Changes the weapon mid mission.
			//By default we don't do this; we only change before each mission, but will leave the functionality in.
			//If you want to change whilst mid mission, you'll probably want some VFX/transition FX to smooth it over.

			Player player = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Human);

			InventoryMapper mapper = null;
			if (player != null)
			{
				mapper = player.InventoryMapper;
			}
		
			//If it doesn't have an inventory mapper don't equip
			if (mapper != null)
			{
				EquipmentSlot equipSlot = mapper.GetSlot(EquipmentType.Weapon);

				if(equipSlot == null)
				{
					Debug.LogError(mapper + " has no slot data for Weapon", mapper);
					return;
				}

				ChangeWeapon(weaponType, mapper, equipSlot);
			}
		}
	

		private void ChangeWeapon(PlayerWeaponType weaponType, InventoryMapper mapper, EquipmentSlot slot)
		{
			if(m_equippedWeapon != null)
			{
				// The old weapon is hidden and kept in currentWeapons, not destroyed, so switching
				// back to it costs nothing.
				m_equippedWeapon.gameObject.SetActive(false);
			}
		
			PlayerProgress playProg = DragonGlobalAccessor.PlayerProgress;

			int level = playProg.GetWeaponLevel(weaponType);
			int index = (int)weaponType;

			if (level > 0)
			{
				// An instance is rebuilt only when it is missing or its level no longer matches
				// progress, so an upgraded weapon replaces the old one.
				if (currentWeapons[index] == null || level != currentWeapons[index].Stats.weaponLevel)
				{
					if (currentWeapons[index] != null)
					{
						Destroy(currentWeapons[index].gameObject);
					}

					Weapon weaponPrefab = m_assetLibrary.GetWeaponPrefab(weaponType, level - 1);
					currentWeapons[index] = Instantiate<Weapon>(weaponPrefab);
				}
			}
		
			// When the level is 0 and no instance exists, this is null and the SetActive call
			// below throws.
			m_equippedWeapon = currentWeapons[index];

			currentWeaponType = weaponType;

			m_equippedWeapon.gameObject.SetActive(true);

			slot.Equip(m_equippedWeapon);

			mapper.UpdateCharacter(EquipmentType.Weapon, m_equippedWeapon);
			// The choice is written to progress so the next SpawnStartingEquipment restores it.
			playProg.SetCurrentWeapon(weaponType);
		}

        //Useful for mid mission weapon upgrades.
        public void AddNewWeapon(PlayerWeaponType weaponType)
        {
			int index = (int)weaponType;
			// A weapon type that already has an instance is left as it is, even when its level has
			// since changed.
			if (currentWeapons[index] != null)
			{
				return;
			}	

			// Level 0 in progress gives index -1 here, so call this only after the weapon has been
			// unlocked.
			Weapon weaponPrefab = m_assetLibrary.GetWeaponPrefab(weaponType, DragonGlobalAccessor.PlayerProgress.GetWeaponLevel(weaponType) - 1);
			currentWeapons[index] = Instantiate<Weapon>(weaponPrefab);    
			currentWeapons[index].gameObject.SetActive(false);
        }


		public void ChangeShield(ShieldType shieldType)
		{
			ChangeEquipment(shieldType, EquipmentType.Shield);
		}

		public void ChangeArmour(ArmourType armourType)
		{
			ChangeEquipment(armourType, EquipmentType.Armour);
		}

		public void ChangeHeadgear(HeadgearType headgearType)
		{
			ChangeEquipment(headgearType, EquipmentType.Headgear);
		}

		public void ChangeDragonAttack(DragonElementType elementType)
		{
			ChangeEquipment(elementType, EquipmentType.DragonAttack);
		}

		public void ChangeEquipment<T>(T equipmentID, EquipmentType type) where T : struct, System.IConvertible
		{
			//Again, by default we don't do this - only between missions (made sure of this on the UI)
			//However, this is the functionality if you wish to change loadout mid mission.

			ExplorationCharacterType characterType = (type >= EquipmentType.DragonAttack) ? ExplorationCharacterType.Dragon : ExplorationCharacterType.Human;

			Player player = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(characterType);

			InventoryMapper mapper = null;
			if (player != null)
			{
				mapper = player.InventoryMapper;
			}

			//If it doesn't have an inventory mapper don't equip
			if (mapper != null)
			{
				EquipmentSlot slot = mapper.GetSlot(type);

				if(slot == null)
				{
					Debug.LogError(mapper + " has no slot data for " + type, mapper);
					return;
				}

				PlayerProgress playProg = DragonGlobalAccessor.PlayerProgress;

				switch (type)
				{
					case EquipmentType.Weapon:
						// The boxing through object is needed because a generic T cannot be cast
						// straight to an enum; a wrong T for the type throws InvalidCastException.
						ChangeWeapon((PlayerWeaponType)(object)equipmentID, mapper, slot);
						break;

					case EquipmentType.Shield:
						// With a mesh-swap slot the shield object is kept and its mesh is reused,
						// so it must not be destroyed here.
						if(currentShield != null && !slot.isMeshSwap)
						{
							Destroy(currentShield.gameObject);
						}

						// NoShield is not handled here, so it is passed to the library lookup like
						// any other shield type.
						Shield shieldPrefab = m_assetLibrary.GetShieldPrefab((ShieldType)(object)(equipmentID));
						currentShield = Instantiate<Shield>(shieldPrefab);

						slot.Equip(currentShield);
						mapper.UpdateCharacter(type, currentShield);

						playProg.SetCurrentShield((ShieldType)(object)equipmentID);
						break;

					case EquipmentType.Armour:
						currentArmour = m_assetLibrary.GetArmourStats(((ArmourType)(object)equipmentID));

						slot.Equip(currentArmour);
						mapper.UpdateCharacter(type, currentArmour);

						playProg.SetCurrentArmour((ArmourType)(object)equipmentID);
						break;

					case EquipmentType.Headgear:
						currentHeadgear = m_assetLibrary.GetHeadgearStats(((HeadgearType)(object)equipmentID));

						slot.Equip(currentHeadgear);
						mapper.UpdateCharacter(type, currentHeadgear);
						playProg.SetCurrentHeadgear((HeadgearType)(object)equipmentID);
						break;
					case EquipmentType.DragonAttack:
						currentDragonAttack = m_assetLibrary.GetDragonAttackStats(((DragonElementType)(object)equipmentID), playProg.GetCurrentDragonStage());
				
						mapper.UpdateCharacter(type, currentDragonAttack);

						playProg.SetCurrentDragonAttackStats((DragonElementType)(object)equipmentID);
						break;
					case EquipmentType.DragonArmour:
						// Dragon armour comes only from the dragon stage, so equipmentID is
						// ignored and no choice is saved to progress.
						currentDragonArmour = m_assetLibrary.GetDragonDefenceStats(playProg.GetCurrentDragonStage());

						slot.Equip(currentDragonArmour);
						mapper.UpdateCharacter(type, currentDragonArmour);
						break;
				}
			}
		}
		#endregion

		#region Airstrike
		public void EquipAirstrike(AirstrikeType airstrikeType, int index)
		{
			// Three airstrike slots, numbered 0 to 2.
			if (index < 0 || index >= 3)
			{
				Debug.LogError("Airstrike index is invalid (" + index + ")");
				return;
			}

			// The library prefab is stored as it is, without being instantiated; None clears the
			// slot.
			currentAirstrikes[index] = (airstrikeType != AirstrikeType.None) ? m_assetLibrary.GetAirstrikePrefab(airstrikeType) : null;

			DragonGlobalAccessor.PlayerProgress.EquipAirstrike(airstrikeType, index);
		}
		#endregion

		#region Items
		public int GetItemCount(ItemType itemType)
		{
			PlayerProgress playerProgress = DragonGlobalAccessor.PlayerProgress;

			if (null == playerProgress)
			{
				Debug.LogError("No player progress found");
				return 0;
			}

			if (!playerProgress.isLoaded)
			{
				Debug.LogError("Player progress isn't loaded yet.");
				return 0;
			}

			return playerProgress.GetNumberOfItems(itemType);
		}

		public bool HasPlayerFoundItem(ItemType itemType)
		{
			PlayerProgress playerProgress = DragonGlobalAccessor.PlayerProgress;

			if (null == playerProgress)
			{
				Debug.LogError("No player progress found");
				return false;
			}

			if (!playerProgress.isLoaded)
			{
				Debug.LogError("Player progress isn't loaded yet.");
				return false;
			}

			return playerProgress.IsItemFound(itemType);
		}

		public void UseItem(ItemType itemType)
		{
			PlayerProgress playerProgress = DragonGlobalAccessor.PlayerProgress;

			if (null == playerProgress)
			{
				Debug.LogError("No player progress found");
				return;
			}

			if (!playerProgress.isLoaded)
			{
				Debug.LogError("Player progress isn't loaded yet.");
				return;
			}

			Player player = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Human);
			Player dragon = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon);

			switch (itemType)
			{
				case ItemType.SmallHeal:		// fall-through
				case ItemType.MediumHeal:		// fall-through
				case ItemType.BigHeal:
					{
						HealItem healItemData = (HealItem)m_assetLibrary.GetItemData(itemType);
						// Player and dragon are assumed to be spawned; if either is missing this
						// throws a NullReferenceException.
						player.Heal(healItemData.healAmount);
						dragon.Heal(healItemData.healAmount);
						if (VFXPool.Instance != null && healItemData.effectVFXPrefab != null)
						{
							// One pooled effect is taken for each character so that both can play
							// at the same moment.
							VFXObject vfx = VFXPool.Instance.GetFromPool(healItemData.effectVFXPrefab, true);
							VFXObject vfx2 = VFXPool.Instance.GetFromPool(healItemData.effectVFXPrefab, true);
							vfx.transform.position = player.transform.position;
							vfx2.transform.position = dragon.transform.position;

							vfx.Play();
							vfx2.Play();
						}
					}
					break;

				case ItemType.Beetroot:		// fall-through
				case ItemType.Porridge:		// fall-through
				case ItemType.Yaknog:
					{
						BuffItem buffItem = (BuffItem)m_assetLibrary.GetItemData(itemType);

						player.ApplyBuff(buffItem);
						dragon.ApplyBuff(buffItem);
					}
					break;

				// This returns before progress.UseItem, so an unsupported item is never used up.
				default:
					Debug.LogError("Unsupported item type used. (" + itemType + ")");
					return;
			}

			// The count goes down only after the effect has been applied.
			playerProgress.UseItem(itemType);
		}


		public void QuickUseHealth()
		{
			// The smallest heal is tried first, so bigger heals are saved for later; when none are
			// left nothing happens.
			if (GetItemCount(ItemType.SmallHeal) > 0)
			{
				UseItem(ItemType.SmallHeal);
			}
			else if (GetItemCount(ItemType.MediumHeal) > 0)
			{
				UseItem(ItemType.MediumHeal);
			}
			else if (GetItemCount(ItemType.BigHeal) > 0)
			{
				UseItem(ItemType.BigHeal);
			}
		}
		#endregion
	}
}
