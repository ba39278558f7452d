/*
 * Drives the on-screen transition effect and the loading screen behind it. TransitionLibrary's
 * static ShouldStart, ShouldIdle and ShouldFinish events reach this singleton, which turns them
 * into animator triggers. Named events handled by HandleAnimationEvent then report Started, Idle
 * and Finished back through the library. m_profile holds the running transition from the start
 * request until the Finished event, and while it is set, further start requests are ignored.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class TransitionHUD : Singleton<TransitionHUD>
    {
        [SerializeField]
        private Image m_image = null;

        [SerializeField]
        private GameObject m_transitionHolder = null;

        [SerializeField]
        private GameObject m_loadingUIPrefab = null;

        [SerializeField]
        private TransitionLibrary m_transitionLibrary = null;

        [SerializeField]     
        private GameObject m_loadingSpinUI = null;

        /// <summary>
        /// Non-null for the whole running transition; IsTransitioning reads this.
        /// </summary>
        private TransitionProfile m_profile = null;

        private DragonLoadingUI m_loadingUI = null;

        private AnimatorWrapper m_animator = null;

        private int m_animStartID = Animator.StringToHash("Start");
        private int m_animIdleID = Animator.StringToHash("Idle");
        private int m_animFinishID = Animator.StringToHash("Finish");
        private int m_animLoadingTransitionID = Animator.StringToHash("IsLoadingTransition");


        public bool IsTransitioning
        {
            get { return m_profile != null; }
        }

        public TransitionLibrary GetTransitionLibrary()
        {
            return m_transitionLibrary;
        }

        /// <summary>
        /// Deactivates the loading UI object itself, unlike the ShowUI(false) calls the transition
        /// stages use.
        /// </summary>
        public void FinishLoadingTransition ()
        {
            m_loadingUI.gameObject.SetActive(false);
        }

        public bool IsTransitionVisible()
        {
            return m_transitionHolder.activeSelf;
        }
        
        protected override void Awake()
        {
            base.Awake();

            // The triggers below all go to the first AnimatorWrapper found on this object or its
            // children.
            m_animator = GetComponentInChildren<AnimatorWrapper>();

            var loadingUIGameObject = Instantiate(m_loadingUIPrefab);
            loadingUIGameObject.transform.SetParent(m_transitionHolder.transform, false);
            // Under uGUI ordering the first sibling draws first, so the loading UI sits behind the
            // holder's other children.
            loadingUIGameObject.transform.SetAsFirstSibling();

            m_loadingUI = loadingUIGameObject.GetComponent<DragonLoadingUI>();
            loadingUIGameObject.SetActive(false);

            // Subscribing here and unsubscribing in OnDestroy keeps the static delegates from
            // holding a destroyed HUD.
            TransitionLibrary.OnTransitionShouldStart += OnTransitionShouldStart;
            TransitionLibrary.OnTransitionShouldIdle += OnTransitionShouldIdle;
            TransitionLibrary.OnTransitionShouldFinish += OnTransitionShouldFinish;

            m_transitionHolder.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            TransitionLibrary.OnTransitionShouldStart -= OnTransitionShouldStart;
            TransitionLibrary.OnTransitionShouldIdle -= OnTransitionShouldIdle;
            TransitionLibrary.OnTransitionShouldFinish -= OnTransitionShouldFinish;
        }

        private void HandleAnimationEvent(string id)
        {
            switch(id)
            {
                case "Started":
                    TransitionLibrary.TransitionStarted(m_profile);
                    break;
                case "Idle":
                    StartCoroutine(DelayedIdleCallback());
                    break;
                // Clearing m_profile last keeps IsTransitioning true while finish listeners run,
                // and only afterwards lets a new start request through.
                case "Finished":
                    m_loadingUI.ShowUI(false);
                    m_transitionHolder.SetActive(false);
                    TransitionLibrary.TransitionFinished(m_profile);
                    m_profile = null;
                    break;
                case "LoadingIn":
                    m_loadingUI.ShowUI(true);
                    break;
                case "LoadingOut":
                    m_loadingUI.ShowUI(false);
                    break;
                default:
                    break;
            }
        }

        private IEnumerator DelayedIdleCallback()
        {
            yield return new WaitForEndOfFrame();
            // IdleTransition raises ShouldIdle, which comes straight back to
            // OnTransitionShouldIdle and sets the Idle trigger before the Idle notification goes
            // out.
            TransitionLibrary.IdleTransition(m_profile);
            TransitionLibrary.TransitionIdled(m_profile);
        }

        private void OnTransitionShouldStart(TransitionProfile profile)
        {
            // A start request that arrives while one is running is dropped, even for a different
            // profile.
            if (m_profile == null)
            {
                m_transitionHolder.SetActive(true);
                m_profile = profile;
                if (!m_profile.IsLoadingUI)
                {
                    m_loadingUI.ShowUI(false);
                }
                if (m_profile.IsColored)
                {
                    m_image.color = Color.white;
                }
                else
                {
                    m_image.color = Color.black;
                }
                // Each profile swaps in its own shader. The two library textures are assigned only
                // when the profile asks; otherwise the material keeps the textures it already
                // held.
                m_image.material.shader = profile.Shader;

                if (m_profile.NeedsTextureInit)
                {
                    m_image.material.SetTexture("_Texture", m_transitionLibrary.TransitionTexture);
                    m_image.material.SetTexture("_MaskTexture", m_transitionLibrary.TransitionMask);
                }

                // The bool is set before the Start trigger, so it is already in place when Start
                // is processed.
                m_animator.SetBool(m_animLoadingTransitionID, m_profile.IsLoadingUI);
                m_animator.SetTrigger(m_animStartID);

            }
        }

        private void OnTransitionShouldIdle(TransitionProfile profile)
        {
            // Requests for any profile other than the running one, compared by reference, are
            // ignored.
            if (m_profile == profile)
            {
                m_animator.SetTrigger(m_animIdleID);
            }
        }

        private void OnTransitionShouldFinish(TransitionProfile profile)
        {
            if (m_profile == profile)
            {
                m_animator.SetTrigger(m_animFinishID);
            }
        }

        public void ShowNoTip ()
        {
            m_loadingUI.ShowNoTip();
        }

        public void ShowSpecialIntroTip()
        {
            m_loadingUI.ShowSpecialTipOnly();
        }

        public void ClearSpecialTipOptions ()
        {
            m_loadingUI.ClearSpecialTipOptions();
        }

        public void ActivateLoadingSpinnerUI (bool active)
        {
            // Tolerates an unassigned spinner object.
            if (m_loadingSpinUI != null)
            {
                m_loadingSpinUI.SetActive (active);
            }            
        }
    }
}
