/*
 * Chooses between a middle camera and side cameras for the boss area, keeping one camera choice
 * for the dragon and one for the human character. Side cameras report when a character enters or
 * leaves their area, and the matching choice switches to that side camera or back to the middle.
 * If one of the chosen cameras is enabled and the moving character is the one being controlled,
 * the view blends straight to the new choice. Trigger and player switches always pick the choice
 * for the current character type.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class HotburpleTopCamera : TransitionToCameraEvent
    {
        [Space]
        [SerializeField] private HotburpleBossCamera m_middleCamera;
        [SerializeField] private HotburpleBossCamera[] m_sideCameras;

        private HotburpleBossCamera m_humanCamera;
        private HotburpleBossCamera m_dragonCamera;

        /// <summary>
        /// Awake disables the middle and side cameras, so this starts false until a transition
        /// enables one.
        /// </summary>
        private bool IsActive
        {
            get { return m_humanCamera.enabled || m_dragonCamera.enabled; }
        }

        protected override void Awake()
        {
            base.Awake();

            if (m_middleCamera != null)
            {
                m_middleCamera.SetOwner(this);
                m_middleCamera.enabled = false;
            }

            // Every entry of m_sideCameras must be assigned, because each one is given this owner
            // and disabled with no null check.
            int n = m_sideCameras.Length;
            for (int i = 0; i < n; i++)
            {
                m_sideCameras[i].SetOwner(this);
                m_sideCameras[i].enabled = false;
            }

            // Both choices start on the middle camera, so m_middleCamera must be assigned before
            // IsActive is read.
            m_humanCamera = m_middleCamera;
            m_dragonCamera = m_middleCamera;
            DragonGlobalAccessor.DragonGame.OnSwitchPlayer += OnSwitchPlayer;
        }

        protected override void OnDestroy()
        {
            base.OnDisable();
            DragonGlobalAccessor.DragonGame.OnSwitchPlayer -= OnSwitchPlayer;
        }

        private void OnSwitchPlayer(ExplorationCharacterType player)
        {
            // Switching players changes the view here only when one of the chosen cameras is
            // already enabled.
            if (IsActive)
            {
                Trigger(null, null);
            }
        }

        public override void Trigger(Collider collider, GameObject sender)
        {
            // Every type other than Dragon uses the human choice.
            if (DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayerType() == ExplorationCharacterType.Dragon)
            {
                DragonCameraEvents.TransitionToCamera(m_dragonCamera, m_blendToCamera, true);
            }
            else
            {
                DragonCameraEvents.TransitionToCamera(m_humanCamera, m_blendToCamera, true);
            }
        }

        public void PlayerEnteredArea(HotburpleBossCamera hotburpleBossCamera, ExplorationCharacterType playerType)
        {
            bool wasActive = IsActive;
            if (playerType == ExplorationCharacterType.Dragon)
            {
                m_dragonCamera = hotburpleBossCamera;
            }
            else
            {
                m_humanCamera = hotburpleBossCamera;
            }

            // When the entering character is not the one being controlled, only its choice is
            // updated. That choice is used at the next Trigger or player switch.
            if (wasActive && DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayerType() == playerType)
            {
                DragonCameraEvents.TransitionToCamera(hotburpleBossCamera, m_blendToCamera, true);
            }
        }

        public void PlayerExitedArea(ExplorationCharacterType playerType)
        {
            bool wasActive = IsActive;
            if (playerType == ExplorationCharacterType.Dragon)
            {
                m_dragonCamera = m_middleCamera;
            }
            else
            {
                m_humanCamera = m_middleCamera;
            }

            if (wasActive && DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayerType() == playerType)
            {
                DragonCameraEvents.TransitionToCamera(m_middleCamera, m_blendToCamera, true);
            }
        }
    }
}
