/*
 * Runs the in-game pause screen as a paged container. Pausing pushes this menu on the stack, plays
 * the background open animation, then pushes the sub-menu at m_menuIndex from subMenuDefinitions.
 * While the menu is open, next and previous input step that index and swap the pushed sub-menu.
 * The same index selects the category header from m_categories and the page-counter trigger, so
 * both arrays must follow the sub-menu order. Show and Hide run as coroutines on the game's
 * runner, their handles act as busy flags, and each waits for the other to finish before
 * animating.
 */
namespace Sellaren.Dragon
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Timeline;
    using Rewired;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.Playables;
    using System;
    using TMPro;

    public class DragonPauseMenu : FrontendMenu
    {
        /// <summary>
        /// Look of one page in the category header; m_categories is indexed by the same number as
        /// subMenuDefinitions.
        /// </summary>
        [System.Serializable]
        private class CategoryData
        {
            public string TextID;
            public Sprite Sprite;
            public Color BannerColor = Color.white;
        }

        [SerializeField] private GameObject m_prevMenuButton;
        [SerializeField] private GameObject m_nextMenuButton;

        [SerializeField] private Animator m_pageCounter;
        [SerializeField] private GameObject m_pageCounterPage4;
        /// <summary>
        /// Page counter triggers for four pages, picked by sub-menu index in UpdatePageCounter, so
        /// sub-menu indices above 3 have no trigger.
        /// </summary>
        private int[] m_pageCounterAnimTriggers = {
                                                    Animator.StringToHash("Page1"),
                                                    Animator.StringToHash("Page2"),
                                                    Animator.StringToHash("Page3"),
                                                    Animator.StringToHash("Page4")
                                                };

        [Header("Category")]
        [SerializeField] private CategoryData[] m_categories;
        [SerializeField] private Image m_categoryIcon;
        [SerializeField] private Image m_categoryBanner;
        [SerializeField] private Image m_categoryBackground;
        [SerializeField] private TextMeshProUGUI m_categoryText;

        [Space(15)]
        [SerializeField] private float m_openAnimationTime = 0.25f;
        [SerializeField] private float m_closeAnimationTime = 0.25f;

        [SerializeField] private PostFabricEvent m_gamePauseSnd;
        [SerializeField] private PostFabricEvent m_gameUnpauseSnd;
        [SerializeField] private MixerEventTrigger m_gamePauseSnapshot;

        /// <summary>
        /// Current page, used as the index into subMenuDefinitions and m_categories, and, after the
        /// terror-mail shift, into m_pageCounterAnimTriggers.
        /// </summary>
        private int m_menuIndex;
        private DragonInputManager m_dragonInput;
        /// <summary>
        /// Both stay -1 when Start finds no matching prefab.
        /// </summary>
        private int m_terrorMailMenuIndex = -1, m_mainMenuSubIndex = -1;
        private bool m_terrorMailMenuEnabled = false;
        private SellarenInputManager m_inputManager;
        private bool m_menuOpened = false;
        [SerializeField] private GameObject[] m_pageSwitchElements;

        private int m_openHash = Animator.StringToHash("Open");
        private int m_closeHash = Animator.StringToHash("Close");
        private int m_openImmediatelyHash = Animator.StringToHash("OpenImmediately");

        /// <summary>
        /// Each is non-null while its coroutine runs; Show, Hide and DoUpdate read them as busy
        /// flags.
        /// </summary>
        private Coroutine m_showMenuCoroutine = null;
        private Coroutine m_hideMenuCoroutine = null;

        [SerializeField] private Animator m_backgroundAnimator;

        protected override void Start()
        {
            base.Start();

            // Later matches overwrite earlier ones, so the last options or terror-mail prefab in
            // the list wins.
            for (int i = 0; i < subMenuDefinitions.Count; i++)
            {
                if (subMenuDefinitions[i].prefab != null)
                {
                    if (subMenuDefinitions[i].prefab.GetComponent<PauseOptionsMenu>())
                    {
                        m_mainMenuSubIndex = i;
                    }
                    else if (subMenuDefinitions[i].prefab is TerrorMailSelectMenu)
                    {
                        m_terrorMailMenuIndex = i;
                    }
                }
            }

            // A direct cast yields null only when no input manager is set; an object of another
            // type throws before the check is reached.
            m_dragonInput = (DragonInputManager)GlobalAccessor.InputManager;

            if (m_dragonInput == null)
            {
                Debug.LogError("NO INPUT IN DRAGON GAME!!!");
            }

            // Removing the handler before adding it keeps a single subscription if Start runs more
            // than once.
            GlobalAccessor.Game.OnGamePaused -= OnGamePaused;
            GlobalAccessor.Game.OnGamePaused += OnGamePaused;

            DragonGlobalAccessor.DragonGame.m_pauseManager = this;
            m_inputManager = GlobalAccessor.InputManager;

            // Unity stops a component's coroutines when its object is deactivated, so this is run
            // on the game's runner; the one-frame wait leaves the menu active through its first
            // frame.
            DragonGlobalAccessor.DragonGame.StartCoroutine(DelayedDeactivation());
        }

        IEnumerator DelayedDeactivation()
        {
            yield return null;
            gameObject.SetActive(false);
        }

        public override void OnLostFocus()
        {
            SetMenuActive(false, false);
        }

        protected override void OnMenuOpen(bool justOpened)
        {
            // While flying, the menu is pinned to the options page and the paging controls and
            // counter are hidden.
            if (DragonGlobalAccessor.DragonGame.GameState == GameState.Flying)
            {
                m_menuIndex = m_mainMenuSubIndex;
                m_prevMenuButton.SetActive(false);
                m_nextMenuButton.SetActive(false);
                m_pageCounter.gameObject.SetActive(false);
                m_terrorMailMenuEnabled = false;
            }
            else
            {
                m_prevMenuButton.SetActive(true);
                m_nextMenuButton.SetActive(true);
                m_pageCounter.gameObject.SetActive(true);

                m_terrorMailMenuEnabled = DragonGlobalAccessor.PlayerProgress.HasFoundAnyTerrorMail();
                m_pageCounterPage4.SetActive(m_terrorMailMenuEnabled);
                
                // The terror-mail page is skipped until some mail has been found; stepping back
                // one page wraps, e.g. with 4 pages and terror index 3, (3 + 4 - 1) % 4 = 2.
                if (!m_terrorMailMenuEnabled && m_menuIndex == m_terrorMailMenuIndex)
                {
                    m_menuIndex = (m_menuIndex + subMenuDefinitions.Count - 1) % subMenuDefinitions.Count;
                }

                UpdatePageCounter();
            }

            UpdateCategory();
            base.OnMenuOpen(justOpened);

            // Lets DoUpdate start handling page switches.
            m_menuOpened = true;
        }

        

        public void HidePageSwitchElements()
        {
            for (int i = 0; i < m_pageSwitchElements.Length; i++)
            {
                m_pageSwitchElements[i].SetActive(false);
            }
        }

        public void ShowPageSwitchElements()
        {
            for (int i = 0; i < m_pageSwitchElements.Length; i++)
            {
                m_pageSwitchElements[i].SetActive(true);
            }
        }

        protected override void OnClosingMenu()
        {
            base.OnClosingMenu();

            m_menuOpened = false;

        }

        public override void DoUpdate()
        {
            base.DoUpdate();

            // Paging is ignored while a show or hide is running, or outside the exploration state.
            if (m_menuOpened && m_showMenuCoroutine == null && m_hideMenuCoroutine == null && DragonGlobalAccessor.DragonGame.IsInExplorationState())
            {
                if (m_inputManager.nextWasPressed || m_inputManager.previousWasPressed)
                {
                    // Adding Count - 1 steps back one page without going negative: with 4 pages,
                    // previous from 0 gives (0 + 3) % 4 = 3.
                    int direction = m_inputManager.nextWasPressed ? 1 : subMenuDefinitions.Count - 1;

                    m_menuIndex = (m_menuIndex + direction) % subMenuDefinitions.Count;
                    
                    // One extra step skips the hidden terror-mail page; previous from 0 landing on
                    // terror index 3 moves on to (3 + 3) % 4 = 2.
                    if (!m_terrorMailMenuEnabled && m_menuIndex == m_terrorMailMenuIndex)
                    {
                        m_menuIndex = (m_menuIndex + direction) % subMenuDefinitions.Count;
                    }

                    UpdatePageCounter();
                    UpdateCategory();
                    UIAudioEvents.PlayUIAudioEvent(UIAudioEvent.PageSwitch);

                    // The current sub-menu is closed before the new page's type is pushed, so only
                    // one page sits above this menu.
                    MenuManager.Instance.CurrentMenu.OnLostFocus();
                    MenuManager.Instance.CurrentMenu.CloseMenu();
                    // The prefab's component only supplies the type that MenuManager pushes.
                    FrontendMenu tmp = subMenuDefinitions[m_menuIndex].prefab.GetComponent<FrontendMenu>();
                    MenuManager.Instance.PushMenu(tmp.GetType());
                    MenuManager.Instance.UpdateInputBar();
                    
                }
            }
        }

        private void UpdatePageCounter()
        {
            int index = m_menuIndex;
            // With the terror-mail page hidden, later pages move down one counter slot: terror
            // index 1 and page 2 gives (2 + 4 - 1) % 4 = 1, the Page2 trigger.
            if (!m_terrorMailMenuEnabled && index >= m_terrorMailMenuIndex)
            {
                index = (index + m_pageCounterAnimTriggers.Length - 1) % m_pageCounterAnimTriggers.Length;
            }

            m_pageCounter.SetTrigger(m_pageCounterAnimTriggers[index]);
        }

        public void UpdateCategory()
        {
            m_categoryIcon.sprite = m_categories[m_menuIndex].Sprite;
            m_categoryBanner.color = m_categories[m_menuIndex].BannerColor;
            m_categoryBackground.color = m_categories[m_menuIndex].BannerColor;
            m_categoryText.text = TextUtils.Translate(m_categories[m_menuIndex].TextID, LocalizationType.Menu);
        }

        /// <summary>
        /// This overload reads the entry Count places past index, so m_categories needs more
        /// entries than there are sub-menus; index 0 with 4 sub-menus reads entry 4.
        /// </summary>
        public void UpdateCategory(int index)
        {
            index += subMenuDefinitions.Count;
            m_categoryIcon.sprite = m_categories[index].Sprite;
            m_categoryBanner.color = m_categories[index].BannerColor;
            m_categoryBackground.color = m_categories[index].BannerColor;
            m_categoryText.text = TextUtils.Translate(m_categories[index].TextID, LocalizationType.Menu);
        }

        public override void OnGotFocus()
        {
            base.OnGotFocus();

            // Regaining focus while open snaps the background straight to its open state instead
            // of replaying the open animation.
            if (m_menuOpened)
            {
                OpenMenuImmediately();
            }

        }

        /// <summary>
        /// Unlike OnGamePaused, this runs Show on this component and leaves m_showMenuCoroutine
        /// null, so StopAllCoroutines here can cancel it.
        /// </summary>
        public void ShowMenu()
        {
            gameObject.SetActive(true);
            StartCoroutine(Show());
        }

        /// <summary>
        /// When changingPauseMenu is set, the mixer snapshot push is skipped; OnGameResumed skips
        /// the matching pop, so pushes and pops stay paired.
        /// </summary>
        public void OnGamePaused(bool changingPauseMenu)
        {
            MenuManager.Instance.PushMenu(typeof(DragonPauseMenu));
            DragonGlobalAccessor.DragonGameUIManager.HideAllMenus(true);
            
            // The resume handler is added on each pause and removes itself in OnGameResumed.
            GlobalAccessor.Game.OnGameResumed -= OnGameResumed;
            GlobalAccessor.Game.OnGameResumed += OnGameResumed;

            // Stops only coroutines started on this component; Show and Hide running on the game's
            // runner continue.
            StopAllCoroutines();

            // A show already in progress is not started a second time.
            if (m_showMenuCoroutine == null)
            {
                m_showMenuCoroutine = DragonGlobalAccessor.DragonGame.StartCoroutine(Show());
            }
            m_gamePauseSnd.PlayEvent();

            if (!changingPauseMenu)
            {
                m_gamePauseSnapshot.PushSnapshot();
            }

        }

        public void OpenMenuImmediately()
        {
            m_backgroundAnimator.SetTrigger(m_openImmediatelyHash);
        }

        public IEnumerator Show()
        {
            // Waits out a running Hide so the open trigger is not fired during the close.
            while (m_hideMenuCoroutine != null)
            {
                yield return null;
            }

            m_backgroundAnimator.SetTrigger(m_openHash);

            // WaitForSecondsRealtime counts unscaled time, so this wait is unaffected by the time
            // scale.
            yield return new WaitForSecondsRealtime(m_openAnimationTime);

            // The page sub-menu is pushed only after the open animation time has passed.
            FrontendMenu tmp = subMenuDefinitions[m_menuIndex].prefab.GetComponent<FrontendMenu>();
            MenuManager.Instance.PushMenu(tmp.GetType());

            m_showMenuCoroutine = null;
        }

        public void OnGameResumed(bool changingPauseMenu)
        {
            // Unsubscribing here means each pause produces a single resume.
            GlobalAccessor.Game.OnGameResumed -= OnGameResumed;

            if (m_hideMenuCoroutine == null)
            {
                m_hideMenuCoroutine = DragonGlobalAccessor.DragonGame.StartCoroutine(Hide());
            }

            if (MenuManager.Instance.IsInMenuStack(typeof(PauseOptionsMenu)))
            {
                MenuManager.Instance.GetMenu(typeof(PauseOptionsMenu)).CloseMenu();
            }

            m_gameUnpauseSnd.PlayEvent();

            if (!changingPauseMenu)
            {
                m_gamePauseSnapshot.PopSnapshot();
            }
        }

        public IEnumerator Hide()
        {
            // A terror-mail display on top of the stack delays the hide until it is no longer on
            // top.
            while (MenuManager.Instance.IsMenuStackTop(typeof(TerrorMailDisplay)))
            {
                yield return null;
            }

            // A running Show must push its sub-menu first; otherwise that push would land after
            // the close below.
            while (m_showMenuCoroutine != null)
            {
                yield return null;
            }

            if (MenuManager.Instance.IsMenuStackTop(typeof(PopupDialog)))
            {
                MenuManager.Instance.GetMenu(typeof(PopupDialog)).CloseMenu();
            }

            // The current menu loses focus before its page is closed, matching the order used when
            // paging in DoUpdate.
            MenuManager.Instance.CurrentMenu.OnLostFocus();
            FrontendMenu tmp = subMenuDefinitions[m_menuIndex].prefab.GetComponent<FrontendMenu>();

            if (MenuManager.Instance.IsInMenuStack(tmp.GetType()))
            {
                MenuManager.Instance.GetMenu(tmp.GetType()).CloseMenu();
            }

            m_backgroundAnimator.SetTrigger(m_closeHash);
            

            yield return new WaitForSecondsRealtime(m_closeAnimationTime);

            // Closing the menus above this one may take frames; this menu is closed only once it
            // is current again.
            while (MenuManager.Instance.CurrentMenu as DragonPauseMenu == null)
            {
                yield return null;
            }

            // Restores the other game UI that OnGamePaused hid, just before this menu closes.
            DragonGlobalAccessor.DragonGameUIManager.ShowAllMenus();
            CloseMenu();

            // The handle is cleared last, so paging in DoUpdate and Show stay blocked for the
            // whole close.
            m_hideMenuCoroutine = null;
        }

        public override void OnMenuInstantiated()
        {
            if (gameObject == null)
            {
                Awake();
            }

            m_animator = GetComponent<AnimatorWrapper>();
            m_game = GlobalAccessor.Game;
            m_UIEventBus = m_game.uiEventBus;
        }

        public override void AddActionsToInputBar()
        {
            // Input bar actions come from the current page's prefab component rather than from
            // this container.
            FrontendMenu menu = subMenuDefinitions[m_menuIndex].prefab.GetComponent<FrontendMenu>();

            menu.AddActionsToInputBar();
        }
        protected override void OnDestroy()
        {
            // Both handlers are removed only while the game object still exists.
            if (GlobalAccessor.Game)
            {
                GlobalAccessor.Game.OnGamePaused -= OnGamePaused;
                GlobalAccessor.Game.OnGameResumed -= OnGameResumed;
            }


            base.OnDestroy();
        }
    }

}
