/*
 * Runs the game-over screen. Once the retry prompt is reported visible, it holds the time scale at
 * zero and keeps input enabled until confirm is pressed. Confirm plays the retry sound, disables
 * input, asks the game to retry and starts the close animation. After the close clip's length it
 * closes the menu, restores input and time scale, and restarts the active region's spawners and
 * music. The retry flag lets the confirm path run once per showing.
 */
namespace Sellaren.Dragon
{
    using UnityEngine;
    using UnityEngine.Playables;
    using UnityEngine.Timeline;
    using System.Collections;

    [RequireComponent(typeof(Animator))]
    public class GameOverMenu : FrontendMenu
    {
        [SerializeField]
        private InputBarButton m_retryButton;
        [SerializeField]
        private PostFabricEvent m_sndRetyBtn;

        private bool m_retryButtonVisible = false;
        private bool m_hasPressedRetry = false;
        private SellarenInputManager m_inputManager;

        private Animator m_gameOverAnimator;
        private int m_closeHash = Animator.StringToHash("Close");
        private float m_closeDuration;

        public override void OnMenuInstantiated()
        {
            base.OnMenuInstantiated();

            m_game = GlobalAccessor.Game;
            m_UIEventBus = m_game.uiEventBus;
            m_gameOverAnimator = GetComponent<Animator>();
            RuntimeAnimatorController ctrl = m_gameOverAnimator.runtimeAnimatorController;
            // The close delay is the length of the clip named gameover_out; with no such clip it
            // stays 0 and DelayedClose waits zero seconds.
            for (int i = 0; i < ctrl.animationClips.Length; i++)
            {
                if (ctrl.animationClips[i].name == "gameover_out")
                {
                    m_closeDuration = ctrl.animationClips[i].length;
                }
            }

            m_inputManager = GlobalAccessor.InputManager;

            m_retryButton.SetButtonImageActionID(3);
            m_retryButton.SetText("Retry");
        }

        public void OnFadeInAnimationStarted()
        {
            // Resets the per-showing flags and cancels a pending DelayedClose, so a new game-over
            // starts with the prompt treated as hidden.
            StopAllCoroutines();

            m_retryButtonVisible = false;
            m_hasPressedRetry = false;

            GlobalAccessor.InputManager.StopRumble();
            GlobalAccessor.InputManager.ForceEnableInput();
            
        }
        public void OnRetryButtonVisible()
        {
            m_retryButtonVisible = true;

            TimeScaleController.Instance.TimeScale = 0;
        }

        public override void DoUpdate()
        {
            base.DoUpdate();

            //If RETRY prompt is visible, enable input read
            if(m_inputManager != null && m_retryButtonVisible && !m_hasPressedRetry)
            {
                // Applied every frame while the prompt waits, not only once in
                // OnRetryButtonVisible.
                m_inputManager.ForceEnableInput();
                TimeScaleController.Instance.TimeScale = 0;

                if (m_inputManager.confirmWasPressed)
                {
                    if (m_sndRetyBtn != null)
                    {
                        m_sndRetyBtn.PlayEvent();
                    }
                    
                    // Input stays off from here until DelayedClose enables it again.
                    m_inputManager.DisableInput();

                    m_hasPressedRetry = true;

                    DragonGlobalAccessor.DragonGame.OnRetryFromGameOverMenu();
                    m_gameOverAnimator.SetTrigger(m_closeHash);
                    StopAllCoroutines();
                    StartCoroutine(DelayedClose(m_closeDuration));
                }
            }
        }

        private IEnumerator DelayedClose(float delay)
        {
            // WaitForSecondsRealtime counts unscaled time, so this wait ends regardless of the
            // time scale.
            yield return new WaitForSecondsRealtime(delay);
            CloseMenu();
            m_inputManager.EnableInput();
            TimeScaleController.Instance.TimeScale = 1;

            // Spawners and music are restarted only when a region is active.
            Region actRegion = RegionManager.Instance.ActiveRegion;
            if (actRegion != null)
            {
                actRegion.RestartSpawners();
                actRegion.PlayMusic();
            }
        }
    }
}
