using System;
using System.Runtime.InteropServices;

namespace Obdalio.OS
{
    /// <summary>
    /// Local clock of the machine; SystemTime has the Win32 SYSTEMTIME layout that SetLocalTime takes.
    /// </summary>
    public static class TimeUtil
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct SystemTime
        {
            public ushort year;
            public ushort month;
            public ushort dayOfWeek;
            public ushort day;
            public ushort hour;
            public ushort minute;
            public ushort second;
            public ushort milliseconds;
        }

        public static DateTime GetLocalTime() => DateTime.Now;

        /// <summary>
        /// Sets the local clock; false where the system refuses or kernel32 is not available.
        /// </summary>
        public static bool SetLocalTime(SystemTime time)
        {
            try
            {
                return SetLocalTime(ref time);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                return false;
            }
        }

        public static SystemTime DateTime2SystemTime(DateTime time)
        {
            return new SystemTime
            {
                year = (ushort)time.Year,
                month = (ushort)time.Month,
                dayOfWeek = (ushort)time.DayOfWeek,
                day = (ushort)time.Day,
                hour = (ushort)time.Hour,
                minute = (ushort)time.Minute,
                second = (ushort)time.Second,
                milliseconds = (ushort)time.Millisecond
            };
        }

        /// <summary>
        /// dayOfWeek is ignored; a date that does not exist (e.g. 31 February) throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime SystemTime2DateTime(SystemTime time)
        {
            return new DateTime(time.year, time.month, time.day, time.hour, time.minute, time.second, time.milliseconds, DateTimeKind.Local);
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool SetLocalTime(ref SystemTime time);
    }
}
