/*
 * Drives the HUD quick-use health button, which shows the smallest healing item the player holds
 * and its count. Start refreshes the button at once, then, once player progress has loaded, hooks
 * health changes of the human and dragon combat handlers and the item-added event. Each of those
 * events calls UpdateState, which shows the button as usable, greyed out or hidden from the
 * inventory counts and whether anyone is damaged. OnDestroy removes the same handlers, guarding
 * each source that may already be gone.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
    public class HUD_ItemQuickUse : BaseObject
    {
        [SerializeField]
        private PlayerInventoryAsset m_inventory;

        [SerializeField]
        private ItemLibrary m_itemLibrary;
        
        [SerializeField]
        private Image m_image;
        
        [SerializeField]
        private GameObject m_buttonObject;
                
        [SerializeField]
        private DisplayItemAmmount m_itemAmmount;

        /// <summary>
        /// Found in Start among m_buttonObject's children and used by UpdateState to switch the
        /// press-and-fill visual on or off.
        /// </summary>
        private PlatformButtonFillImage m_buttonFillObj;

        [SerializeField]
        private Color m_greyoutColour = Color.grey;

		protected override void Start ()
        {
            // The button is activated first because GetComponentInChildren skips inactive objects
            // by default, so the lookup on the next line needs it active.
            m_buttonObject.SetActive(true);
            m_buttonFillObj = m_buttonObject.transform.GetComponentInChildren<PlatformButtonFillImage>();
            // OnItemAdded ignores both arguments, so this only runs UpdateState once against the
            // current inventory.
            OnItemAdded(ItemType.SmallHeal, 0);


            if(DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady())
            {
                DelayedStart();
            }
            else
            {
                // Removing before adding leaves exactly one registration; DelayedStart removes it
                // again when it runs.
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= DelayedStart;
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += DelayedStart;
            }
            
            m_itemAmmount.UpdateItemAmmount(FindSmallestHealthItem());
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Re-hooks health events each time the object is enabled, but only once the human
            // exploration player exists. The remove-then-add in SetupHealthDelegates keeps
            // repeated enables from stacking handlers.
            if(DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType (ExplorationCharacterType.Human) != null)
            {
                SetupHealthDelegates();
            }
        }

        private void DelayedStart()
        {
            DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= DelayedStart;
            SetupHealthDelegates();
            DragonGlobalAccessor.PlayerProgress.OnItemAdded -= OnItemAdded;
            DragonGlobalAccessor.PlayerProgress.OnItemAdded += OnItemAdded;
        }

        /// <summary>
        /// Both players share one handler, so damage or healing on either the human or the dragon
        /// refreshes the button.
        /// </summary>
        private void SetupHealthDelegates()
        {
            DragonGame game = DragonGlobalAccessor.DragonGame;
            CombatHandler human = game.GetExplorationPlayerOfType(ExplorationCharacterType.Human).GetCombatHandler();
            CombatHandler dragon = game.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon).GetCombatHandler();

            human.OnHealthChanged -= OnPlayerHealthChanged;
            human.OnHealthChanged += OnPlayerHealthChanged;

            dragon.OnHealthChanged -= OnPlayerHealthChanged;
            dragon.OnHealthChanged += OnPlayerHealthChanged;
        }

        /// <summary>
        /// Each removal is guarded because the game, either player, its combat handler or player
        /// progress may already be gone during teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            DragonGame game = DragonGlobalAccessor.DragonGame;
            if (game != null)
            {
                game.OnPlayerProgressLoadComplete -= DelayedStart;
                Player humanPlayer = game.GetExplorationPlayerOfType(ExplorationCharacterType.Human);
                if (humanPlayer != null && humanPlayer.GetCombatHandler() != null)
                {
                    humanPlayer.GetCombatHandler().OnHealthChanged -= OnPlayerHealthChanged;
                }
                Player dragonPlayer = game.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon);
                if (dragonPlayer != null && dragonPlayer.GetCombatHandler() != null)
                {
                    dragonPlayer.GetCombatHandler().OnHealthChanged -= OnPlayerHealthChanged;
                }
            }
            if (DragonGlobalAccessor.PlayerProgress != null)
            {
                DragonGlobalAccessor.PlayerProgress.OnItemAdded -= OnItemAdded;
            }
        }

        private void OnPlayerHealthChanged(int newHealth, int oldHealth)
        {
            UpdateState();
        }

        private void OnItemAdded(ItemType itemType, int quantity)
        {
            UpdateState();
        }

        private void UpdateState()
        {
            LootSystem.LootItem smallestHealthItem = FindSmallestHealthItem();
            m_itemAmmount.UpdateItemAmmount(smallestHealthItem);

            // Usable state: a heal item is in stock and IsAnyPlayerDamaged is true. The icon is
            // full white with that item's sprite, the fill is active and the count is enabled.
            if (smallestHealthItem != LootSystem.LootItem.NoItem && DragonGlobalAccessor.DragonGame.IsAnyPlayerDamaged()) 
            {
                m_buttonObject.SetActive(true);
                m_buttonFillObj.SetAsActive(true);
                m_image.color = Color.white;
                m_image.sprite = m_itemLibrary.GetItem(smallestHealthItem).Sprite;
                m_itemAmmount.SetEnabled(true);
            }
            else if (HasFoundAnyHealthItem()) 
            {
                m_buttonObject.SetActive(true);
                m_buttonFillObj.SetAsActive(false);
                m_image.color = m_greyoutColour; 

                if (smallestHealthItem == LootSystem.LootItem.NoItem)
                {
                    m_image.sprite = m_itemLibrary.GetItem(LootSystem.LootItem.SmallHeal).Sprite;
                }
                else
                {
                    m_image.sprite = m_itemLibrary.GetItem(smallestHealthItem).Sprite;
                }

                m_itemAmmount.SetEnabled(false);
            }
            else
            {
                // Hidden state: no heal item of any size has ever been found.
                m_buttonFillObj.SetAsActive(false);
                m_buttonObject.SetActive(false);
                m_itemAmmount.SetEnabled(false);
            }
        }

        private bool HasFoundAnyHealthItem()
        {
            return m_inventory.HasPlayerFoundItem(ItemType.SmallHeal)
                || m_inventory.HasPlayerFoundItem(ItemType.MediumHeal)
                || m_inventory.HasPlayerFoundItem(ItemType.BigHeal);
        }

        /// <summary>
        /// Checks small, then medium, then big heals and returns the first with a count above zero.
        /// Example: 0 small and 2 medium gives MediumHeal; all zero gives NoItem.
        /// </summary>
        private LootSystem.LootItem FindSmallestHealthItem()
        {
            if (m_inventory.GetItemCount(ItemType.SmallHeal) > 0)
            {
                return LootSystem.LootItem.SmallHeal;
            }
            else if (m_inventory.GetItemCount(ItemType.MediumHeal) > 0)
            {
                return LootSystem.LootItem.MediumHeal;
            }
            else if (m_inventory.GetItemCount(ItemType.BigHeal) > 0)
            {
                return LootSystem.LootItem.BigHeal;
            }

            return LootSystem.LootItem.NoItem;
        }
    }
}
