// Stand-in for Unity Cinemachine: Cinemachine.Timeline.CinemachineShot, a timeline clip naming the virtual camera of one shot.
using UnityEngine;
using UnityEngine.Playables;

namespace Cinemachine.Timeline
{
    public sealed class CinemachineShot : PlayableAsset
    {
        public ExposedReference<CinemachineVirtualCameraBase> VirtualCamera;
    }
}
