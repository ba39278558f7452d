// Stand-in for Cinemachine: Cinemachine.Utility.UnityVectorExtensions (vector helpers used by the game's quaternion extensions).
using UnityEngine;

namespace Cinemachine.Utility
{
    /// <summary>
    /// Vector helpers; ProjectOntoPlane accepts non-unit normals, unlike Cinemachine's unit-normal
    /// version.
    /// </summary>
    public static class UnityVectorExtensions
    {
        public const float Epsilon = 0.0001f;

        public static bool AlmostZero(this Vector3 v)
        {
            return v.sqrMagnitude < Epsilon * Epsilon;
        }

        public static Vector3 ProjectOntoPlane(this Vector3 vector, Vector3 planeNormal)
        {
            return Vector3.ProjectOnPlane(vector, planeNormal);
        }

        public static float SignedAngle(this Vector3 from, Vector3 to, Vector3 refNormal)
        {
            return Vector3.SignedAngle(from, to, refNormal);
        }
    }
}
