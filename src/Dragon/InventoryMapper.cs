/*
 * Character component that equips every configured slot from its inventory asset on Start. When a
 * CombatHandler is on the same object, it also passes each returned item to that handler with true
 * as the third argument. Later changes go through UpdateCharacter, which passes false instead.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class InventoryMapper : MonoBehaviour
  {
    [SerializeField]
    protected InventoryAsset m_inventory;

    [SerializeField]
    EquipmentSlot[] m_slots;

    CombatHandler m_combatHandler;

    protected virtual void Start()
    {
      // Without an inventory, Initialise does not run and m_combatHandler stays null, so
      // UpdateCharacter does nothing.
      if (m_inventory == null) return;
      Initialise();
    }

    protected virtual void Initialise()
    {
      m_combatHandler = GetComponent<CombatHandler>();
      var count = m_slots.Length;
      if (m_combatHandler != null)
      {
        for (int i = 0; i < count; i++)
        {
          var item = m_inventory.SpawnStartingEquipment(m_slots[i]);
          m_combatHandler.SetEquipment(m_slots[i].equipmentType, item, true);
        }
      }
      else
      {
        for (int i = 0; i < count; i++)
        {
          m_inventory.SpawnStartingEquipment(m_slots[i]);
        }
      }
    }

    /// <summary>
    /// Returns the first slot with the matching type, or null if no slot has that type.
    /// </summary>
    public EquipmentSlot GetSlot(EquipmentType type)
    {
      var count = m_slots.Length;
      for (int i = 0; i < count; i++)
      {
        if (m_slots[i].equipmentType == type)
        {
          return m_slots[i];
        }
      }
      return null;
    }

    public void UpdateCharacter(EquipmentType type, IEquippable equipment)
    {
      if (m_combatHandler != null)
      {
        m_combatHandler.SetEquipment(type, equipment, false);
      }
    }
  }
}
