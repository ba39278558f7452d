// Stand-in for Unity Cinemachine: the extension that keeps the camera inside a bounding volume (the collider's world bounds).
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// Clamps to the collider's axis-aligned bounds box, where Cinemachine moves to its closest
    /// point.
    /// </summary>
    public class CinemachineConfiner : CinemachineExtension
    {
        public Collider m_BoundingVolume;

        protected override void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            if (stage != CinemachineCore.Stage.Body || m_BoundingVolume == null)
            {
                return;
            }

            Vector3 min;
            Vector3 max;
            m_BoundingVolume.GetWorldBounds(out min, out max);
            Vector3 position = state.FinalPosition;
            Vector3 confined = new Vector3(
                Mathf.Clamp(position.x, min.x, max.x),
                Mathf.Clamp(position.y, min.y, max.y),
                Mathf.Clamp(position.z, min.z, max.z));
            state.PositionCorrection += confined - position;
        }
    }
}
