// Stand-in for the host PC board (an AAEON single-board computer) and its board driver: digital
// I/O lines (the controller's power line, device-present inputs), fan, display backlight, buzzer
// and hardware monitor. It keeps the state the program sets and reads back nominal sensor values;
// no hardware is touched. IXVOTRA.Platform is the project's own code on top of it.
using System;

namespace Obdalio.Platform.Aaeon
{
    /// <summary>
    /// Digital I/O lines 0-7. Outputs keep what was written; inputs read low (nothing attached).
    /// </summary>
    public static class Dio
    {
        const int LineCount = 8;
        static readonly bool[] s_Outputs = new bool[LineCount];
        static readonly bool[] s_Inputs = new bool[LineCount];

        public static bool SetOutput(int line, bool high)
        {
            if (line < 0 || line >= LineCount)
                return false;
            s_Outputs[line] = high;
            return true;
        }

        public static bool GetInput(int line) => line >= 0 && line < LineCount && s_Inputs[line];
    }

    /// <summary>
    /// Fans by number from 1. In auto mode the board picks the duty; 50 % here.
    /// </summary>
    public static class Fan
    {
        const int FanCount = 2;
        const float AutoDutyRatio = 50f;
        static readonly bool[] s_Auto = { true, true };
        static readonly float[] s_DutyRatio = { AutoDutyRatio, AutoDutyRatio };

        public static bool SetAutoMode(int fan, bool auto)
        {
            if (fan < 1 || fan > FanCount)
                return false;
            s_Auto[fan - 1] = auto;
            if (auto)
                s_DutyRatio[fan - 1] = AutoDutyRatio;
            return true;
        }

        /// <summary>
        /// ratio: 0-100 %; switches the fan to manual.
        /// </summary>
        public static bool SetDutyRatio(int fan, float ratio)
        {
            if (fan < 1 || fan > FanCount || ratio < 0 || ratio > 100)
                return false;
            s_Auto[fan - 1] = false;
            s_DutyRatio[fan - 1] = ratio;
            return true;
        }

        public static bool GetDutyRatio(int fan, out float ratio)
        {
            ratio = 0;
            if (fan < 1 || fan > FanCount)
                return false;
            ratio = s_DutyRatio[fan - 1];
            return true;
        }
    }

    public static class Backlight
    {
        static int s_Brightness = 100;

        /// <summary>
        /// percent: 0-100; anything else is refused.
        /// </summary>
        public static bool SetBrightness(int percent)
        {
            if (percent < 0 || percent > 100)
                return false;
            s_Brightness = percent;
            return true;
        }
    }

    public static class Buzzer
    {
        static volatile bool s_On;

        public static void SetOn(bool on) => s_On = on;
    }

    /// <summary>
    /// Board sensors; the stand-in reads nominal values.
    /// </summary>
    public static class HWMonitor
    {
        public static TemperatureReadings Temperatures { get; } = new TemperatureReadings();
        public static VoltageReadings Voltages { get; } = new VoltageReadings();

        public class TemperatureReadings
        {
            public int CpuCelsius => 45;
            public int ChipsetCelsius => 42;
            public int SystemCelsius => 35;
        }

        public class VoltageReadings
        {
            public int VCORE_mV => 1050;
            public int VCC5V_mV => 5000;
            public int VCC3V_mV => 3300;
            public int VBAT => 3000;
            public int V5_mV => 5000;
            public int VSB5V_mV => 5000;
            public int V12_mV => 12000;
            public int VDIMM_mV => 1200;
            public int VSB3V_mV => 3300;
        }
    }
}
