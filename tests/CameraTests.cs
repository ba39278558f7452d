/*
 * Checks the camera rig that the host builds from the boot prefab, and also exposes that rig to
 * other tests. InitCamera must run before the exploration camera is active. After that, a zoom
 * event tweens the follow offset of both exploration virtual cameras to the given distance over
 * several frames, and ResetCamera brings the human camera's offset back.
 */
using Cinemachine;
using Dragon.Host;
using Sellaren.Dragon;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class CameraTests : EngineTest
    {
        /// <summary>An instance of the boot prefab's camera rig, built by the host as the launch builds it.</summary>
        internal static DragonCameraController CameraRig()
        {
            // The rig is instantiated from the same prefab the launch uses, so the private fields
            // read below are wired as they are at boot.
            return GameRig.Instance(BootScene.BuildCameraPrefab).GetComponent<DragonCameraController>();
        }

        [Fact]
        public void TheControllerPicksTheExplorationCameraWhoseZoomEventTweensTheFollowDistance()
        {
            DragonGame game = GameRig.Game();
            // The state is forced to Exploration so that InitCamera chooses the exploration camera
            // over the flight and UI cameras.
            Set(game, "m_gameState", GameState.Exploration);
            GameRig.Hud();

            DragonCameraController controller = CameraRig();
            ExplorationCamera exploration = Get<ExplorationCamera>(controller, "m_explorationCamera");
            GameObject explorationObject = exploration.gameObject;
            CinemachineVirtualCamera human = Get<CinemachineVirtualCamera>(exploration, "m_humanCamera");
            CinemachineVirtualCamera dragon = Get<CinemachineVirtualCamera>(exploration, "m_dragonCamera");
            FlightCamera flight = Get<FlightCamera>(controller, "m_flightCamera");
            GameObject uiObject = Get<UICamera>(controller, "m_uiCamera").gameObject;
            // The offset is taken before any zoom, so later checks can compare both its length and
            // its direction.
            Vector3 start = human.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset;
            // One frame alone does not turn the exploration camera on; only InitCamera does.
            Run(1);
            Assert.False(explorationObject.activeSelf);

            controller.InitCamera();
            Assert.True(explorationObject.activeSelf);
            Assert.False(flight.gameObject.activeSelf);
            Assert.False(uiObject.activeSelf);

            var zoom = new CameraZoomSettings();
            Set(zoom, "m_distance", 20f);
            Set(zoom, "m_duration", 0.5f);
            DragonCameraEvents.SetCameraZoom(zoom);
            // Ten frames into the 0.5 s tween, the distance has to lie strictly between start plus
            // 0.5 and 19.5, which shows it is moving and has not jumped straight to 20.
            Run(10);
            float mid = human.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset.magnitude;
            Assert.InRange(mid, start.magnitude + 0.5f, 19.5f);
            Run(40);
            Vector3 offset = human.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset;
            Assert.Equal(20f, offset.magnitude, 3);
            // Only the length changes: the normalized y matches the start, so the offset keeps its
            // direction.
            Assert.Equal(start.normalized.y, offset.normalized.y, 3);
            // The same zoom also reaches the dragon camera.
            Assert.Equal(20f, dragon.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset.magnitude, 3);

            // The reset restores the length that was captured before the zoom.
            exploration.ResetCamera();
            Assert.Equal(start.magnitude, human.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset.magnitude, 3);
        }
    }
}
