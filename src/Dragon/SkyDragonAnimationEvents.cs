/*
 * Receives animation events from the flying dragon and forwards each one to
 * DragonFlightController. Every forward is skipped when no controller is assigned, using Unity's
 * object bool test.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class SkyDragonAnimationEvents : BaseObject
    {
        [SerializeField]
        private SkyPlayer m_skyPlayer;
        [SerializeField]
        private DragonFlightController m_skyPlayerController;

        public void StopForReturningToSafeAreaDragon()
        {
            if (m_skyPlayerController)
            {
                m_skyPlayerController.StopDragon();
            }
        }

        public void StopReturningToSafeArea()
        {
            if (m_skyPlayerController)
            {
                m_skyPlayerController.StopReturningToSafeArea();
            }
        }

        public void StartReturnCameraRotation(float remainingTime)
        {
            if (m_skyPlayerController)
            {
                // remainingTime comes from the animation event's float parameter and is passed on
                // unchanged.
                m_skyPlayerController.StartReturnCameraRotation(remainingTime);
            }
        }
        
        public void EndSpawning()
        {
            if(m_skyPlayerController)
            {
                // Tells the controller the spawn animation has ended.
                m_skyPlayerController.EndSpawningAnim();
            }
        }

        public void EndLanding()
        {
            if(m_skyPlayerController)
            {
                // Tells the controller the landing animation has ended.
                m_skyPlayerController.EndLandingAnim();
            }
        }
    }
}
