using System.Collections.Generic;

namespace IXVOTRA.Updater.Config
{
    /// <summary>
    /// Where this run installs to and where the package's parts lie, set from the start arguments.
    /// </summary>
    public class UpgradeFirmwareConfig
    {
        public static UpgradeFirmwareConfig Instance { get; } = new UpgradeFirmwareConfig();

        /// <summary>
        /// The installation root (ends with a separator).
        /// </summary>
        public string DeployRootPath { get; set; } = string.Empty;

        /// <summary>
        /// The package root, holding program, resources, tools, config and boot.
        /// </summary>
        public string UpdateHostPath { get; set; } = string.Empty;

        /// <summary>
        /// Controller firmware files, named "hardware_firmware.ext".
        /// </summary>
        public string UpdateControllerPath { get; set; } = string.Empty;

        /// <summary>
        /// Module firmware files, one folder per loader mode, named by their version.
        /// </summary>
        public string UpdateModulesPath { get; set; } = string.Empty;

        public bool IsLiquidControl { get; set; }

        public List<UpdateItem> updateItems { get; } = new List<UpdateItem>();
    }
}
