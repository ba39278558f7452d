// Stand-in for Unity Cinemachine: Cinemachine.Timeline.CinemachineMixer, the behaviour of a Cinemachine track's mixer (timelines are not played here).
using UnityEngine.Playables;

namespace Cinemachine.Timeline
{
    public sealed class CinemachineMixer : PlayableBehaviour
    {
    }
}
