/*
 * Runs the boot intro. It loads an initializer prefab from an asset bundle and waits until the
 * camera, that initializer and the platform report ready. It then fades out the splash, plays each
 * video screen in turn and shows each intro text for a fixed real-time delay before handing off to
 * the frontend. Every change of what is shown is wrapped in a fade: start the transition, wait
 * until OnTransitionShouldIdle calls LoadTransitionReady, swap the visible objects, then finish
 * the transition. m_currentScreen indexes m_screens and runs from -1 to one past the last video,
 * at which point the text sequence begins.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Playables;
using System.Collections;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
    public class DragonIntro : MonoBehaviour
    {
        [SerializeField]
        private SellarenVideoPlayer[] m_screens;

        [SerializeField]
        private float m_screensWaitTime = 3.0f;
        [SerializeField]
        private List<GameObject> m_introTexts;

        private int m_currentScreen;
        [SerializeField]
        private string m_followupScene;

        [SerializeField]
        private string m_loadingScene;

        private bool m_finishedSplashScreens;

        [SerializeField]
        private GameObject[] m_preLoadObjects;

        [SerializeField]
        private RawImage m_switchRawImage;

        [SerializeField]
        private GameObject m_introCamera;

        [SerializeField]
        private GameObject m_splash;

        private bool m_loadingSceneActive = false;

        private const string m_introSceneName = "Intro";

        TransitionProfile m_transitionFade;

        private bool m_transitionReady;

        private bool m_initAllElements = false;

        protected virtual void Awake()
        {
            m_transitionReady = false;
            Options.Initialize();

            m_currentScreen = m_screens.Length - 1;
            m_finishedSplashScreens = false;

            // Screens and texts all start hidden; they are activated one at a time as the sequence
            // advances.
            for (int i = 0; i < m_screens.Length; i++)
            {
                m_screens[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < m_introTexts.Count; i++)
            {
                m_introTexts[i].SetActive(false);
            }

            for (int i = 0; i < m_preLoadObjects.Length; i++)
            {
                // These objects are kept alive across the scene loads that follow the intro.
                GameObject.DontDestroyOnLoad(m_preLoadObjects[i].gameObject);
            }
        }

        protected virtual void Start()
        {
            // -1 means no screen is shown yet; the first ShowNextSplashScreen raises it to 0.
            m_currentScreen = -1;

            StartCoroutine(LoadIntroInitializerObj());
        }

        private IEnumerator LoadIntroInitializerObj()
        {
            AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(Application.platform);
            AssetBundles.AssetBundleLoadManifestOperation AssetBundleManifestRequest = AssetBundles.AssetBundleManager.Initialize();
            // When Initialize returns no manifest request, there is nothing to wait for and
            // loading continues at once.
            if (AssetBundleManifestRequest != null)
                yield return AssetBundleManifestRequest;

            AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync("dynamicloadbundle", "[IntroInitializer]", typeof(GameObject));

            yield return request;

            GameObject initializer = request.GetAsset<GameObject>();
            // A missing prefab only logs an error; the coroutine still goes on to the wait loops
            // below.
            if (initializer != null)
                GameObject.Instantiate(initializer);
            else
                Debug.LogError("Error getting the [IntroInitializer] prefab from AssetBundles");

            // These three waits run in order and each polls once per frame.
            while (!DragonIntroInitializer.isCameraInitialized)
            {
                yield return null;
            }

            while (!DragonIntroInitializer.isInitialized)
            {
                yield return null;
            }
            while (DragonGlobalAccessor.DragonGame == null ||
                   !DragonGlobalAccessor.DragonGame.HasInitializedPlatform)
            {
                yield return null;
            }

            // The "Fade" profile is looked up once and reused for every transition in the intro.
            m_transitionFade = TransitionLibrary.GetProfileFromIdentifier("Fade");

            yield return RemoveSplashAndShowNextScreen();

            // Set only after the splash fade has finished and the first screen or text is shown.
            m_initAllElements = true;
        }

        private delegate bool CanActivateHandler();

        private bool CanActivateFollowupScene()
        {
            // True once the text sequence has finished or a loading scene is active.
            return m_finishedSplashScreens || m_loadingSceneActive;
        }

        private delegate void LoadFinishedHandler();
        private delegate void SceneReadyHandler();

        private IEnumerator RemoveSplashAndShowNextScreen()
        {
            WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();
            for (int i = 0; i < 15; i++) //There's a bug with setting the HDR when not in editor, this KIND OF solves it
            {
                yield return waitFrame;
            }

            m_transitionReady = false;
            // Removing before adding keeps LoadTransitionReady registered once, even if an earlier
            // subscription was never consumed.
            TransitionLibrary.OnTransitionShouldIdle -= LoadTransitionReady;
            TransitionLibrary.OnTransitionShouldIdle += LoadTransitionReady;
            TransitionLibrary.StartTransition(m_transitionFade, LoadingScreenType.FRONTEND);

            // The splash is hidden only after the fade has reached its idle point, so the swap
            // happens under the transition.
            while (!m_transitionReady)
            {
                yield return null;
            }

            m_splash.SetActive(false);

            TransitionLibrary.FinishTransition(m_transitionFade);

            ShowNextSplashScreen();
        }

        private void ShowNextSplashScreen()
        {
            // When m_currentScreen is -1, nothing has been shown yet, so there is no previous
            // screen to hide.
            if (m_currentScreen >= 0)
            {
                SellarenVideoPlayer oldScreen = m_screens[m_currentScreen];
                if (oldScreen != null && oldScreen.gameObject != null)
                {
                    oldScreen.gameObject.SetActive(false);
                }
            }
            m_currentScreen++;

            if (m_currentScreen < m_screens.Length)
            {
                SellarenVideoPlayer nextScreen = m_screens[m_currentScreen];
                nextScreen.gameObject.SetActive(true);

                // Each video screen subscribes when it is shown, and HandleVideoFinished removes
                // the subscription again.
                m_screens[m_currentScreen].loopPointReached += HandleVideoFinished;
            }
            else
            {
                // When the index passes the last video, the raw image is hidden and the text
                // sequence starts. With no screens at all, this branch runs on the first call.
                if (m_switchRawImage != null)
                {
                    m_switchRawImage.gameObject.SetActive(false);
                }

                StartCoroutine(ShowNextIntroScreens());
            }
        }

        /// <summary>
        /// Handles the completion of an intro screen (which is actually a video) and fades to the next one.
        /// </summary>
        private void HandleVideoFinished(SellarenVideoPlayer source)
        {
            // The handler is removed from the current screen, which is the only one subscribed at
            // this point, so the source argument is not needed.
            m_screens[m_currentScreen].loopPointReached -= HandleVideoFinished;

            StartCoroutine(FadeToNextSplashScreenFromVideo());
        }

        /// <summary>
        /// Fades to next splash screen.
        /// </summary>
        private IEnumerator FadeToNextSplashScreenFromVideo()
        {
            m_transitionReady = false;
            TransitionLibrary.OnTransitionShouldIdle -= LoadTransitionReady;
            TransitionLibrary.OnTransitionShouldIdle += LoadTransitionReady;
            TransitionLibrary.StartTransition(m_transitionFade, LoadingScreenType.FRONTEND);

            while (!m_transitionReady)
            {
                yield return null;
            }

            // The next screen is swapped in while the fade is idle, and the transition finishes
            // afterwards to reveal it.
            ShowNextSplashScreen();

            TransitionLibrary.FinishTransition(m_transitionFade);
        }

        private IEnumerator ShowNextIntroScreens()
        {
            DragonGlobalAccessor.DragonCameraController.InitUICamera();

            for (int i = 0; i < m_introTexts.Count; i++)
            {
                m_introTexts[i].SetActive(true);
                // StartCoroutine runs this body up to its first yield inside the last video's fade
                // handler, so on the first text this finishes that pending fade.
                TransitionLibrary.FinishTransition(m_transitionFade);

                // Real-time seconds, so the delay ignores Time.timeScale.
                yield return new WaitForSecondsRealtime(m_screensWaitTime);

                // Every text except the last fades out before it is hidden. The last one stays
                // visible and ends the intro, so with an empty list FinishSplashScreens is not
                // reached.
                if (i < m_introTexts.Count - 1)
                {
                    m_transitionReady = false;
                    TransitionLibrary.OnTransitionShouldIdle -= LoadTransitionReady;
                    TransitionLibrary.OnTransitionShouldIdle += LoadTransitionReady;
                    TransitionLibrary.StartTransition(m_transitionFade, LoadingScreenType.FRONTEND);

                    while (!m_transitionReady)
                    {
                        yield return null;
                    }

                    // The text is hidden under the idle fade; the next iteration activates the
                    // following text and finishes the transition.
                    m_introTexts[i].SetActive(false);
                }
                else
                {
                    FinishSplashScreens();
                }
            }
        }

        private void LoadTransitionReady(TransitionProfile profile)
        {
            // The handler removes itself, so each started transition sets m_transitionReady once.
            TransitionLibrary.OnTransitionShouldIdle -= LoadTransitionReady;
            m_transitionReady = true;
        }

        private void FinishSplashScreens()
        {
            m_finishedSplashScreens = true;
            // GoToFrontend runs as a coroutine on DragonGame, with true as its argument.
            DragonGlobalAccessor.DragonGame.StartCoroutine(DragonGlobalAccessor.DragonGame.GoToFrontend(true));
        }

        private void HandleGameReady(string sceneName)
        {
            // Destroys the whole intro object.
            Destroy(gameObject);
        }
    }
}
