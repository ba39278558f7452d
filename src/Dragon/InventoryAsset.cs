/*
 * Starting-equipment asset that equips, and then returns, the item matching a slot's type. Weapons
 * and shields are components, so each call instantiates a new scene copy before equipping it.
 * Armour and headgear assets are equipped and returned directly. A slot type without a case
 * returns null and is not equipped.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  [CreateAssetMenu(menuName = "Dragon/Character/Inventory")]
  public class InventoryAsset : ScriptableObject
  {
    [Header("Starting Equipment")]
    [SerializeField] protected Weapon m_startingWeapon;
    [SerializeField] protected Shield m_startingShield;
    [SerializeField] protected ArmourStats m_startingArmour;
    [SerializeField] protected HeadgearStats m_startingHeadgear;

    public virtual IEquippable SpawnStartingEquipment(EquipmentSlot slot)
    {
      switch (slot.equipmentType)
      {
        default:
          return null;
        case EquipmentType.Weapon:
          // Calling this twice for the same weapon slot creates two separate instances.
          var weapon = Instantiate(m_startingWeapon);
          slot.Equip(weapon);
          return weapon;

        case EquipmentType.Shield:
          var shield = Instantiate(m_startingShield);
          slot.Equip(shield);
          return shield;

        case EquipmentType.Armour:
          slot.Equip(m_startingArmour);
          return m_startingArmour;

        case EquipmentType.Headgear:
          slot.Equip(m_startingHeadgear);
          return m_startingHeadgear;
      }
    }
  }
}
