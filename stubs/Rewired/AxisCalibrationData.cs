// Stand-in for the Rewired input package: axis calibration. The stand-in device reports axis values as set, so the default dead zone is 0 (an axis at rest reads 0).
namespace Rewired
{
    public class AxisCalibrationData
    {
        private static readonly AxisCalibrationData s_default = new AxisCalibrationData(0f);

        public readonly float deadZone;

        public AxisCalibrationData(float deadZone)
        {
            this.deadZone = deadZone;
        }

        public static AxisCalibrationData Default
        {
            get { return s_default; }
        }
    }
}
