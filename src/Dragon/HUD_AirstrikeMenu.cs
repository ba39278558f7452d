/*
 * Runs a pause menu where the player picks one of five airstrike panels and launches an airstrike.
 * On opening, it pauses the game without a menu, pushes a mixer snapshot, plays the open sound,
 * triggers the Show animation and restores or picks a selection. While the menu is open, DoUpdate
 * moves the selection with the left and right D-pad and sends pressed global actions to
 * ExecuteMenuAction. Close only triggers the Hide animation, and the public ClosingAirstrikesHUD
 * then pops the snapshot and calls CloseMenu. UseAirstrike pops the snapshot and closes directly,
 * and OnClosingMenu unpauses the game.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class HUD_AirstrikeMenu : FrontendMenu
    {
        [SerializeField]
        private HUD_AirstrikePannel[] m_airstrikePannels;
        [SerializeField]
        private PlayerInventoryAsset m_playerInventory;
        [SerializeField]
        private DisplayBox m_displayBox;
        [SerializeField]
        private Vector3 m_descriptionBoxOffset;
        [SerializeField]
        private Animator m_myAnimator;

        [SerializeField]
        private PostFabricEvent m_sndMenuOpen;
        [SerializeField]
        private PostFabricEvent m_sndMenuCursor;
        [SerializeField]
        private PostFabricEvent m_sndMenuSelect;
        [SerializeField]
        private PostFabricEvent m_sndMenuClose;
        [SerializeField]
        private MixerEventTrigger m_mixAirstrikeMenu;

        /// <summary>
        /// Index of the highlighted panel. It is -1 until the first open and is kept between opens,
        /// so the last choice comes back while it is still unlocked.
        /// </summary>
        private int m_selectedIndex = -1;
        private int m_ShowHash = Animator.StringToHash("Show");
        private int m_HideHash = Animator.StringToHash("Hide");

        /// <summary>
        /// ExecuteMenuAction casts MenuActionType to this enum, so these numbers must match the
        /// menu action values set in the action definitions.
        /// </summary>
        public enum AirstrikeMenuAction
        {
            Close = 0,
            UseAirstrike
        }

        public override void OnLostFocus()
        {
            SetMenuActive(false, false);
        }

        protected override void OnMenuOpen(bool justOpened)
        {
            DragonGlobalAccessor.DragonGame.PauseNoMenu();

            if (m_mixAirstrikeMenu != null)
            {
                m_mixAirstrikeMenu.PushSnapshot();
            }

            if (m_sndMenuOpen != null)
            {
                m_sndMenuOpen.PlayEvent();
            }

            base.OnMenuOpen(justOpened);
            m_myAnimator.SetTrigger(m_ShowHash);

            PlayerProgress pp = DragonGlobalAccessor.PlayerProgress;
            // Keeps the previous selection unless there was none or its airstrike is now locked,
            // and otherwise takes the first unlocked panel in order. Example: with panels 0 and 1
            // locked and 2 unlocked, the index becomes 2.
            if (m_selectedIndex == -1 || !pp.IsAirstrikeUnlocked(m_airstrikePannels[m_selectedIndex].Type))
            {
                for (int i = 0; i < 5; ++i)
                {
                    if (pp.IsAirstrikeUnlocked(m_airstrikePannels[i].Type))
                    {
                        m_selectedIndex = i;
                        break;
                    }
                }
            }

            // Deselects every other panel and activates only unlocked ones; UpdatePannel later
            // uses IsActive to skip the locked ones.
            for (int i = 0; i < 5; ++i)
            {
                if (i != m_selectedIndex)
                    m_airstrikePannels[i].DeSelect();
                m_airstrikePannels[i].SetActive(pp.IsAirstrikeUnlocked(m_airstrikePannels[i].Type));
            }

            m_airstrikePannels[m_selectedIndex].Select();
            StartCoroutine(ShowDisplayBox());
        }

        public override void DoUpdate()
        {
            base.DoUpdate();

            if (DragonGlobalAccessor.DragonInputManager.CheckForDPadPressedDirection(SellarenInputManager.DPadDirection.Right, false))
            {
                UpdatePannel(1);
            }
            if (DragonGlobalAccessor.DragonInputManager.CheckForDPadPressedDirection(SellarenInputManager.DPadDirection.Left, false))
            {
                UpdatePannel(-1);
            }

            for (int i = 0; i < globalActionDefinitions.Count; i++)
            {
                if (globalActionDefinitions[i].active && DragonGlobalAccessor.DragonInputManager.WasActionPressed((int)globalActionDefinitions[i].inputActionTagIndex))
                {
                    ExecuteMenuAction(globalActionDefinitions[i].menuAction);
                }
            }
        }

        /// <summary>
        /// Refreshes the HUD inventory entry for the selected type and waits one frame before
        /// filling the description box. The selected index is read again after the wait, so a
        /// selection change in between shows the newer panel.
        /// </summary>
        private IEnumerator ShowDisplayBox()
        {
            DragonGlobalAccessor.DragonGameUIManager.HUDManager.UpdateAirstrikeInInventory(m_airstrikePannels[m_selectedIndex].Type, 0);
            yield return null;
            m_displayBox.gameObject.SetActive(true);
            m_displayBox.SetText(m_airstrikePannels[m_selectedIndex].Name, m_airstrikePannels[m_selectedIndex].Description, LocalizationType.Menu);
        }
            
        private void UpdatePannel(int change)
        {
            int temp = m_selectedIndex;
            // Steps from the current index in the given direction, skips inactive panels and stops
            // at the first active one or at the array edge, with no wrap-around. Example: index 1
            // with change -1 checks 0, then -1 is out of range, so with panel 0 inactive the
            // selection stays 1.
            for (int i = 1; i < 5; ++i)
            {
                int newPannel = m_selectedIndex + change * i;
                if (newPannel >= 0 && newPannel < 5)
                {
                    if (m_airstrikePannels[newPannel].IsActive())
                    {
                        m_selectedIndex = newPannel;
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            // Only an actual move swaps the highlight, plays the cursor sound and refreshes the
            // description box.
            if (temp != m_selectedIndex)
            {
                m_airstrikePannels[temp].DeSelect();
                m_airstrikePannels[m_selectedIndex].Select();

                if (m_sndMenuCursor != null)
                {
                    m_sndMenuCursor.PlayEvent();
                }

                StartCoroutine(ShowDisplayBox());
            }
        }

        protected override void ExecuteMenuAction(MenuActionType actionType)
        {
            switch ((AirstrikeMenuAction)actionType)
            {
                case AirstrikeMenuAction.Close:
                    // Close is ignored while layer 0 is still in the DragonStrike_shows state.
                    // Otherwise HideMenu only starts the Hide animation, and the menu itself
                    // closes in ClosingAirstrikesHUD.
                    if (!m_myAnimator.GetCurrentAnimatorStateInfo(0).IsName("DragonStrike_shows"))
                    {
                        HideMenu();
                    }
                    break;
                case AirstrikeMenuAction.UseAirstrike:
                    // Launches the airstrike in the first inventory slot. If that slot is empty,
                    // the menu still pops the snapshot and closes, but plays no select sound.
                    Airstrike strike = m_playerInventory.currentAirstrikes[0];
                    if (strike != null)
                    {
                        if (m_sndMenuSelect != null)
                        {
                            m_sndMenuSelect.PlayEvent();
                        }
                        AirstrikeEvents.StartAirstrike(strike);
                    }
                    if (m_mixAirstrikeMenu != null)
                    {
                        m_mixAirstrikeMenu.PopSnapshot();
                    }
                    CloseMenu();
                    break;
                default:
                    break;
            }
        }

        private void HideMenu()
        {
            m_myAnimator.SetTrigger(m_HideHash);
        }

        /// <summary>
        /// Finishes the Hide path: plays the close sound, pops the mixer snapshot pushed in
        /// OnMenuOpen, then closes the menu.
        /// </summary>
        public void ClosingAirstrikesHUD()
        {
            if (m_sndMenuClose != null)
            {
                m_sndMenuClose.PlayEvent();
            }
            if (m_mixAirstrikeMenu != null)
            {
                m_mixAirstrikeMenu.PopSnapshot();
            }
            CloseMenu();
        }

        /// <summary>
        /// Undoes the PauseNoMenu call made in OnMenuOpen.
        /// </summary>
        protected override void OnClosingMenu()
        {
            base.OnClosingMenu();
            DragonGlobalAccessor.DragonGame.UnpauseNoMenu();
        }
    }
}
