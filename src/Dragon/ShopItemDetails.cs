/*
 * Shows a shop item with its cost in three currencies. Each cost is coloured by whether the player
 * has enough, and the icon is greyed when any cost can't be met. It refreshes on resource changes
 * and on added items, and waits for player progress to load before subscribing to added items.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon {
    public class ShopItemDetails : LibraryItemDetailsBase {
        /// <summary>
        /// This hides the base constant of the same value. Cost, resource, image and text arrays
        /// all need at least three entries.
        /// </summary>
        private const int NumberOfCurrencies = 3;
        [SerializeField]
        private LootSystem.LootItem m_item;
        [SerializeField]
        private DisplayItemAmmount m_itemAmmount;
        [SerializeField]
        private Image[] m_currencyImages;
        [SerializeField]
        private TextMeshProUGUI[] m_currencyTexts;
        [SerializeField]
        private Color m_enoughResourcesColour;
        [SerializeField]
        private Color m_notEnoughResourcesColour;
        /// <summary>
        /// Set from outside through GreyoutIconColour. Until then it is the default Color, with
        /// every component zero.
        /// </summary>
        private Color m_greyoutIconColour;

        public Color GreyoutIconColour {
            set {
                this.m_greyoutIconColour = value;
            }
        }

        /// <summary>
        /// If progress isn't loaded yet, the item-added subscription is deferred to
        /// OnPlayerProgressLoadComplete. Each subscription is removed before it is added so it
        /// can't be doubled.
        /// </summary>
        private void Awake() {
            if (!DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady()) {
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= new DragonGame.OnPlayerProgressLoadCompleteHandler(this.OnPlayerProgressLoadComplete);
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += new DragonGame.OnPlayerProgressLoadCompleteHandler(this.OnPlayerProgressLoadComplete);
            }
            else {
                DragonGlobalAccessor.PlayerProgress.OnItemAdded -= new PlayerProgress.ItemAdded(this.OnItemAdded);
                DragonGlobalAccessor.PlayerProgress.OnItemAdded += new PlayerProgress.ItemAdded(this.OnItemAdded);
            }
            return;
        }


        /// <summary>
        /// Subscribes to resource changes in Start, after Awake, with the same remove-then-add
        /// pattern.
        /// </summary>
        private void Start() {
            DragonGlobalAccessor.PlayerProgress.OnResourcesChanged -= new PlayerProgress.ResourcesChanged(this.OnResourcesUpdated);
            DragonGlobalAccessor.PlayerProgress.OnResourcesChanged += new PlayerProgress.ResourcesChanged(this.OnResourcesUpdated);
            return;
        }

        private void OnPlayerProgressLoadComplete() {
            DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= new DragonGame.OnPlayerProgressLoadCompleteHandler(this.OnPlayerProgressLoadComplete);
            DragonGlobalAccessor.PlayerProgress.OnItemAdded -= new PlayerProgress.ItemAdded(this.OnItemAdded);
            DragonGlobalAccessor.PlayerProgress.OnItemAdded += new PlayerProgress.ItemAdded(this.OnItemAdded);
            return;
        }

        private void OnItemAdded(ItemType itemType, int quantity) {
            this.UpdateItemAmmount();
            return;
        }

        private void UpdateItemAmmount() {
            this.m_itemAmmount.UpdateItemAmmount(this.m_item);
            return;
        }

        public override void SetSprite() {
            base.SetSprite();
            this.UpdateResources();
            return;
        }

        /// <summary>
        /// True only if no currency cost exceeds the amount held. With costs {5,0,2} and resources
        /// {4,9,9}, the first comparison fails and it returns false.
        /// </summary>
        private bool CanPurchace(int[] itemCosts, int[] resources) {
            int index = 0;
            while (index < NumberOfCurrencies) {
                if (itemCosts[index] > resources[index]) {
                    return false;
                }
                ++index;
            }
            return true;
        }

        private void OnResourcesUpdated(LootSystem.ResourceType type, int resourceTotal, int resourceChange) {
            this.UpdateResources();
            return;
        }

        private void UpdateResources() {
            // Costs and holdings are indexed by the same currency slot within the item's resource
            // group.
            int[] cost = this.GetItem().Cost;
            int[] resourcesInGroup = DragonGlobalAccessor.PlayerProgress.GetResourcesInGroup(this.GetItem().ResourceType);
            for (int i = 0; i < NumberOfCurrencies; i++) {
                // A zero cost hides that currency slot. Otherwise the slot shows the amount,
                // coloured by whether that one currency is affordable.
                if (cost[i] == 0) {
                    this.m_currencyImages[i].gameObject.SetActive(false);
                }
                else {
                    this.m_currencyImages[i].gameObject.SetActive(true);
                    this.m_currencyTexts[i].text = cost[i].ToString();
                    this.m_currencyImages[i].color = (resourcesInGroup[i] >= cost[i]) ? this.m_enoughResourcesColour : this.m_notEnoughResourcesColour;
                }
            }
            // The icon stays white only when every currency is affordable.
            this.m_image.color = CanPurchace(cost, resourcesInGroup) ? Color.white : this.m_greyoutIconColour;
            this.UpdateItemAmmount();
            return;
        }
        
        public override ItemLibraryEntry GetItem() {
            return DragonGlobalAccessor.DragonGame.ItemLibrary.GetItem(this.m_item);
        }

        public override ItemLibraryEntry GetItem(ItemLibrary library) {
            return library.GetItem(this.m_item);
        }

        private void OnDestroy() {
            if (DragonGlobalAccessor.DragonGame != null) {
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= new DragonGame.OnPlayerProgressLoadCompleteHandler(this.OnPlayerProgressLoadComplete);
            }
            if (DragonGlobalAccessor.PlayerProgress != null) {
                DragonGlobalAccessor.PlayerProgress.OnResourcesChanged -= new PlayerProgress.ResourcesChanged(this.OnResourcesUpdated);
                DragonGlobalAccessor.PlayerProgress.OnItemAdded -= new PlayerProgress.ItemAdded(this.OnItemAdded);
            }
            return;
        }
    }
}
