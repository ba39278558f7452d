/*
 * Runs the loading screen: it picks a background image for the current transition type and cycles
 * localized tips while loading goes on. The tips shown are limited to those the player's progress
 * allows. Tip timing is counted in unscaled time. A tip is shown for the idle plus intro time,
 * then hidden, and after a realtime pause the next one is shown. ShowNoTip and ShowSpecialTipOnly
 * set one-off options that the next ShowUI(true) reads. When the screen is hidden before a full
 * tip has played, closing is delayed until it has. Delayed work runs as coroutines on DragonGame,
 * so it keeps running while this object is inactive.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Sellaren.Dragon
{
    public class DragonLoadingUI : BaseObject
    {
        private int m_animatorShowTip = Animator.StringToHash("Show");
        private int m_animatorHideTip = Animator.StringToHash("Hide");
        [SerializeField] private List<Sprite> m_loadingImages;
        [SerializeField] private Image m_backgroundImage;
        [SerializeField] private Animator m_tipsAnimator;
        [SerializeField] private TextMeshProUGUI m_tipText;
        [SerializeField] private float m_tipsIdleTime = 5.0f;
        [SerializeField] private float m_tipsIntroTime = 2.0f;
        [SerializeField] private string m_havenholmeBurningTipID = "TID_HAVEHOLME_FIRE_TEXT_00";
        /// <summary>
        /// Indexed by tip number: entry i is the objective that must be completed before tip i can
        /// be chosen. The array length sets how many tips exist.
        /// </summary>
        [SerializeField]
        private PlayerProgress.ObjectiveCompleted[] m_tipsByObjective = new PlayerProgress.ObjectiveCompleted[29];
        private Coroutine m_delayedTipCoroutine = null;
        private int m_maxTips = 0;
        private int m_lastTip = -1;
        /// <summary>
        /// Seconds left on the current tip. A negative value stops the countdown in Update.
        /// </summary>
        private float m_timeForNextTip = -1.0f;
        private bool m_specialIntroTip = false;
        private bool m_showNoTip = false;
        /// <summary>
        /// Set once a tip has run its full time, or when no tip is shown; hiding the screen then
        /// finishes the transition at once.
        /// </summary>
        private bool m_finishedOneTip = false;
        private Coroutine m_delayedCloseCoroutine = null;

        protected override void Awake()
        {
            base.Awake();

            m_maxTips = m_tipsByObjective.Length;
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }
       
        /// <summary>
        /// Counts down with unscaled time, so tips still advance when the time scale is zero.
        /// </summary>
        void Update()
        {
            if (isActiveAndEnabled && m_timeForNextTip >= 0.0f)
            {
                m_timeForNextTip -= Time.unscaledDeltaTime;
                if(m_timeForNextTip <= 0.0f)
                {
                    m_finishedOneTip = true;
                    // A special intro tip stays on screen after its time ends; only normal tips
                    // move on to the next one.
                    if (!m_specialIntroTip)
                    {
                        if (m_delayedTipCoroutine != null)
                        {
                            DragonGlobalAccessor.DragonGame.StopCoroutine(m_delayedTipCoroutine);
                        }
                        // Once the countdown reaches zero the timer is normally left below zero,
                        // so Update stops counting until ShowNextTip resets it.
                        m_delayedTipCoroutine = DragonGlobalAccessor.DragonGame.StartCoroutine(DelayedShowNextTip());
                    }
                }
            }
        }

        /// <summary>
        /// With the default values this is 5 + 2 = 7 seconds per tip.
        /// </summary>
        float GetNextTipTime()
        {
            return m_tipsIdleTime + m_tipsIntroTime;
        }

        public void ShowUI(bool show)
        {
            if(DragonGlobalAccessor.DragonGame != null && m_delayedCloseCoroutine != null)
            {
                DragonGlobalAccessor.DragonGame.StopCoroutine(m_delayedCloseCoroutine);
                m_delayedCloseCoroutine = null;
            }

            gameObject.SetActive(show);
            if(show)
            {
                // The transition type's numeric value selects the background sprite. Any value out
                // of range falls back to the first sprite, so the list needs at least one entry.
                int imageIndex = (int)TransitionLibrary.loadingScreenType;
                if (imageIndex >= 0 && imageIndex < m_loadingImages.Count)
                {
                    m_backgroundImage.sprite = m_loadingImages[imageIndex];
                }
                else
                {
                    Debug.LogError("Bad Loading type image " + imageIndex + " Setting generic one");
                    m_backgroundImage.sprite = m_loadingImages[0];
                }

                ShowFirstTip();
            }
            else if(m_finishedOneTip)
            {
                Singleton<TransitionHUD>.Instance.FinishLoadingTransition();
            }
            else
            {
                // The object has just been deactivated and cannot run its own coroutines, so the
                // delayed close runs on DragonGame.
                m_delayedCloseCoroutine = DragonGlobalAccessor.DragonGame.StartCoroutine(DelayedClose());
            }
        }

        /// <summary>
        /// Update does not run while the object is inactive, so this loop counts the remaining tip
        /// time itself. It then ends the transition once a tip is finished or the time has run out.
        /// </summary>
        IEnumerator DelayedClose()
        {
            while(!m_finishedOneTip && m_timeForNextTip > 0.0f)
            {
                m_timeForNextTip -= Time.unscaledDeltaTime;
                yield return null;
            }

            Singleton<TransitionHUD>.Instance.FinishLoadingTransition();
        }

        void ShowFirstTip()
        {
            if (!m_showNoTip)
            {
                m_finishedOneTip = false;
                m_timeForNextTip = GetNextTipTime();

                if (m_specialIntroTip)
                {
                    UpdateText(m_havenholmeBurningTipID);
                    // The opposite trigger is reset before each SetTrigger, so a pending trigger
                    // cannot fire after this one.
                    m_tipsAnimator.ResetTrigger(m_animatorHideTip);
                    m_tipsAnimator.SetTrigger(m_animatorShowTip);
                }
                else
                {
                    ShowNextTip();
                }
            }
            else
            {
                // Don't show a tip, and disable the next tip time so that we don't show a tip while it's close
                m_finishedOneTip = true;
                m_timeForNextTip = -1.0f;

                m_showNoTip = false;
                m_specialIntroTip = false;
                m_tipsAnimator.ResetTrigger(m_animatorShowTip);
                m_tipsAnimator.SetTrigger(m_animatorHideTip);
            }
        }

        /// <summary>
        /// Hides the current tip and waits intro time + 1 s in realtime (3 s with the defaults)
        /// before showing the next.
        /// </summary>
        IEnumerator DelayedShowNextTip()
        {
            m_tipsAnimator.ResetTrigger(m_animatorShowTip);
            m_tipsAnimator.SetTrigger(m_animatorHideTip);
            yield return new WaitForSecondsRealtime(m_tipsIntroTime + 1.0f);
            ShowNextTip();
            m_delayedTipCoroutine = null;
        }

        void ShowNextTip()
        {
            m_timeForNextTip = GetNextTipTime();

            List<int> availableTips = new List<int>();
            PlayerProgress.ObjectiveCompleted allowedByObjective = DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted();
            for (int i = 0; i < m_maxTips; i++)
            {
                // Objectives are compared as enum values, so a tip is allowed once the player's
                // last completed objective is at or past its requirement.
                if(m_tipsByObjective[i] <= allowedByObjective)
                {
                    availableTips.Add(i);
                }
            }

            // At least one tip must be allowed, or indexing the list fails. The upper bound of
            // this integer Random.Range is exclusive, so the last allowed entry is picked only
            // through the repeat step below.
            int nTip = Random.Range(0, availableTips.Count - 1);
            int tipToShow = availableTips[nTip];
            if (tipToShow == m_lastTip)
            {
                // Example: with allowed tips [0, 2, 5] and last tip 2, picking position 1 moves on
                // to position 2, which is tip 5.
                tipToShow = availableTips[(nTip + 1) % availableTips.Count];
            }
            m_lastTip = tipToShow;

            // The tip number is padded to two digits, for example tip 7 becomes
            // TID_LOADING_TIP_07.
            string textID = "TID_LOADING_TIP_" + tipToShow.ToString("00");
            UpdateText(textID);
            m_tipsAnimator.ResetTrigger(m_animatorHideTip);
            m_tipsAnimator.SetTrigger(m_animatorShowTip);
        }

        void UpdateText(string textID)
        {
            m_tipText.text = textID.TranslateWithSprites(LocalizationType.Menu);
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
        }

        /// <summary>
        /// Read and cleared by the next ShowFirstTip, so it must be called before ShowUI(true).
        /// </summary>
        public void ShowNoTip()
        {
            m_showNoTip = true;
        }

        public void ShowSpecialTipOnly()
        {
            m_specialIntroTip = true;
        }

        public void ClearSpecialTipOptions()
        {
            m_showNoTip = false;
            m_specialIntroTip = false;
        }

        /// <summary>
        /// The tip coroutine runs on DragonGame, so it is stopped here or it would keep changing
        /// tips after this object is disabled.
        /// </summary>
        protected override void OnDisable()
        {
            if (m_delayedTipCoroutine != null)
            {
                DragonGlobalAccessor.DragonGame.StopCoroutine(m_delayedTipCoroutine);
            }

            base.OnDisable();
        }
    }
}
