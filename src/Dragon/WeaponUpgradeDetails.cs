/*
 * Shows the upgrade cost of the weapon currently held in one weapon slot of the player inventory.
 * Each currency icon is coloured by whether the player has enough of that resource. GetItem looks
 * up the held weapon's loot item in the game's item library, and costs and resources are read
 * fresh on each refresh. The display is refreshed in SetSprite and whenever PlayerProgress raises
 * OnResourcesChanged; Start subscribes to that event and OnDestroy unsubscribes. One extra icon
 * slot after the regular currencies shows the special item needed when the weapon is one level
 * below the maximum.
 */
using UnityEngine;
using TMPro;

namespace Sellaren.Dragon
{
    public class WeaponUpgradeDetails : LibraryItemDetailsBase
    {
        [SerializeField]
        protected PlayerInventoryAsset m_playerInventory;
        [SerializeField]
        private PlayerWeaponType m_weaponType;
        [SerializeField]
        private LootSystem.LootItem m_fallbackItem;
        [SerializeField]
        private Animator m_upgradeAnimator;
        [SerializeField]
        private UnityEngine.UI.Image[] m_currencyImages;
        [SerializeField]
        private TextMeshProUGUI[] m_currencyTexts;
        [SerializeField]
        private Color m_enoughResourcesColour, m_notEnoughResourcesColour;

        private int m_upgradeHash = Animator.StringToHash("Upgrade");
        private const int MAX_WEAPON_LEVEL = 3;
        /// <summary>
        /// Costs, resources and the first three icon and text slots use indices 0–2. The icon and
        /// text arrays also use index 3 for the special item, so they need at least four entries.
        /// </summary>
        private const int NUMBER_OF_CURRENCIES = 3;//3rd index is special item for level 2 weapon upgrades

        private Color m_greyoutIconColour;
        public Color GreyoutIconColour { set { m_greyoutIconColour = value; } }

        void Start()
        {
            // Removing the handler before adding it keeps at most one subscription for this
            // component.
            DragonGlobalAccessor.PlayerProgress.OnResourcesChanged -= OnResourcesUpdated;
            DragonGlobalAccessor.PlayerProgress.OnResourcesChanged += OnResourcesUpdated;
        }
        public override void SetSprite()
        {
            base.SetSprite();
            // When GetItem yields the library's null entry, the option is made non-interactable.
            bool greyOut = GetItem() == LibraryItemDetailsBase.GetNull();
            Selectable.interactable = !greyOut;
            UpdateResources();
        }
        /// <summary>
        /// Only the three regular currencies are compared; the special item slot plays no part in
        /// this check.
        /// </summary>
        bool CanPurchace(int[] itemCosts, int[] resources)
        {
            for(int i = 0; i < NUMBER_OF_CURRENCIES; i++)
            {
                if (itemCosts[i] > resources[i]) return false;
            }
            return true;
        }

        void OnDestroy()
        {
            if (DragonGlobalAccessor.PlayerProgress != null)
            {
                DragonGlobalAccessor.PlayerProgress.OnResourcesChanged -= OnResourcesUpdated;
            }
        }

        void OnResourcesUpdated(LootSystem.ResourceType type, int resourceTotal, int resourceChange)
        {
            UpdateResources();
        }

        public void Upgrade()
        {
            m_upgradeAnimator.SetTrigger(m_upgradeHash);
        }

        void UpdateResources()
        {
            //deal with cost of weapon upgrade
            int[] cost = GetItem().Cost;
            // The resources are taken for the item's resource type and compared index by index
            // with the cost array.
            int[] resources = DragonGlobalAccessor.PlayerProgress.GetResourcesInGroup(GetItem().ResourceType);
            for (int i = 0; i < NUMBER_OF_CURRENCIES; i++)
            {
                // A zero cost hides the icon and leaves its text untouched.
                if (cost[i] == 0)
                {
                    m_currencyImages[i].gameObject.SetActive(false);
                }
                else
                {
                    m_currencyImages[i].gameObject.SetActive(true);
                    m_currencyTexts[i].text = cost[i].ToString();
                    m_currencyImages[i].color = (resources[i] >= cost[i]) ? m_enoughResourcesColour : m_notEnoughResourcesColour;
                }
            }
            //deal with special item for level 2 weapons
            if (m_playerInventory.currentWeapons[(int)m_weaponType] == null)
            {
                m_currencyImages[NUMBER_OF_CURRENCIES].gameObject.SetActive(false);
            }
            else if (m_playerInventory.currentWeapons[(int)m_weaponType].Stats.weaponLevel == MAX_WEAPON_LEVEL-1)
            {
                m_currencyImages[NUMBER_OF_CURRENCIES].gameObject.SetActive(true);
                bool has = DragonGlobalAccessor.PlayerProgress.HasSpecialWeaponCraftable(m_weaponType);
                m_currencyTexts[NUMBER_OF_CURRENCIES].text = (has ? 1 : 0) + "/1";
                m_currencyImages[NUMBER_OF_CURRENCIES].color = has ? m_enoughResourcesColour : m_notEnoughResourcesColour;
            }
            else
            {
                m_currencyImages[NUMBER_OF_CURRENCIES].gameObject.SetActive(false);
            }
            //deal with whether you can upgrade this weapon or not
            if (DragonGlobalAccessor.PlayerProgress.GetWeaponLevel(m_weaponType) > 0)
            {
                m_image.color = CanPurchace(cost, resources) ? Color.white : m_greyoutIconColour;
            }
        }

        PlayerWeaponType LootItemToWeaponType(LootSystem.LootItem lootItem)
        {
            // All three level variants of a weapon map to the same type; any other loot item logs
            // an error and yields Axe.
            switch(lootItem)
            {
                case LootSystem.LootItem.AxeLevel_1:
                case LootSystem.LootItem.AxeLevel_2:
                case LootSystem.LootItem.AxeLevel_3:
                    return PlayerWeaponType.Axe;
                case LootSystem.LootItem.HammerLevel_1:
                case LootSystem.LootItem.HammerLevel_2:
                case LootSystem.LootItem.HammerLevel_3:
                    return PlayerWeaponType.Hammer;
                case LootSystem.LootItem.SwordLevel_1:
                case LootSystem.LootItem.SwordLevel_2:
                case LootSystem.LootItem.SwordLevel_3:
                    return PlayerWeaponType.Sword;
            };
            Debug.LogError("LootItem not able to convert to weapon type.");
            return PlayerWeaponType.Axe;
        }

        public override ItemLibraryEntry GetItem()
        {
            return DragonGlobalAccessor.DragonGame.ItemLibrary.GetItem(GetWeapon());
        }

        /// <summary>
        /// This overload ignores the held weapon and always resolves the serialized fallback item.
        /// </summary>
        public override ItemLibraryEntry GetItem(ItemLibrary library)
        {
            return library.GetItem(m_fallbackItem);
        }
        LootSystem.LootItem GetWeapon()
        {
            // An empty slot gives NoItem, which GetItem passes on to the library.
            Weapon weapon = m_playerInventory.currentWeapons[(int)m_weaponType];
            if (weapon != null)
            {
                return weapon.Stats.lootItemType;
            }
            return LootSystem.LootItem.NoItem;
        }
    }
}
