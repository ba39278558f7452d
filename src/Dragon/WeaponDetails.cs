/*
 * Library slot for the player's weapon of one type, showing whatever weapon fills that inventory
 * slot. Equip succeeds and marks the slot only when some current weapon has the matching type.
 * GetItem reads the weapon by using its type as an index into currentWeapons. The library overload
 * always returns the configured fallback item.
 */
using UnityEngine;

namespace Sellaren.Dragon {
    public class WeaponDetails : LibraryItemDetailsBase {
        [SerializeField]
        protected PlayerInventoryAsset m_playerInventory;
        [SerializeField]
        PlayerWeaponType m_weaponType;
        [SerializeField]
        LootSystem.LootItem m_fallbackItem;
        [SerializeField]
        InventorySelectedItem m_selectedItem;

        public PlayerWeaponType weaponType {
            get {
                return m_weaponType;
            }
        }

        public override bool IsEquipped {
            get {
                return m_selectedItem.IsEquipped;
            }
        }

        private void Awake()
        {
            // Each slot starts unequipped until Equip finds a matching weapon.
            m_selectedItem.SetEquipped(false);
        }

        public override bool Equip() {
            for (int i = 0; i < m_playerInventory.currentWeapons.Length; i++) {
                // Empty weapon slots are skipped.
                if (m_playerInventory.currentWeapons[i] != null && m_playerInventory.currentWeapons[i].Stats.weaponType == m_weaponType) {
                    m_selectedItem.SetEquipped(true);
                    return true;
                }
            }
            return false;
        }

        public override void UnEquip() {
            m_selectedItem.SetEquipped(false);
        }

        public override ItemLibraryEntry GetItem() {
            return DragonGlobalAccessor.DragonGame.ItemLibrary.GetItem(GetWeapon());
        }

        public override ItemLibraryEntry GetItem(ItemLibrary library) {
            return library.GetItem(m_fallbackItem);
        }

        LootSystem.LootItem GetWeapon() {
            // The enum value is used as the array index, so currentWeapons must be ordered by
            // weapon type value.
            Weapon weapon = m_playerInventory.currentWeapons[(int)m_weaponType];
            if (weapon != null) {
                return weapon.Stats.lootItemType;
            }
            // An empty slot yields NoItem.
            return LootSystem.LootItem.NoItem;
        }
    }
}
