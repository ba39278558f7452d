// Stand-in for Unity Cinemachine: the result of a virtual camera's pipeline: raw placement plus a correction that extensions add.
using UnityEngine;

namespace Cinemachine
{
    public struct CameraState
    {
        public Vector3 RawPosition;
        public Quaternion RawOrientation;
        public Vector3 PositionCorrection;

        public Vector3 FinalPosition
        {
            get { return RawPosition + PositionCorrection; }
        }
    }
}
