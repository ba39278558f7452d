/*
 * Title screen controller that waits for the player's progress to load, then turns button presses
 * into scene loads. Start hides the press-start object and subscribes to the progress-loaded
 * event. Once that event fires, Update shows press-start only while a checkpoint exists. The
 * attack, cancel, confirm and airstrike buttons each load one of four configured scenes after
 * clearing the last checkpoint, while pause resumes the saved checkpoint scene and keeps the
 * checkpoint. LoadScene sets m_sceneLoading, and nothing here clears it, so only one load is ever
 * started.
 */
using System.Collections;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class DragonFrontend : MonoBehaviour
    {
        bool m_isReady;

        [SerializeField]
        private GameObject m_pressStart;

        bool m_sceneLoading = false;

        [SerializeField]
        private SceneLoader.Scene m_initialScene = SceneLoader.Scene.Havenholm_Dungeon;
        [SerializeField]
        private SceneLoader.Scene m_secondScene = SceneLoader.Scene.Havenholm_Exploration;
        [SerializeField]
        private SceneLoader.Scene m_thirdScene = SceneLoader.Scene.ValkasMountain_Dungeon;
        [SerializeField]
        private SceneLoader.Scene m_fourthScene = SceneLoader.Scene.ValkasMountain_Exploration;
        [SerializeField]
        private SceneLoader.SpawnPoint m_initialSpawnPoint = SceneLoader.SpawnPoint.Main;

        private void Awake()
        {
        }

        void Start()
        {
            m_isReady = false;
            m_pressStart.SetActive(false);
            DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += OnPlayerProgressLoadComplete;
        }

        private void OnDestroy()
        {
            // DragonGame is checked first so that tearing this object down does not fail when the
            // game object no longer exists.
            if (DragonGlobalAccessor.DragonGame != null)
            {
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= OnPlayerProgressLoadComplete;
            }
        }

        private void OnPlayerProgressLoadComplete()
        {
            m_isReady = true;
        }

        void Update()
        {
            // The buttons are read only once the player's progress has loaded.
            if (!m_isReady)
            {
                return;
            }

            PlayerProgress playerProgress = DragonGlobalAccessor.PlayerProgress;
            if (DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady())
            {
                // Unity's bool test on m_pressStart means an unassigned or destroyed object skips
                // both branches.
                if (m_pressStart && playerProgress.IsCheckpointSet())
                {
                    m_pressStart.SetActive(true);
                }
                else if (m_pressStart)
                {
                    m_pressStart.SetActive(false);
                }

                // The button checks run in this order, and the first one that fires sets
                // m_sceneLoading, so the rest are skipped. If attack and cancel are pressed in the
                // same frame, the third scene loads.
                if (!m_sceneLoading && DragonGlobalAccessor.DragonInputManager.attackWasPressed)
                {
                    LoadScene(m_thirdScene);
                }

                if (!m_sceneLoading && DragonGlobalAccessor.DragonInputManager.cancelWasPressed)
                {
                    LoadScene(m_secondScene);
                }

                if (!m_sceneLoading && DragonGlobalAccessor.DragonInputManager.confirmWasPressed)
                {
                    LoadScene(m_initialScene);
                }

                if (!m_sceneLoading && DragonGlobalAccessor.DragonInputManager.callAirstrikeWasPressed)
                {
                    LoadScene(m_fourthScene);
                }

                if (!m_sceneLoading && DragonGlobalAccessor.DragonInputManager.pausePressed && playerProgress.IsCheckpointSet())
                {
                    SceneLoader.Scene scene = playerProgress.GetLastCheckpointScene();
                    // Passing false keeps the saved checkpoint, so the loaded scene can resume
                    // from it.
                    LoadScene(scene, false);
                }
            }
        }

        private void LoadSceneFromSavedProgress()
        {
            if (DragonGlobalAccessor.PlayerProgress.IsCheckpointSet())
            {
                SceneLoader.Scene scene = DragonGlobalAccessor.PlayerProgress.GetLastCheckpointScene();
               // Unlike LoadScene, this calls DragonGame's LoadGameScene directly and leaves
               // m_sceneLoading and the checkpoint untouched.
               DragonGlobalAccessor.DragonGame.StartCoroutine(DragonGlobalAccessor.DragonGame.LoadGameScene(scene, SceneLoader.GetSceneGameState(scene), m_initialSpawnPoint));          }
        }

        private void LoadScene(SceneLoader.Scene scene, bool resetCheckpoint = true)
        {
            Debug.LogError("Loading Scene " + scene);
            m_sceneLoading = true;
            if (resetCheckpoint)
            {
                DragonGlobalAccessor.PlayerProgress.ResetOnlyLastCheckpoint();
            }
            // The coroutine is hosted on DragonGame, so its lifetime is tied to that object rather
            // than to this frontend.
            DragonGlobalAccessor.DragonGame.StartCoroutine(
                LoadInitialScene(scene, SceneLoader.GetSceneGameState(scene))
            );
        }

        private IEnumerator LoadInitialScene(SceneLoader.Scene sceneToLoad, GameState state)
        {
            // Every load from this screen uses the configured initial spawn point, whatever scene
            // is chosen.
            yield return DragonGlobalAccessor.DragonGame.LoadGameScene(sceneToLoad, state, m_initialSpawnPoint);
        }

        private void GetSceneInformation(out SceneLoader.Scene scene, out SceneLoader.SpawnPoint spawn)
        {
            // Returns the configured initial scene and spawn point without consulting saved
            // progress.
            scene = m_initialScene;
            spawn = m_initialSpawnPoint;
        }
    }
}
