using Obdalio.Platform.Aaeon;

namespace IXVOTRA.Platform
{
    /// <summary>
    /// The system fan (fan 1 of the host board).
    /// </summary>
    public static class FanManager
    {
        public enum SystemFanRunningMode
        {
            Auto,
            Manual
        }

        const int SystemFan = 1;
        static SystemFanRunningMode s_RunningMode = SystemFanRunningMode.Auto;

        /// <summary>
        /// Auto hands the duty to the board; Manual keeps the last ratio set.
        /// </summary>
        public static SystemFanRunningMode RunningMode
        {
            get => s_RunningMode;
            set
            {
                if (Fan.SetAutoMode(SystemFan, value == SystemFanRunningMode.Auto))
                    s_RunningMode = value;
            }
        }

        public static bool GetFan1DutyRatio(out float ratio) => Fan.GetDutyRatio(SystemFan, out ratio);

        /// <summary>
        /// ratio: 0-100 %; a ratio set puts the fan in Manual.
        /// </summary>
        public static bool SetFan1DutyRatio(float ratio)
        {
            if (!Fan.SetDutyRatio(SystemFan, ratio))
                return false;
            s_RunningMode = SystemFanRunningMode.Manual;
            return true;
        }
    }
}
