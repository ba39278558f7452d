// Stand-in for Unity Cinemachine: the noise component; it holds its noise profile (no noise is computed).
namespace Cinemachine
{
    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public NoiseSettings m_NoiseProfile;

        public override CinemachineCore.Stage Stage
        {
            get { return CinemachineCore.Stage.Noise; }
        }

        public override void MutateCameraState(ref CameraState state, float deltaTime)
        {
        }
    }
}
