/*
 * Library slot for the special crafting item tied to one weapon type. Each weapon type maps to a
 * single loot item. The item, and the label object with it, shows only once player progress
 * reports that weapon's special as craftable. Until then the slot shows the base class's null
 * entry.
 */
using UnityEngine;

namespace Sellaren.Dragon {
    public class SpecialWeaponItemDetails : LibraryItemDetailsBase {
        [SerializeField]
        PlayerWeaponType m_type;
        [SerializeField]
        GameObject m_itemLabelObject;
        public override void SetSprite() {
            base.SetSprite();
            // The label is turned on only when GetItem returned a real entry rather than the null
            // entry.
            m_itemLabelObject.SetActive(GetItem() != GetNull());
        }

        public override ItemLibraryEntry GetItem() {
            if (DragonGlobalAccessor.PlayerProgress.HasSpecialWeaponCraftable(m_type)) {
                return DragonGlobalAccessor.DragonGame.ItemLibrary.GetItem(WeaponTypeToSpecialItem(m_type));
            }
            return GetNull();
        }

        /// <summary>
        /// This overload skips the craftable check and always looks up the mapped item in the given
        /// library.
        /// </summary>
        public override ItemLibraryEntry GetItem(ItemLibrary library) {
            return library.GetItem(WeaponTypeToSpecialItem(m_type));
        }

        /// <summary>
        /// Any weapon type without a case here falls through to NoItem.
        /// </summary>
        public LootSystem.LootItem WeaponTypeToSpecialItem(PlayerWeaponType type) {
            switch (type) {
                default:
                    break;
                case PlayerWeaponType.Axe:
                    return LootSystem.LootItem.SeashockerFin;
                case PlayerWeaponType.Hammer:
                    return LootSystem.LootItem.EruptodonBackBlade;
                case PlayerWeaponType.Sword:
                    return LootSystem.LootItem.SnowWraithTusk;
            }
            return LootSystem.LootItem.NoItem;
        }
    }
}
