using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// ProjectileBasedInventoryAsset tells us how to configure our projectile based player.
	///  - it duplicates layout requirements of the PlayerInventoryAsset for a projectile based player so that they are always equipped with the dragon stuff
	///  - the starting equipment just reads in the first item we've supplied to the list
	///  - configured on the enemies prefab in the inspector
	/// </summary>
	[CreateAssetMenu(menuName = "Dragon/Character/Projectile Based Inventory")]
	public class ProjectileBasedInventoryAsset : InventoryAsset
	{
		//Starting equipment for the projectile spitting character
		[Header("Starting Equipment")]
		[SerializeField]
		private DragonAttackStats m_startingDragonAttack;
		[SerializeField]
		private DragonDefenceStats m_startingDragonArmour;

		//Currently equippable stuff for the projectile spitting character
		[Header("Current Equipment")]
		public List<DragonAttackStats> dragonAttackStats;
		public List<DragonDefenceStats> dragonArmours;

		//Currently Equipped
		[Header("Currently Equipped"), ReadOnly]
		public DragonAttackStats	currentDragonAttack = null;
		[ReadOnly]
		public DragonDefenceStats	currentDragonArmour = null;

		public override IEquippable SpawnStartingEquipment(EquipmentSlot slot)
		{
			switch (slot.equipmentType)
			{
				case EquipmentType.DragonAttack:
					// The starting item is added to the list only once, so running this again does
					// not create duplicates.
					if (m_startingDragonAttack != null && !dragonAttackStats.Contains(m_startingDragonAttack))
					{
						dragonAttackStats.Add(m_startingDragonAttack);
					}
					// As in the player asset, no slot.Equip call is made for the attack.
					currentDragonAttack = m_startingDragonAttack;

					return currentDragonAttack;

				case EquipmentType.DragonArmour:
					if (m_startingDragonArmour != null && !dragonArmours.Contains(m_startingDragonArmour))
					{
						dragonArmours.Add(m_startingDragonArmour);
					}
					currentDragonArmour = m_startingDragonArmour;

					slot.Equip(m_startingDragonArmour);

					return currentDragonArmour;
				default:
					// Slot types other than the dragon ones are left to the base inventory.
					return base.SpawnStartingEquipment(slot);
			}
		}
	}
}
