/*
 * Serializable description of one rumble effect, looked up by its identifier. Its fields fall into
 * a simple section, with a separate intensity and duration for each motor, and an animated section
 * holding an intensity curve. The type defaults to Simple.
 */
using System;
using UnityEngine;

namespace Sellaren
{
    [Serializable]
    public class RumbleProfile
    {
        #region Inspector Fields

        [SerializeField] string m_identifier = null;

        [SerializeField] RumbleProfileType m_type = RumbleProfileType.Simple;

        [Header("Simple rumble")]
        [SerializeField] float m_leftMotorIntensity;
        [SerializeField] float m_rightMotorIntensity;

        [SerializeField] float m_leftMotorTime;
        [SerializeField] float m_rightMotorTime;

        [Header("Advanced Animated rumble")]
        [SerializeField] AnimationCurve m_intensityCurve = null;

        #endregion

        #region Public Properties

        public string Identifier
        {
            get { return m_identifier; }
            // Identifier is the only settable property and is the key RumbleLibrary indexes by;
            // changing it after the library has built its dictionary does not update that key.
            set { m_identifier = value; }
        }

        public RumbleProfileType RumbleType
        {
            get { return m_type; }
        }

        public float LeftMotorIntensity
        {
            get { return m_leftMotorIntensity; }
        }

        public float RightMotorIntensity
        {
            get { return m_rightMotorIntensity; }
        }

        public float LeftMotorTime
        {
            get { return m_leftMotorTime; }
        }

        public float RightMotorTime
        {
            get { return m_rightMotorTime; }
        }

        public AnimationCurve IntensityCurve
        {
            get { return m_intensityCurve; }
        }

        #endregion
    }
}
