using System;
using System.Diagnostics;
using System.IO;

namespace Obdalio.OS
{
    public static class OSMethod
    {
        /// <summary>
        /// Starts the program launcher (IXVOTRA.exe, one folder above this program) and ends this
        /// process; false, and nothing ends, when the launcher cannot be started.
        /// </summary>
        public static bool RestartIXVOTRA()
        {
            string launcher = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "IXVOTRA.exe"));
            try
            {
                if (!File.Exists(launcher))
                    return false;
                Process.Start(new ProcessStartInfo(launcher) { WorkingDirectory = Path.GetDirectoryName(launcher) });
            }
            catch (Exception)
            {
                return false;
            }
            Environment.Exit(0);
            return true;
        }
    }
}
