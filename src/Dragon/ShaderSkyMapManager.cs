/*
 * Feeds player progress into a sky-map material each frame: the objective marker position for the
 * current objective's scene, and a completed or not-completed texture for each of six side
 * islands. Property names come from the inspector and are turned into shader IDs in Start. Player
 * progress is taken in Start if already loaded, otherwise from the load-complete event, and Update
 * does nothing until it is available.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class ShaderSkyMapManager : ShaderPropertyAnimator
    {
        /// <summary>
        /// Swapped into each island slot depending on whether that island counts as completed.
        /// </summary>
        [SerializeField] private Texture2D m_completedIsland;
        [SerializeField] private Texture2D m_notCompletedIsland;

        [SerializeField] private string m_HHSideIsland1 = string.Empty;
        [SerializeField] private string m_HHSideIsland2 = string.Empty;
        [SerializeField] private string m_VMSideIsland1 = string.Empty;
        [SerializeField] private string m_VMSideIsland2 = string.Empty;
        [SerializeField] private string m_BBSideIsland1 = string.Empty;
        [SerializeField] private string m_BBSideIsland2 = string.Empty;
        /// <summary>
        /// Inspector names without the leading underscore; Start prepends it, so a name of Island
        /// addresses the shader property _Island.
        /// </summary>
        [SerializeField] private string m_objectiveMarkerPos = string.Empty;

        /// <summary>
        /// Marker vectors written to the marker property, one per exploration scene, as chosen in
        /// Update.
        /// </summary>
        [SerializeField] private Vector4 m_HHObjectivePos = new Vector4(0.01f, 0.00f, 0.09f, 0.00f);
        [SerializeField] private Vector4 m_VMObjectivePos = new Vector4(0.12f, 0.00f, -0.26f, 0.00f);
        [SerializeField] private Vector4 m_BBObjectivePos = new Vector4(-0.22f, 0.00f, -0.07f, 0.00f);

        private int m_HHSideIsland1ID;
        private int m_HHSideIsland2ID;
        private int m_VMSideIsland1ID;
        private int m_VMSideIsland2ID;
        private int m_BBSideIsland1ID;
        private int m_BBSideIsland2ID;
        private int m_objectiveMarkerPosID;
        private PlayerProgress m_playerProgress;

        protected override void Start()
        {
            base.Start();

            // IDs are resolved once here so that Update can set properties by ID every frame.
            m_HHSideIsland1ID = Shader.PropertyToID( "_" + m_HHSideIsland1);
            m_HHSideIsland2ID = Shader.PropertyToID( "_" + m_HHSideIsland2);
            m_VMSideIsland1ID = Shader.PropertyToID( "_" + m_VMSideIsland1);
            m_VMSideIsland2ID = Shader.PropertyToID( "_" + m_VMSideIsland2);
            m_BBSideIsland1ID = Shader.PropertyToID( "_" + m_BBSideIsland1);
            m_BBSideIsland2ID = Shader.PropertyToID( "_" + m_BBSideIsland2);
            m_objectiveMarkerPosID = Shader.PropertyToID("_" + m_objectiveMarkerPos);

            if (DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady())
            {
                m_playerProgress = DragonGlobalAccessor.PlayerProgress;
            }
            else
            {
                // When progress is not ready yet, it is fetched from the load-complete event
                // instead.
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += OnPlayerProgressLoadComplete;
            }
        }

        private void OnPlayerProgressLoadComplete()
        {
            // Unsubscribes on the first call, so the handler runs only once.
            DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= OnPlayerProgressLoadComplete;
            m_playerProgress = DragonGlobalAccessor.PlayerProgress;
        }

        protected override void Update()
        {
            base.Update();

            if (m_playerProgress != null)
            {
                // Scenes other than the three listed keep m_HHObjectivePos as the marker position.
                Vector4 objectivePos = m_HHObjectivePos;

                switch (m_playerProgress.GetCurrentObjectiveMarkerScene())
                {
                    case SceneLoader.Scene.Havenholm_Exploration:
                        objectivePos = m_HHObjectivePos;
                        break;

                    case SceneLoader.Scene.ValkasMountain_Exploration:
                        objectivePos = m_VMObjectivePos;
                        break;

                    case SceneLoader.Scene.BloodBriar_Exploration:
                        objectivePos = m_BBObjectivePos;
                        break;
                }

                // Written every frame, so a change of objective scene or island completion shows
                // up without any other call.
                m_material.SetVector(m_objectiveMarkerPosID, objectivePos);

                bool hasCompleted;

                // Each island is re-evaluated and its texture reassigned every frame.
                hasCompleted = m_playerProgress.IsIslandCompleted(SceneLoader.Scene.Havenholme_SideIsland_1);
                m_material.SetTexture(m_HHSideIsland1ID, hasCompleted ? m_completedIsland : m_notCompletedIsland);

                hasCompleted = m_playerProgress.IsIslandCompleted(SceneLoader.Scene.Havenholme_SideIsland_2);
                m_material.SetTexture(m_HHSideIsland2ID, hasCompleted ? m_completedIsland : m_notCompletedIsland);

                hasCompleted = m_playerProgress.IsIslandCompleted(SceneLoader.Scene.Valkas_SideIsland_1);
                m_material.SetTexture(m_VMSideIsland1ID, hasCompleted ? m_completedIsland : m_notCompletedIsland);

                hasCompleted = m_playerProgress.IsIslandCompleted(SceneLoader.Scene.Valkas_SideIsland_2);
                m_material.SetTexture(m_VMSideIsland2ID, hasCompleted ? m_completedIsland : m_notCompletedIsland);

                hasCompleted = m_playerProgress.IsIslandCompleted(SceneLoader.Scene.BloodBriar_SideIsland_1);
                m_material.SetTexture(m_BBSideIsland1ID, hasCompleted ? m_completedIsland : m_notCompletedIsland);

                hasCompleted = m_playerProgress.IsIslandCompleted(SceneLoader.Scene.BloodBriar_SideIsland_2);
                m_material.SetTexture(m_BBSideIsland2ID, hasCompleted ? m_completedIsland : m_notCompletedIsland);
            }
        }

        private void OnDestroy()
        {
            // Removes the handler in case loading never completed; removing a handler that is not
            // subscribed has no effect in C#.
            if (DragonGlobalAccessor.DragonGame != null)
            {
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= OnPlayerProgressLoadComplete;
            }
        }
    }
}
