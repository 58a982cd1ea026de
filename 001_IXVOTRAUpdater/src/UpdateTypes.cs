using System;
using Obdalio.Core;

namespace IXVOTRA.Updater
{
    /// <summary>
    /// Shows a text of the running step.
    /// </summary>
    public delegate void UpdateInfoDelegate(string info);

    /// <summary>
    /// Reports progress as (total, current); returns the percentage shown.
    /// </summary>
    public delegate double UpdateProgressDelegate(double total, double current);

    /// <summary>
    /// One part of the installation that an update package can replace.
    /// </summary>
    public interface IUpdater
    {
        bool Execute(UpdateInfoDelegate updateInfo, UpdateProgressDelegate updateProgress);
    }

    /// <summary>
    /// Writes a firmware file into a board through its loader.
    /// </summary>
    public interface IUpgrader
    {
        bool UpgradeFirmware(string fileName, UpgradeOption option, Func<double, double, double> func);

        void Close();
    }

    /// <summary>
    /// A row of the updater's list: what is installed, what the package holds, and who updates it.
    /// </summary>
    public class UpdateItem
    {
        public string Title { get; }
        public bool IsNeedUpgrade { get; }
        public string CurrentVersion { get; }
        public string NewVersion { get; }
        public IUpdater Updater { get; }

        public UpdateItem(string title, bool isNeedUpgrade, string currentVersion, string newVersion, IUpdater updater)
        {
            Title = title;
            IsNeedUpgrade = isNeedUpgrade;
            CurrentVersion = currentVersion;
            NewVersion = newVersion;
            Updater = updater;
        }
    }

    /// <summary>
    /// Versions of a board or of a firmware file; Name is the file's path.
    /// </summary>
    public class ControllerUpdateInfo
    {
        public XVersion FirmwareVersion { get; set; } = new XVersion();
        public XVersion HardwareVersion { get; set; } = new XVersion();
        public string Name { get; set; } = string.Empty;
    }

    /// <summary>
    /// The loader a pressure module's firmware is written through.
    /// </summary>
    public enum PressureModuleLoaderMode
    {
        CSTV2,
        CST,
        LIERDA,
    }
}
