/*
 * Starts loading a configured scene at a configured spawn point, as a coroutine run on the dragon
 * game. With m_force set, any trigger loads the scene. Otherwise the collider must carry a Player
 * whose character type matches the current exploration type.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// An event for loading scenes.
    /// </summary>
    public class TriggerSceneLinkEvent : TriggerEvent
    {
        [SerializeField]
        private SceneLoader.Scene m_scene;

        [SerializeField]
        private SceneLoader.SpawnPoint m_spawnPoint;

        [SerializeField]
        private bool m_force;

        public override void Trigger(Collider collider, GameObject sender)
        {
            if (m_force)
            {
                LoadScene();
            }
            else if (collider != null)
            {
                Player player = collider.GetComponent<Player>();

                if (player != null && DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType == player.CharacterType)
                {
                    LoadScene();
                }
            }
        }

        private void LoadScene()
        {
            GameState gameState = SceneLoader.GetSceneGameState(m_scene);
            DragonGlobalAccessor.DragonGame.StartCoroutine(DragonGlobalAccessor.DragonGame.LoadGameScene(m_scene, gameState, m_spawnPoint));
        }
    }
}
