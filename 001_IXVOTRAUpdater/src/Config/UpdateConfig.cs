using System;
using System.Collections.Generic;
using System.IO;
using IXVOTRA.Common.Enum;
using Newtonsoft.Json;

namespace IXVOTRA.Updater.Config
{
    /// <summary>
    /// How packages are matched: read from UpdateConfig.json beside the updater when it is there,
    /// else firmware must fit the hardware and be newer, and no module is forced.
    /// </summary>
    public class UpdateConfig
    {
        public static UpdateConfig Instance { get; } = Load();

        public bool ControllerMatchHardware { get; set; } = true;
        public bool ControllerMatchFirmware { get; set; } = true;
        public bool PressureModuleMatchHardware { get; set; } = true;
        public bool PressureModuleMatchFirmware { get; set; } = true;

        /// <summary>
        /// Modules written whatever their version, with the loader to use.
        /// </summary>
        public Dictionary<BoardPMType, PressureModuleLoaderMode> ForceUpgrade { get; set; } = new Dictionary<BoardPMType, PressureModuleLoaderMode>();

        public bool IsForceUpgrade(BoardPMType moduleType, out PressureModuleLoaderMode loaderMode)
        {
            return ForceUpgrade.TryGetValue(moduleType, out loaderMode);
        }

        static UpdateConfig Load()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateConfig.json");
            return File.Exists(file) ? JsonConvert.DeserializeObject<UpdateConfig>(File.ReadAllText(file)) ?? new UpdateConfig() : new UpdateConfig();
        }
    }
}
