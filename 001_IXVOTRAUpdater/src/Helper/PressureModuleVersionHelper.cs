using System.Collections.Generic;
using System.IO;
using Obdalio.Core;

namespace IXVOTRA.Updater.Helper
{
    /// <summary>
    /// Module firmware versions such as "CDP V3.9": the model (category) picks the loader, model and
    /// major version make the hardware, and a firmware file is named by its version ("CDP V3.9.bin")
    /// in the folder of its loader mode.
    /// </summary>
    public static class PressureModuleVersionHelper
    {
        static readonly Dictionary<string, PressureModuleLoaderMode> s_LoaderByModel = new Dictionary<string, PressureModuleLoaderMode>
        {
            { "CDP", PressureModuleLoaderMode.CSTV2 },
            { "DPS", PressureModuleLoaderMode.CSTV2 },
            { "DPS_EX", PressureModuleLoaderMode.CSTV2 },
            { "PMK", PressureModuleLoaderMode.CST },
            { "DPG", PressureModuleLoaderMode.LIERDA },
        };

        public static bool GetLoaderModeByVersion(XVersion version, out PressureModuleLoaderMode loaderMode)
        {
            loaderMode = PressureModuleLoaderMode.CSTV2;
            return XVersion.IsValid(version) && s_LoaderByModel.TryGetValue(version.Category.ToUpperInvariant().Replace('-', '_'), out loaderMode);
        }

        public static string GetFirmwareDirectoryNameByLoaderMode(PressureModuleLoaderMode loaderMode) => loaderMode.ToString();

        public static XVersion GetHardwareFromFirmware(XVersion firmware, PressureModuleLoaderMode loaderMode)
        {
            return new XVersion($"{firmware.Category} V{firmware.Major}");
        }

        public static string GetVersionFromFile(string file, PressureModuleLoaderMode loaderMode)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            return XVersion.IsValid(new XVersion(name)) ? name : string.Empty;
        }
    }
}
