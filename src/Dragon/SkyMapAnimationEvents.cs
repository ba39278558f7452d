/*
 * Animation event receiver for the sky map. Show and hide toggle the map object with matching open
 * and close sounds, and FinishedMapIntro marks the map idle on m_skyPlayer, which must be
 * assigned.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class SkyMapAnimationEvents : BaseObject
    {
        [SerializeField]
        private SkyPlayer m_skyPlayer;

        public void ShowMapObj()
        {
            m_skyPlayer.ActivateMapObj(true);
            m_skyPlayer.OpenMapSound();
        }

        public void HideMapObj()
        {
            m_skyPlayer.ActivateMapObj(false);
            m_skyPlayer.CloseMapSound();
        }

        public void FinishedMapIntro()
        {
            m_skyPlayer.IsMapIdle = true;
        }
    }
}
