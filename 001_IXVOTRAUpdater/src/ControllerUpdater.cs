/*
 * Decides whether the controller needs a firmware update and then carries it out. AnalysisVersion
 * reads the running firmware and hardware versions from a dictionary, asks GetPackage to pick a
 * package file from the configured controller folder, and adds an UpdateItem wrapping a new
 * ControllerUpdater to the shared list on UpgradeFirmwareConfig. Later, Execute on that updater
 * hands the chosen file to a ControllerUpgrader_CSTLoaderV2, logs any failure as an ErrorMessage
 * and closes the upgrader afterwards. Whether a package was found is passed on as the upgrade
 * flag, so an item with nothing to install reports success without doing anything.
 */
using System;
using System.IO;
using IXVOTRA.Updater.Config;
using Obdalio.Core;
using Obdalio.Log;
using IXVOTRA.Updater.Helper;
using System.Collections.Generic;

namespace IXVOTRA.Updater
{
    /// <summary>
    /// Updater for Controller.
    /// </summary>
    public class ControllerUpdater : IUpdater
    {
        /// <summary>
        /// Controller Update Flag.
        /// </summary>
        private readonly bool _IsUpgrade = false;

        /// <summary>
        /// Path of package for update.
        /// </summary>
        private readonly string _UpgradeFileName = string.Empty;

        /// <summary>
        /// Init a instance of ControllerUpdater.
        /// </summary>
        /// <param name="isUpgrade">Whether update or not.</param>
        /// <param name="upgradeFileName">path of package for update.</param>
        public ControllerUpdater(bool isUpgrade, string upgradeFileName)
        {
            _IsUpgrade = isUpgrade;
            _UpgradeFileName = upgradeFileName;
        }

        /// <summary>
        /// Excute update.
        /// </summary>
        /// <param name="updateInfo">Description of this Update.</param>
        /// <param name="updateProgress"> Description of Update Progress.</param>
        public bool Execute(UpdateInfoDelegate updateInfo, UpdateProgressDelegate updateProgress)
        {
            // Nothing to install counts as success, so an item without a package never fails the
            // run.
            if (!_IsUpgrade)
            {
                return true;
            }

            // An upgrade was requested but no file path was given, so this fails before any
            // progress is reported or any upgrader is created.
            if (string.IsNullOrEmpty(_UpgradeFileName))
            {
                return false;
            }

            // The text comes from the WPF application resources, so this needs Application.Current
            // and that resource key to exist.
            updateInfo?.Invoke(System.Windows.Application.Current.Resources["UpgradeController"].ToString());

            updateProgress?.Invoke(100, 0);

            bool ret = false;

            ErrorMessage errorMessage = new ErrorMessage();

            // The upgrader is created outside the try so the finally block can close it whether
            // UpgradeFirmware returns true, returns false or throws.
            IUpgrader upgrader = new ControllerUpgrader_CSTLoaderV2();
            try
            {
                // The callback's Invoke is passed as the upgrader's progress callback, or null
                // when the caller gave none, so the upgrader never gets a wrapper around a null
                // delegate.
                if (upgrader.UpgradeFirmware(_UpgradeFileName, new UpgradeOption(false), updateProgress is null ? null : updateProgress.Invoke))
                {
                    ret = true;
                }
                else
                {
                    ret = false;

                    // Code 100 is used both for a false return here and for any exception that is
                    // not a TallaViaException.
                    errorMessage.ErrorCode = 100;
                    errorMessage.Message = "Controller upgrade firmware error.";

                    LogHelper.Error(errorMessage.ToString());
                }

            }
            catch (TallaViaException ex)
            {
                // The exception's own code is logged and ret stays false, so the method returns
                // false instead of rethrowing.
                errorMessage.ErrorCode = ex.ExceptionCode;
                errorMessage.Message = ex.Message;

                LogHelper.Error(errorMessage.ToString());
            }
            catch (Exception ex)
            {
                
                errorMessage.ErrorCode = 100;
                errorMessage.Message = ex.Message;

                LogHelper.Error(errorMessage.ToString());

            }
            finally
            {
                upgrader.Close();
            }

            return ret;


        }

        /// <summary>
        /// Analysis current version and newcon version for Controller.
        /// </summary>
        /// <param name="args">current/new Version of Controller.</param>
        public static void AnalysisVersion(Dictionary<string, string> args)
        {
            // Both keys must be present; if either is missing, no item is added at all.
            if (args.TryGetValue("Controller", out string controllerFirmwareVersion) &&
                args.TryGetValue("ControllerHardware", out string controllerHardwareVersion))
            {
                ControllerUpdateInfo currentControllerVerisonInfo = new ControllerUpdateInfo
                {
                    FirmwareVersion = new XVersion(controllerFirmwareVersion),
                    HardwareVersion = new XVersion(controllerHardwareVersion)
                };

                bool isMatchHardware = UpdateConfig.Instance.ControllerMatchHardware;
                bool isMatchFirmware = UpdateConfig.Instance.ControllerMatchFirmware;

                // ret is true only when a package file was chosen; when it is false,
                // newControllerVerisonInfo is the empty info created at the start of GetPackage.
                bool ret = GetPackage(UpgradeFirmwareConfig.Instance.UpdateControllerPath, 
                                      currentControllerVerisonInfo, 
                                      isMatchHardware, 
                                      isMatchFirmware,
                                      out ControllerUpdateInfo newControllerVerisonInfo);


                // Firmware 1.2.0 with hardware A1 shows as "1.2.0" and "A1" on separate lines;
                // when no package is found, the new column shows "---" instead.
                string currentStr = $"{controllerFirmwareVersion}\r\n{controllerHardwareVersion}";
                string newStr = ret? $"{newControllerVerisonInfo.FirmwareVersion}\r\n{newControllerVerisonInfo.HardwareVersion}" : "---";

                // Passing ret as the upgrade flag makes Execute return true without doing anything
                // when no package was found.
                IUpdater updater = new ControllerUpdater(ret, newControllerVerisonInfo.Name);
                UpdateItem item = new UpdateItem(Configuration.LanguageHelper.LanguageResource["ControlPanel"], ret, currentStr, newStr, updater);
                
                // Each call adds one entry to the shared list held by
                // UpgradeFirmwareConfig.Instance.
                UpgradeFirmwareConfig.Instance.updateItems.Add(item);

            }
        }

        /// <summary>
        /// Analysis whether match firmware file.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <param name="currentVersionInfo">Curren version.</param>
        /// <param name="isMatchHardware">Whether match hardware or not.</param>
        /// <param name="isMatchFirmware">Whether match firmware or not</param>
        /// <param name="newVersionInfo">Latest version.</param>
        /// <returns>True: Find a newer firmware file.
        /// False: No firmware file anymore.</returns>
        private static bool GetPackage(string path,
                                       ControllerUpdateInfo currentVersionInfo,
                                       bool isMatchHardware,
                                       bool isMatchFirmware,
                                       out ControllerUpdateInfo newVersionInfo)
        {
            // The out value is assigned first so every early return leaves the caller an empty
            // info rather than an unassigned one.
            newVersionInfo = new ControllerUpdateInfo();

            // A missing or empty folder just means there is no package; it is not treated as an
            // error.
            if (!Directory.Exists(path))
                return false;

            string[] FilePaths = Directory.GetFiles(path);
            if (FilePaths.Length == 0)
                return false;

            List<ControllerUpdateInfo> matchVersionInfos = new List<ControllerUpdateInfo>();

            // The search starts from the current version, so only a file with strictly newer
            // firmware can replace it.
            ControllerUpdateInfo latestFirmwareVersionInfo = currentVersionInfo;

            bool isNewFirmware = false;
            foreach (string file in FilePaths)
            {
                ControllerUpdateInfo unknownVersernInfo = new ControllerUpdateInfo();

                //check hardware
              
                string unknowHardwareVersion = CommonHelper.GetLocalHardwareVersion(file);
                // Files whose hardware or firmware version cannot be read are skipped, which keeps
                // unrelated files in the folder out of the choice.
                if (string.IsNullOrEmpty(unknowHardwareVersion))
                {
                    continue;
                }
                unknownVersernInfo.HardwareVersion = new XVersion(unknowHardwareVersion);

                //check firmware
                string unkownfirmwareVersion = CommonHelper.GetLocalFirmwareVersion(file);
                if (string.IsNullOrEmpty(unkownfirmwareVersion))
                {
                    continue;
                }
                unknownVersernInfo.FirmwareVersion = new XVersion(unkownfirmwareVersion);

                // Name holds the full path from Directory.GetFiles, which later becomes the file
                // handed to the upgrader.
                unknownVersernInfo.Name = file;

                //only check firmware.
                if (!isMatchHardware && !isMatchFirmware)
                {
                    // With both matchings off, every readable file qualifies whatever its
                    // firmware version. isNewFirmware is never set on this path.
                    matchVersionInfos.Add(unknownVersernInfo);
                    continue;
                }

                //check hardware.
                if (isMatchHardware && unknownVersernInfo.HardwareVersion != currentVersionInfo.HardwareVersion)
                {
                    continue;
                }

                //only check hardware.
                if (!isMatchFirmware)
                {
                    matchVersionInfos.Add(unknownVersernInfo);
                    continue;
                }

                //found latest firmware file.
                if (unknownVersernInfo.FirmwareVersion > latestFirmwareVersionInfo.FirmwareVersion)
                {
                    latestFirmwareVersionInfo = unknownVersernInfo;
                    isNewFirmware = true;
                }
            }

            // A newer firmware file only happens when firmware matching is on. In that case
            // matchVersionInfos is always empty.
            if (isNewFirmware)
            {
                newVersionInfo = latestFirmwareVersionInfo;
                return true;
            }
            else
            {
                // In the non-firmware modes, no qualifying file means there is nothing to offer.
                if (matchVersionInfos.Count == 0)
                    return false;

                //found a controller.
                if (matchVersionInfos.Count == 1)
                {
                    newVersionInfo = matchVersionInfos[0];
                    return true;
                }

                //founded many controllers
                newVersionInfo = matchVersionInfos[0];
                return true;
            }
        }
    }
}
