using Cinemachine;
using Sellaren.Dragon;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class CameraTests : EngineTest
    {
        private static CinemachineVirtualCamera VirtualCamera(GameObject parent, string name, Vector3 offset)
        {
            GameObject go = Child(parent, name);
            CinemachineVirtualCamera vcam = go.AddComponent<CinemachineVirtualCamera>();
            go.AddComponent<CinemachineTransposer>().m_FollowOffset = offset;
            return vcam;
        }

        /// <summary>
        /// The boot prefab's camera rig: the controller with the exploration camera (human, dragon and take-off virtual
        /// cameras, the audio listener), the flight camera and the UI camera.
        /// </summary>
        internal static DragonCameraController CameraRig()
        {
            var rig = new GameObject("[DragonCamera]");
            rig.SetActive(false);
            DragonCameraController controller = rig.AddComponent<DragonCameraController>();
            GameObject explorationObject = Child(rig, "ExplorationCamera", typeof(CinemachineBrain));
            ExplorationCamera exploration = explorationObject.AddComponent<ExplorationCamera>();
            CinemachineVirtualCamera human = VirtualCamera(explorationObject, "HumanCam", new Vector3(0f, 6f, -8f));
            CinemachineVirtualCamera dragon = VirtualCamera(explorationObject, "DragonCam", new Vector3(0f, 3f, -4f));
            human.Priority = 10;
            dragon.Priority = 5;
            Set(exploration, "m_humanCamera", human);
            Set(exploration, "m_dragonCamera", dragon);
            Set(exploration, "m_humanConfiner", human.gameObject.AddComponent<CinemachineConfiner>());
            Set(exploration, "m_dragonConfiner", dragon.gameObject.AddComponent<CinemachineConfiner>());
            Set(exploration, "m_takeOffCamera", VirtualCamera(explorationObject, "TakeOffCam", Vector3.back));
            Set(exploration, "m_levelBoundsVar", ScriptableObject.CreateInstance<ColliderVariable>());
            Set(exploration, "m_audioListener", Child(explorationObject, "AudioListener", typeof(DragonAudioListener)).GetComponent<DragonAudioListener>());
            Set(controller, "m_explorationCamera", exploration);
            Set(controller, "m_flightCamera", Child(rig, "FlightCamera", typeof(FlightCamera)).GetComponent<FlightCamera>());
            Set(controller, "m_uiCamera", Child(rig, "UICamera", typeof(Camera), typeof(UICamera)).GetComponent<UICamera>());
            rig.SetActive(true);
            return controller;
        }

        [Fact]
        public void TheControllerPicksTheExplorationCameraWhoseZoomEventTweensTheFollowDistance()
        {
            DragonGame game = GameRig.Game();
            Set(game, "m_gameState", GameState.Exploration);
            GameRig.Hud();

            DragonCameraController controller = CameraRig();
            ExplorationCamera exploration = Get<ExplorationCamera>(controller, "m_explorationCamera");
            GameObject explorationObject = exploration.gameObject;
            CinemachineVirtualCamera human = Get<CinemachineVirtualCamera>(exploration, "m_humanCamera");
            CinemachineVirtualCamera dragon = Get<CinemachineVirtualCamera>(exploration, "m_dragonCamera");
            FlightCamera flight = Get<FlightCamera>(controller, "m_flightCamera");
            GameObject uiObject = Get<UICamera>(controller, "m_uiCamera").gameObject;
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
            Run(10);
            float mid = human.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset.magnitude;
            Assert.InRange(mid, 10.5f, 19.5f);
            Run(40);
            Vector3 offset = human.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset;
            Assert.Equal(20f, offset.magnitude, 3);
            Assert.Equal(0.6f, offset.normalized.y, 3);
            Assert.Equal(20f, dragon.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset.magnitude, 3);

            exploration.ResetCamera();
            Assert.Equal(10f, human.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset.magnitude, 3);
        }
    }
}
