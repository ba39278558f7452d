// Stand-in for Unity Cinemachine: a running blend between two virtual cameras.
namespace Cinemachine
{
    public class CinemachineBlend
    {
        private readonly CinemachineBlendDefinition m_definition;

        public CinemachineBlend(CinemachineVirtualCameraBase camA, CinemachineBlendDefinition definition)
        {
            CamA = camA;
            m_definition = definition;
            Duration = definition.m_Time;
            TimeInBlend = 0f;
        }

        public CinemachineVirtualCameraBase CamA { get; private set; }

        public float TimeInBlend { get; set; }

        public float Duration { get; set; }

        public bool IsComplete
        {
            get { return TimeInBlend >= Duration; }
        }

        /// <summary>How far the view has moved from CamA to CamB, 0..1, along the blend's curve.</summary>
        public float BlendWeight
        {
            get { return Duration <= 0f ? 1f : m_definition.Evaluate(TimeInBlend / Duration); }
        }
    }
}
