using System;
using UnityEngine;


namespace Sellaren.Dragon
{
	/// <summary>
	/// The PlayerInventoryLibrary maintains a mapping of our existing equipment and how to convert the PlayerProgress data into the correct instantiated objects.
	/// 
	/// Useful because -
	///  - the inventory asset dictates to a player which of the library's objects they should spawn
	///  - Can be accessed globally by something as light-weight as an id.
	///  - Avoids objects that need to access centralised data storage needing a reference in the editor.
	///  - Avoids objects that need the DragonGlobalAccessor to access data throughout runtime, specifically loading/pausing time
	/// </summary>
	public class PlayerInventoryLibrary : ScriptableObject
	{
		[SerializeField]
		private WeaponEntry[] m_weapons;
		[SerializeField]
		private Shield[] m_shields;
		[SerializeField]
		private ArmourStats[] m_armours;
		[SerializeField]
		private HeadgearStats[] m_headgears;
		[SerializeField]
		private DragonAttackEntry[] m_dragonAttackStats;

		[SerializeField]
		private DragonDefenceStats[] m_dragonDefenceStats;
		[SerializeField]
		private Airstrike[] m_airstrikes;
		[SerializeField]
		private UnityEngine.Object[] m_items;



		[Serializable]
		private class WeaponEntry
		{
			public Weapon[] weaponPrefabs = new Weapon[3];
		}
		[Serializable]
		private class DragonAttackEntry
		{
			public DragonAttackStats[] dragonAttackStats = new DragonAttackStats[3];
		}

		/// <summary>
		/// Every lookup here indexes the array by enum value, so the inspector arrays must follow
		/// the enum order exactly; an out-of-range value throws.
		/// </summary>
		public Weapon GetWeaponPrefab(PlayerWeaponType weaponType, int level)
		{
			// level is 0-based, from 0 to 2.
			return m_weapons[(int)weaponType].weaponPrefabs[level];
		}

		public Shield GetShieldPrefab(ShieldType shieldType)
		{
			return m_shields[(int)shieldType];
		}

		public ArmourStats GetArmourStats(ArmourType armourType)
		{
			return m_armours[(int)armourType];
		}

		public HeadgearStats GetHeadgearStats(HeadgearType headgearType)
		{
			return m_headgears[(int)headgearType];
		}

		public DragonAttackStats GetDragonAttackStats(DragonElementType element, DragonStage stage)
		{
			// The inner arrays are indexed by dragon stage, three stages per element.
			return m_dragonAttackStats[(int)element].dragonAttackStats[(int)stage];
		}

		public DragonDefenceStats GetDragonDefenceStats(DragonStage stage)
		{
			return m_dragonDefenceStats[(int)stage];
		}

		public Airstrike GetAirstrikePrefab(AirstrikeType airstrikeType)
		{
			return  m_airstrikes[(int)airstrikeType];
		}

		public IItem GetItemData(ItemType itemType)
		{
			// Each item asset must implement IItem, or this cast throws InvalidCastException.
			return (IItem)m_items[(int)itemType];
		}
	}
}
