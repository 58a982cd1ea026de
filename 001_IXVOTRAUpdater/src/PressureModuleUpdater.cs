/*
 * Decides whether a pressure module needs new firmware and carries out that upgrade.
 * AnalysisVersion reads the module's reported type, version and serial number from the argument
 * dictionary and settles the loader mode, either from the force-upgrade setting or from the
 * version. It then picks a firmware file from the folder for that mode through GetPackage and adds
 * an UpdateItem holding a new PressureModuleUpdater to UpgradeFirmwareConfig.Instance.updateItems.
 * That updater's Execute maps the module type to a bus address and the loader mode to an
 * IUpgrader, runs UpgradeFirmware and logs any failure as an ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Configuration;
using IXVOTRA.Common.Enum;
using IXVOTRA.Updater.Config;
using IXVOTRA.Updater.Helper;
using Obdalio.Core;
using Obdalio.Log;


namespace IXVOTRA.Updater
{
    /// <summary>
    /// 模块固件升级类
    /// </summary>
    public class PressureModuleUpdater : IUpdater
    {
        /// <summary>
        /// 是否升级
        /// </summary>
        private readonly bool _IsUpgrade = false;

        /// <summary>
        /// 升级固件名称
        /// </summary>
        private readonly string _UpgradeFileName = string.Empty;

        /// <summary>
        /// loader模式
        /// </summary>
        private readonly PressureModuleLoaderMode _LoaderMode = PressureModuleLoaderMode.CSTV2;

        /// <summary>
        /// 模块类型
        /// </summary>
        private readonly BoardPMType _ModuleType = BoardPMType.HighPressureModule;

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="isUpgrade">是否升级</param>
        /// <param name="upgradeFileName">升级文件</param>
        /// <param name="loaderMode">loader模式</param>
        /// <param name="moduleType">模块类型</param>
        public PressureModuleUpdater(bool isUpgrade, string upgradeFileName, PressureModuleLoaderMode loaderMode, BoardPMType moduleType)
        {
            _IsUpgrade = isUpgrade;
            _UpgradeFileName = upgradeFileName;
            _LoaderMode = loaderMode;
            _ModuleType = moduleType;
        }
        #endregion 构造函数

        #region 公共方法
        /// <summary>
        /// 执行更新
        /// </summary>
        /// <param name="updateInfo">更新文本委托</param>
        /// <param name="updateProgress">更新进度条委托</param>
        /// <returns></returns>
        public bool Execute(UpdateInfoDelegate updateInfo, UpdateProgressDelegate updateProgress)
        {
            // Nothing to upgrade counts as success. An upgrade with no file name fails before any
            // UI update or device access.
            if (!_IsUpgrade) return true;
            if (string.IsNullOrEmpty(_UpgradeFileName)) return false;
            if (updateInfo != null)
                updateInfo(Application.Current.Resources["UpgradeModule"].ToString() + "\r\n" + GetLanguangeStr(_ModuleType));
            if (updateProgress != null)
                updateProgress(100, 0);

            bool bResult = false;
            ErrorMessage result = new ErrorMessage();
            // Destination address for each module type: high 129, low 130, extension 131,
            // barometer 133. Any other type keeps 129.
            byte destAddress = 129;
            switch (_ModuleType)
            {
                case BoardPMType.HighPressureModule:
                    destAddress = 129;
                    break;
                case BoardPMType.LowPressureModule:
                    destAddress = 130;
                    break;
                case BoardPMType.ExtentionModule:
                    destAddress = 131;
                    break;
                case BoardPMType.BarometerModule:
                    destAddress = 133;
                    break;
            }

            IUpgrader upgradeBoard;
            switch (_LoaderMode)
            {
                case PressureModuleLoaderMode.LIERDA:
                    upgradeBoard = new ModuleUpgrader_LierdaLoader(destAddress);
                    break;
                case PressureModuleLoaderMode.CST:
                    upgradeBoard = new ModuleUpgrader_CSTLoader(destAddress);
                    break;
                // The default label shares the CSTV2 branch, so an unrecognised loader mode uses
                // ModuleUpgrader_CSTLoaderV2.
                default:
                case PressureModuleLoaderMode.CSTV2:
                    upgradeBoard = new ModuleUpgrader_CSTLoaderV2(destAddress);
                    break;
            }

            try
            {
                // Every failure path leaves bResult false. A false return is logged with code 100,
                // a TallaViaException keeps its own code, and any other exception is logged with
                // code 100.
                if (upgradeBoard.UpgradeFirmware(_UpgradeFileName, new UpgradeOption(false), updateProgress is null ? null : updateProgress.Invoke))
                {
                    bResult = true;
                }
                else
                {
                    bResult = false;
                    result.ErrorCode = 100;
                    result.Message = "Module upgrade firmware error.";
                    LogHelper.Error(result.ToString());
                }
            }
            catch (TallaViaException err)
            {
                result.ErrorCode = err.ExceptionCode;
                result.Message = err.Message;
                LogHelper.Error(result.ToString());
            }
            catch (Exception err)
            {
                result.ErrorCode = 100;
                result.Message = err.Message;
                LogHelper.Error(result.ToString());
            }
            finally
            {
                // Runs on every path, including after an exception, so the upgrader is closed
                // whether or not the upgrade succeeded.
                upgradeBoard.Close();
            }
            return bResult;
        }
        #endregion 公共方法

        #region 公共静态方法
        /// <summary>
        /// 分析版本号
        /// </summary>
        /// <param name="args">模块版本参数</param>
        /// <param name="moduleType">模块类型</param>
        public static void AnalysisVersion(Dictionary<string, string> args, BoardPMType moduleType)
        {
            // 是否开启匹配硬件
            bool isMatchHardware = UpdateConfig.Instance.PressureModuleMatchHardware;

            // 是否开启匹配固件
            bool isMatchFirmware = UpdateConfig.Instance.PressureModuleMatchFirmware;

            // 是否开启模块强制升级
            bool isForceUpgrade = UpdateConfig.Instance.IsForceUpgrade(moduleType, out PressureModuleLoaderMode loaderMode);

            LogHelper.Info($"解析{moduleType}模块版本");

            // 解析参数
            bool isParamValid = AnalysisParam(args, moduleType, out string moduleVersionStr, out string moduleSNStr);
            // Bad or missing parameters end the method only when the module is not forced. A
            // forced module continues with the empty version string that AnalysisParam leaves
            // behind.
            if (!isParamValid)
            {
                if (!isForceUpgrade) return;
            }
            XVersion moduleVersion = new XVersion(moduleVersionStr);

            // 如果强制升级，没有特意设置要进行硬件匹配及固件匹配，默认为不匹配
            if (isForceUpgrade)
            {
                LogHelper.Info($"{moduleType}模块强制升级");
                isMatchHardware = false;
                isMatchFirmware = false;
            }
            else
            {
                // When not forced, the loader mode is derived from the reported version. If that
                // fails, no update item is added for this module.
                var isGetLoaderSuccess = PressureModuleVersionHelper.GetLoaderModeByVersion(moduleVersion, out loaderMode);
                if (!isGetLoaderSuccess)
                {
                    LogHelper.Info($"解析模块版本对应LoaderMode失败");
                    LogHelper.Info($"模块版本：{moduleVersionStr}");
                    return;
                }
            }

            // Firmware files sit in a subfolder of UpdateModulesPath named after the loader mode,
            // so each mode only looks at its own files.
            var firmwareDirName = PressureModuleVersionHelper.GetFirmwareDirectoryNameByLoaderMode(loaderMode);
            string firmwareFolderPath = Path.Combine(UpgradeFirmwareConfig.Instance.UpdateModulesPath, firmwareDirName);

            bool isNeedUpgrade = GetPackage(firmwareFolderPath,
                    loaderMode,
                    moduleVersion,
                    isMatchHardware,
                    isMatchFirmware,
                    out ControllerUpdateInfo newVersionInfo);
            // "---" is shown as the new version when no upgrade is needed.
            string newFirmwareVersion = isNeedUpgrade ? newVersionInfo.FirmwareVersion.ToString() : "---";

            // An item is added even when no upgrade is needed. Its updater then returns true from
            // Execute without touching the device.
            PressureModuleUpdater updater = new PressureModuleUpdater(isNeedUpgrade, newVersionInfo.Name, loaderMode, moduleType);

            string moduleTypeStr = GetLanguangeStr(moduleType);

            UpdateItem updateItem = new UpdateItem(moduleTypeStr, isNeedUpgrade, moduleVersionStr, newFirmwareVersion, updater);

            UpgradeFirmwareConfig.Instance.updateItems.Add(updateItem);
        }
        #endregion 公共静态方法

        #region 私有静态方法
        /// <summary>
        /// 获取固件
        /// </summary>
        /// <param name="path">固件所在文件夹</param>
        /// <param name="loaderMode">模块升级模式</param>
        /// <param name="currentVersion">当前模块固件版本</param>
        /// <param name="isMatchHardware">硬件版本是否匹配</param>
        /// <param name="isMatchFirmware">固件版本是否匹配</param>
        /// <param name="newVersionInfo">固件版本信息</param>
        /// <returns></returns>
        private static bool GetPackage(string path, PressureModuleLoaderMode loaderMode, XVersion currentVersion, bool isMatchHardware, bool isMatchFirmware, out ControllerUpdateInfo newVersionInfo)
        {
            // Early returns leave this default instance. Its Name is what AnalysisVersion passes
            // on when no upgrade is needed.
            newVersionInfo = new ControllerUpdateInfo();
            if (!Directory.Exists(path)) return false;

            var files = Directory.GetFiles(path);
            if (files.Length == 0) return false;

            // The module's hardware version is derived from its current firmware version using the
            // loader mode's rules. Hardware matching compares each file against this value.
            XVersion hardware = PressureModuleVersionHelper.GetHardwareFromFirmware(currentVersion, loaderMode);
            ControllerUpdateInfo current = new ControllerUpdateInfo()
            {
                HardwareVersion = hardware,
                FirmwareVersion = currentVersion
            };
            List<ControllerUpdateInfo> infos = new List<ControllerUpdateInfo>();

            ControllerUpdateInfo max = current;
            bool isNeedUpgrade = false;
            foreach (var file in files)
            {
                ControllerUpdateInfo info = new ControllerUpdateInfo();

                var fileVersion = PressureModuleVersionHelper.GetVersionFromFile(file, loaderMode);
                // Files from which no version can be read are ignored in every mode.
                if (string.IsNullOrEmpty(fileVersion))
                {
                    continue;
                }
                info.FirmwareVersion = new XVersion(fileVersion);
                info.HardwareVersion = PressureModuleVersionHelper.GetHardwareFromFirmware(info.FirmwareVersion, loaderMode);
                info.Name = file;
                // Selection rules: without either matching, every readable file qualifies. With
                // hardware matching, only files of the same hardware qualify. With firmware
                // matching, only versions strictly greater than the current one count, and
                // the greatest of these wins, so a file equal to the current version is never
                // picked in that mode.
                if (!isMatchHardware && !isMatchFirmware)
                {
                    infos.Add(info);
                    continue;
                }

                if (isMatchHardware && info.HardwareVersion != current.HardwareVersion)
                {
                    continue;
                }

                if (!isMatchFirmware)
                {
                    infos.Add(info);
                    continue;
                }

                // Example with firmware matching on and a current version of 1.2: files 1.1, 1.5
                // and 1.3 give 1.5, because each file is compared against the best found so far,
                // and 1.1 and 1.3 are dropped. This mode never adds to infos, so finding nothing
                // newer returns false.
                if (info.FirmwareVersion > max.FirmwareVersion)
                {
                    max = info;
                    isNeedUpgrade = true;
                    continue;
                }
            }

            if (isNeedUpgrade)
            {
                newVersionInfo = max;
                return true;
            }
            // Only the modes without firmware matching can have candidates here. The first file in
            // the order Directory.GetFiles returned is chosen, however many there are.
            if (infos.Count == 0) return false;
            if (infos.Count == 1)
            {
                newVersionInfo = infos[0];
                return true;
            }
            newVersionInfo = infos[0];
            return true;
        }

        /// <summary>
        /// 解析参数
        /// </summary>
        /// <param name="args">模块版本参数，由模块类型，模块固件版本，模块序列号组成</param>
        /// <param name="moduleType">当前待查找的模块类型</param>
        /// <param name="moduleVersionStr">模块版本字符串</param>
        /// <param name="moduleSNStr">模块序列号</param>
        /// <returns></returns>
        private static bool AnalysisParam(Dictionary<string, string> args, BoardPMType moduleType, out string moduleVersionStr, out string moduleSNStr)
        {
            moduleVersionStr = string.Empty;
            moduleSNStr = string.Empty;

            // All three keys must be present and non-empty. Each value is a comma-separated list,
            // and the position of the requested type in ModuleType selects the entries from the
            // other two lists.
            if (!(args.TryGetValue("ModuleType", out string moduleTypeStr) &&
                    args.TryGetValue("ModuleVersion", out string moduleVersionsStr) &&
                    args.TryGetValue("ModuleSN", out string moduleSNsStr)))
            {
                LogHelper.Info($"模块Key不完整");
                return false;
            }

            if (string.IsNullOrEmpty(moduleTypeStr) || string.IsNullOrEmpty(moduleVersionsStr) || string.IsNullOrEmpty(moduleSNsStr))
            {
                LogHelper.Info("模块Value为空");
                return false;
            }

            var moduleTypes = moduleTypeStr.Split(",");
            var moduleVersions = moduleVersionsStr.Split(",");
            var moduleSNs = moduleSNsStr.Split(",");
            if (moduleTypes == null || moduleTypes.Length == 0)
            {
                LogHelper.Info("模块类型Value为空");
                return false;
            }

            int index = 0;
            bool isFind = false;
            // Example: ModuleType "HighPressureModule,LowPressureModule" with ModuleVersion
            // "1.0,2.0" gives index 1 and version "2.0" for LowPressureModule. Names are parsed
            // ignoring case, entries that do not parse are skipped, and the first match wins if a
            // type repeats.
            for (; index < moduleTypes.Length; index++)
            {
                if (Enum.TryParse(moduleTypes[index], true, out BoardPMType module) &&
                    module == moduleType)
                {
                    isFind = true;
                    break;
                }
            }
            if (!isFind)
            {
                LogHelper.Info("没有找到模块");
                return false;
            }

            if (moduleVersions == null || moduleVersions.Length <= index)
            {
                LogHelper.Info("模块版本Value长度不够");
                return false;
            }
            if (string.IsNullOrEmpty(moduleVersions[index]))
            {
                LogHelper.Info("模块版本为空");
                return false;
            }

            moduleVersionStr = moduleVersions[index];

            // A missing serial number is only logged. The method still returns true with
            // moduleSNStr left empty, because only the version is required.
            if (moduleSNs == null || moduleSNs.Length <= index)
            {
                LogHelper.Info("模块序列号Value长度不够");
            }
            else
            {
                moduleSNStr = moduleSNs[index];
            }

            return true;
        }

        private static string GetLanguangeStr(BoardPMType moduleType)
        {
            LanguageResource rs = LanguageHelper.LanguageResource;
            string moduleTypeStr;
            // Maps the module type to a language resource key. Any other type gets an empty
            // string.
            switch (moduleType)
            {
                case BoardPMType.HighPressureModule:
                    moduleTypeStr = rs["RunningInfo_IPMH"];
                    break;
                case BoardPMType.LowPressureModule:
                    moduleTypeStr = rs["RunningInfo_IPML"];
                    break;
                case BoardPMType.ExtentionModule:
                    moduleTypeStr = rs["RunningInfo_Ext"];
                    break;
                case BoardPMType.BarometerModule:
                    moduleTypeStr = rs["BarometerModule"];
                    break;
                default:
                    moduleTypeStr = string.Empty;
                    break;
            }
            return moduleTypeStr;
        }
        #endregion 私有静态方法
    }
}
