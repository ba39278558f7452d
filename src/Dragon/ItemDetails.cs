/*
 * Shows one consumable in the inventory. It waits until player progress has loaded, then listens
 * for added items so its count and tint stay current. Through CanUseItem it tells the inventory
 * menu whether Select should consume it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon {

    public class ItemDetails : LibraryItemDetailsBase {
        [SerializeField]
        private LootSystem.LootItem m_item;
        [SerializeField]
        private ItemType m_type;
        [SerializeField]
        private DisplayItemAmmount m_itemAmmount;
        [SerializeField]
        private Color m_greyoutColour = Color.grey;

        public ItemType GetItemType {
            get {
                return m_type;
            }
        }

        /// <summary>
        /// If progress is already loaded, it initialises at once. Otherwise it waits for the load
        /// event, and DelayedInit removes itself from that event when it runs.
        /// </summary>
        private void Awake() {
            if (DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady()) {
                this.DelayedInit();
            }
            else {
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += new DragonGame.OnPlayerProgressLoadCompleteHandler(this.DelayedInit);
            }
            return;
        }

        private void OnEnable() {
            this.UpdateState();
            return;
        }

        /// <summary>
        /// Removing OnItemAdded before adding it keeps a single subscription even if this runs more
        /// than once.
        /// </summary>
        private void DelayedInit() {
            DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= new DragonGame.OnPlayerProgressLoadCompleteHandler(this.DelayedInit);
            DragonGlobalAccessor.PlayerProgress.OnItemAdded -= new PlayerProgress.ItemAdded(this.OnItemAdded);
            DragonGlobalAccessor.PlayerProgress.OnItemAdded += new PlayerProgress.ItemAdded(this.OnItemAdded);
            this.UpdateState();
            return;
        }

        private void OnItemAdded(ItemType itemType, int quantity) {
            this.UpdateState();
            return;
        }

        /// <summary>
        /// Always refreshes the count display. The tint is only touched once the item has been
        /// found.
        /// </summary>
        private void UpdateState() {
            this.m_itemAmmount.UpdateItemAmmount(this.m_item);
            if (!DragonGlobalAccessor.PlayerProgress.IsItemFound(this.m_type)) {
                return;
            }
            // Full colour with a visible count needs at least one held item that is also usable
            // now. Otherwise the icon is greyed and the count is disabled.
            int numberOfItems = DragonGlobalAccessor.PlayerProgress.GetNumberOfItems(this.LootTypeToItemType(this.m_item));
            if ((numberOfItems > 0) && this.CanUseItem()) {
                this.m_image.color = Color.white;
                this.m_itemAmmount.SetEnabled(true);
            }
            else {
                this.m_image.color = this.m_greyoutColour;
                this.m_itemAmmount.SetEnabled(false);
            }
            return;
        }

        private ItemType LootTypeToItemType(LootSystem.LootItem type) {
            // Converts by subtracting 5 from the numeric value, so loot value 10 becomes item
            // value 5. This holds only while both enums keep that spacing.
            return (ItemType)((int)type-5);
        }
        
        /// <summary>
        /// Heals from SmallHeal through BigHeal are usable only while some player is damaged. All
        /// other items are always usable.
        /// </summary>
        public bool CanUseItem() {
            if ((this.m_item >= LootSystem.LootItem.SmallHeal) && (this.m_item <= LootSystem.LootItem.BigHeal)) {
                return DragonGlobalAccessor.DragonGame.IsAnyPlayerDamaged();
            }
            return true;
        }
        
        /// <summary>
        /// Until the item is found, this returns the NoItem entry, which makes CanSelect false and
        /// blanks the sprite in SetSprite.
        /// </summary>
        public override ItemLibraryEntry GetItem() {
            if (DragonGlobalAccessor.PlayerProgress != null && DragonGlobalAccessor.PlayerProgress.IsItemFound(this.m_type)) {
                return DragonGlobalAccessor.DragonGame.ItemLibrary.GetItem(this.m_item);
            }
            return LibraryItemDetailsBase.GetNull();
        }

        public override ItemLibraryEntry GetItem(ItemLibrary library) {
            return library.GetItem(this.m_item);
        }

        private void OnDestroy() {
            if (DragonGlobalAccessor.DragonGame != null) {
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= new DragonGame.OnPlayerProgressLoadCompleteHandler(this.DelayedInit);
            }
            if (DragonGlobalAccessor.PlayerProgress != null) {
                DragonGlobalAccessor.PlayerProgress.OnItemAdded -= new PlayerProgress.ItemAdded(this.OnItemAdded);
            }
            return;
        }
    }
}
