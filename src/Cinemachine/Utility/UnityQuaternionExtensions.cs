using UnityEngine;

namespace Cinemachine.Utility
{
    public static class UnityQuaternionExtensions
    {
        /// <summary>
        /// Performs a Slerp as if the "up" vector were the defined planeUp.  To get a good
        /// result, both rotations must be equidistant from plane[up].  No error is reported if
        /// this is not the case, but value will pop when t>=0.5.  Output is always normalized.
        /// </summary>
        public static Quaternion SlerpWithReferenceUp(
            Quaternion qA, Quaternion qB, float t, Vector3 up)
        {
            var qAd = qA * Vector3.forward;
            var qBd = qB * Vector3.forward;
            var projA = qAd.ProjectOntoPlane(up);
            var projB = qBd.ProjectOntoPlane(up);
            // If either forward lies along up there is no heading to measure from, so a plain
            // Slerp is used.
            if (projA.AlmostZero() || projB.AlmostZero())
                return Quaternion.Slerp(qA, qB, t);

            // It's the angles that must be interpolated
            var lookAt = Quaternion.LookRotation(projA, up);
            // Both rotations are expressed relative to A's flattened heading, so the Euler angles
            // interpolate around up instead of world axes.
            var qd1 = Quaternion.Inverse(lookAt) * qA;
            var qd2 = Quaternion.Inverse(lookAt) * qB;
            Vector3 rot1 = qd1.eulerAngles;
            Vector3 rot2 = qd2.eulerAngles;
            // LerpAngle takes the short way round, e.g. 350 to 10 degrees passes through 0, not
            // 180.
            return lookAt * Quaternion.Euler(
                Mathf.LerpAngle(rot1.x, rot2.x, t),
                Mathf.LerpAngle(rot1.y, rot2.y, t),
                Mathf.LerpAngle(rot1.z, rot2.z, t));
        }

        /// <summary>
        /// Makes sure that the quaternion has magnitude 1.
        /// </summary>
        public static Quaternion Normalized(this Quaternion q)
        {
            // All four components are scaled together, e.g. (0,0,0,2) becomes the identity
            // (0,0,0,1).
            var v = new Vector4(q.x, q.y, q.z, q.w).normalized;
            return new Quaternion(v.x, v.y, v.z, v.w);
        }

        /// <summary>
        /// Return the vector2 that represents the pitch/yaw rotation needed to
        /// look along 'lookDirection' as seen by an observer who is looking along +Z.
        /// In the returned vector, pitch is .x, yaw is .y.
        /// Resulting yaw has no effect when lookDirection is straight up or down.
        /// </summary>
        public static Vector2 GetCameraRotationToTarget(
            this Quaternion orient, Vector3 lookAtDir, Vector3 worldUp)
        {
            // A zero direction needs no rotation to reach it.
            if (lookAtDir.AlmostZero())
                return Vector2.zero;

            // Work in the observer's local space, where forward is +Z.
            Quaternion toCameraSpace = Quaternion.Inverse(orient);
            Vector3 observerUp = toCameraSpace * worldUp;
            lookAtDir = toCameraSpace * lookAtDir;
            float yaw = 0;

            var flatDir = lookAtDir.ProjectOntoPlane(observerUp);
            // Looking straight along up or down leaves yaw at 0.
            if (!flatDir.AlmostZero())
            {
                Vector3 flatForward = Vector3.forward.ProjectOntoPlane(observerUp);
                if (flatForward.AlmostZero())
                {
                    // We can't see any of worldUp.  We are looking along our own up or down direction
                    if (Vector3.Dot(Vector3.forward, observerUp) > 0)
                        flatForward = Vector3.down.ProjectOntoPlane(observerUp);
                    else
                        flatForward = Vector3.up.ProjectOntoPlane(observerUp);
                }
                yaw = flatForward.SignedAngle(flatDir, observerUp);
            }

            // Get the pitch relative to the "flat" observer
            Quaternion pitch_frame = Quaternion.AngleAxis(yaw, observerUp);
            // Pitch is measured in the frame already turned by yaw, about that frame's right axis.
            float pitch = (pitch_frame * Vector3.forward).SignedAngle(
                lookAtDir, pitch_frame * Vector3.right);

            return new Vector2(pitch, yaw);
        }

        /// <summary>
        /// Applies a rotation in the form GetCameraRotationToTarget returns: x is pitch, y is yaw.
        /// </summary>
        public static Quaternion ApplyCameraRotation(
            this Quaternion orient, Vector2 rot, Vector3 worldUp)
        {
            Quaternion local = Quaternion.AngleAxis(rot.x, Vector3.right);
            // Yaw on the left turns about world up; pitch on the right turns about the rotation's
            // own right axis.
            return Quaternion.AngleAxis(rot.y, worldUp) * orient * local;    
        }
    }
}
