/*
 * Seven equipment kinds, valued from Weapon (0) to Airstrike (6).
 */
namespace Sellaren.Dragon
{
	public enum EquipmentType
	{
		Weapon,
		Shield,
		Armour,
		Headgear,
		DragonAttack,
		DragonArmour,
		Airstrike
	}
}
