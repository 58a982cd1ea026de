using System;
using System.Diagnostics;

namespace Obdalio.OS.Native
{
    public static class DateTimeUtil
    {
        /// <summary>
        /// Sets the system time zone by its Windows id (e.g. "China Standard Time") through tzutil.
        /// False when the id is unknown or the tool cannot run.
        /// </summary>
        public static bool SetSystemTimeZone(string timeZoneId)
        {
            if (string.IsNullOrWhiteSpace(timeZoneId))
                return false;
            try
            {
                var info = new ProcessStartInfo("tzutil.exe", "/s \"" + timeZoneId.Replace("\"", string.Empty) + "\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using (Process p = Process.Start(info))
                {
                    p.WaitForExit(10000);
                    return p.HasExited && p.ExitCode == 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
