using System.Diagnostics;
using System.IO;

namespace IXVOTRA.Updater.Helper
{
    /// <summary>
    /// Versions of the files in a package. A controller firmware file is named
    /// "hardware_firmware.ext", e.g. "H1.0_IXVOTRA-FCU V2.3.bin".
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// The file version of a program, empty when the file is missing or has none.
        /// </summary>
        public static string GetFileVersion(string file)
        {
            return File.Exists(file) ? FileVersionInfo.GetVersionInfo(file).FileVersion ?? string.Empty : string.Empty;
        }

        public static string GetLocalHardwareVersion(string file) => NamePart(file, 0);

        public static string GetLocalFirmwareVersion(string file) => NamePart(file, 1);

        static string NamePart(string file, int index)
        {
            string[] parts = Path.GetFileNameWithoutExtension(file).Split(new[] { '_' }, 2);
            return parts.Length == 2 ? parts[index].Trim() : string.Empty;
        }
    }
}
