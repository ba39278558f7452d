/*
 * Shows the sprites of the three player weapons in the HUD, along with the swap-weapon prompt.
 * Once player progress has loaded, DelayedStart hooks weapon level and equipped weapon changes and
 * draws once; every change redraws through SetImages. SetImages takes each sprite from the item
 * library entry of the weapon in that inventory slot and counts the empty slots to decide
 * visibility.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
    public class HUD_SetWeaponImages : MonoBehaviour
    {
        [SerializeField]
        private PlayerInventoryAsset m_inventoryAsset;

        [SerializeField]
        [Tooltip("Order is synced PlayerWeaponType enum: Axe, Hammer, Sword.")]
        private Image[] m_weaponImages;

        [SerializeField]
        private GameObject m_swapWeaponButtonPrompt;

        /// <summary>
        /// Kept so OnDestroy can unhook from the same progress object DelayedStart subscribed to.
        /// </summary>
        private PlayerProgress m_progress;

        public void Start()
        {
            if (DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady())
            {
                DelayedStart();
            }
            else
            {
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += DelayedStart;
            }
        }

        private void DelayedStart()
        {
            DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= DelayedStart;
            m_progress = DragonGlobalAccessor.PlayerProgress;
            m_progress.OnWeaponLevelChanged += OnWeaponLevelChanged;
            m_progress.OnEquippedWeaponChanged += OnEquippedWeaponChanged;

            SetImages();
        }

        private void OnWeaponLevelChanged(PlayerWeaponType weaponType, int level)
        {
            SetImages();
        }

        private void OnEquippedWeaponChanged(PlayerWeaponType weaponType)
        {
            SetImages();
        }

        public void SetImages()
        {
            PlayerProgress progress = DragonGlobalAccessor.PlayerProgress;
            // Counts empty slots among the three weapon slots; an empty slot keeps whatever sprite
            // its image last had.
            int weaponsNotLeveledCounter = 0;
            for (int i = 0; i < 3; ++i)
            {
                Weapon weapon = m_inventoryAsset.currentWeapons[i];
                if (weapon != null)
                {
                    m_weaponImages[i].sprite = DragonGlobalAccessor.DragonGame.ItemLibrary.GetItem(weapon.Stats.lootItemType).Sprite;
                }
                else
                {
                    ++weaponsNotLeveledCounter;
                }
            }

            // Visibility changes only while the human is the current exploration player, and the
            // object hides when all three slots are empty. With the dragon current, the active
            // state is left as it is.
            if (DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayerType() == ExplorationCharacterType.Human)
            {
                gameObject.SetActive(weaponsNotLeveledCounter < 3);
            }

            // The prompt needs at most one empty slot, that is at least two weapons. Example: two
            // weapons give a counter of 1 and show it, while one weapon gives 2 and hides it.
            m_swapWeaponButtonPrompt.SetActive(weaponsNotLeveledCounter <= 1);
        }

        private void OnDestroy()
        {
            if (DragonGlobalAccessor.DragonGame != null)
            {
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= DelayedStart;
            }
            if (m_progress != null)
            {
                m_progress.OnWeaponLevelChanged -= OnWeaponLevelChanged;
                m_progress.OnEquippedWeaponChanged -= OnEquippedWeaponChanged;
            }
        }
    }
}
