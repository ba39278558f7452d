// Stand-in for the Rewired input package: a joystick (gamepad). Vibration is kept as motor values that timed vibration lets fall to 0 when its time (unscaled) runs out.
using System;
using UnityEngine;

namespace Rewired
{
    public class Joystick : Controller
    {
        private readonly Guid m_hardwareTypeGuid;
        private readonly bool m_supportsVibration;
        private float m_leftMotor;
        private float m_rightMotor;
        private float m_leftMotorEnd = float.PositiveInfinity;
        private float m_rightMotorEnd = float.PositiveInfinity;

        internal Joystick(int id, string name, Guid hardwareTypeGuid, bool supportsVibration)
            : base(id, name, ControllerType.Joystick, name + " #" + id)
        {
            m_hardwareTypeGuid = hardwareTypeGuid;
            m_supportsVibration = supportsVibration;
        }

        public Guid hardwareTypeGuid
        {
            get { return m_hardwareTypeGuid; }
        }

        public bool supportsVibration
        {
            get { return m_supportsVibration; }
        }

        public float vibrationLeftMotor
        {
            get { return Time.unscaledTime < m_leftMotorEnd ? m_leftMotor : 0f; }
        }

        public float vibrationRightMotor
        {
            get { return Time.unscaledTime < m_rightMotorEnd ? m_rightMotor : 0f; }
        }

        public void SetVibration(float leftMotorValue, float rightMotorValue)
        {
            SetVibration(leftMotorValue, rightMotorValue, float.PositiveInfinity, float.PositiveInfinity);
        }

        /// <summary>
        /// Only stores the clamped motor values and their end times, which the two vibration
        /// getters read back; unlike Rewired, which drives the motors of the joystick's hardware,
        /// no device ever vibrates here.
        /// </summary>
        public void SetVibration(float leftMotorValue, float rightMotorValue, float leftMotorDuration, float rightMotorDuration)
        {
            if (!m_supportsVibration)
            {
                return;
            }
            m_leftMotor = Mathf.Clamp01(leftMotorValue);
            m_rightMotor = Mathf.Clamp01(rightMotorValue);
            m_leftMotorEnd = Time.unscaledTime + leftMotorDuration;
            m_rightMotorEnd = Time.unscaledTime + rightMotorDuration;
        }

        public void StopVibration()
        {
            m_leftMotor = 0f;
            m_rightMotor = 0f;
        }
    }
}
