/*
 * Installs a new host program from an update folder into the deployed folders. AnalysisVersion
 * reads the HostApp entry from the argument dictionary and the file version of program/IXVOTRA.exe
 * under UpdateHostPath. It then registers an UpdateItem whose ProgramUpdater is built from
 * DeployRootPath and UpdateHostPath. Execute moves the deployed current folder into a numbered
 * backup under recover, then copies the program, resources, tools and config update folders over
 * their deployed counterparts, stopping at the first failure.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using Configuration;
using IXVOTRA.Updater.Config;
using IXVOTRA.Updater.Helper;
using Obdalio.Log;

namespace IXVOTRA.Updater
{
    /// <summary>
    /// 主机程序更新类
    /// </summary>
    public class ProgramUpdater : IUpdater
    {
        #region Constructors
        public ProgramUpdater(string deployRootPath, string updatingRootPath)
        {
            // Deployed paths are built by plain concatenation, so deployRootPath must end with a
            // separator: a root of "app\" gives "app\program". Update paths use Path.Combine and
            // need no separator.
            ProgramPath = deployRootPath + FOLDER_PROGRAM_NAME;
            ResourcesPath = deployRootPath + FOLDER_RESOURCES_NAME;
            ToolsPath = deployRootPath + FOLDER_TOOLS_NAME;
            ConfigPath = deployRootPath + FOLDER_CONFIG_NAME;
            BootPath = deployRootPath + FOLDER_BOOT_NAME;

            // The current and recover folders both sit under the deployed program folder.
            CurrentDirPath = Path.Combine(ProgramPath, FOLDER_CURRENT_NAME);
            RecoveryDirPath = Path.Combine(ProgramPath, FOLDER_RECVOVER_NAME);

            UpdatingProgramPath = Path.Combine(updatingRootPath, FOLDER_PROGRAM_NAME);
            UpdatingBootPath = Path.Combine(updatingRootPath, FOLDER_BOOT_NAME);
            UpdatingResourcesPath = Path.Combine(updatingRootPath, FOLDER_RESOURCES_NAME);
            UpdatingToolsPath = Path.Combine(updatingRootPath, FOLDER_TOOLS_NAME);
            UpdatingConfigPath = Path.Combine(updatingRootPath, FOLDER_CONFIG_NAME);
        }
        #endregion Constructors

        #region 常量及属性
        /// <summary>
        /// 部署相关常量
        /// </summary>
        public const string FOLDER_PROGRAM_NAME = "program";
        public const string FOLDER_RESOURCES_NAME = "resources";
        public const string FOLDER_TOOLS_NAME = "tools";
        public const string FOLDER_CONFIG_NAME = "config";
        public const string FOLDER_BOOT_NAME = "boot";
        public const string FOLDER_CURRENT_NAME = "current";
        public const string FOLDER_RECVOVER_NAME = "recover";

        /// <summary>
        /// recover最大容量，超过则再定义一个名称为{prefix}_recover与{MaxRecoverIndex})_recover名称相同的
        /// </summary>
        public const ushort MaxRecoverIndex = 255;

        /// <summary>
        /// 程序部署目录
        /// </summary>
        public string ProgramPath { get; private set; }

        /// <summary>
        /// 资源文件部署目录
        /// </summary>
        public string ResourcesPath { get; private set; }

        /// <summary>
        /// 工具部署目录
        /// </summary>
        public string ToolsPath { get; private set; }

        /// <summary>
        /// 配置文件部署目录
        /// </summary>
        public string ConfigPath { get; private set; }

        /// <summary>
        /// Pump Boart程序部署目录
        /// </summary>
        public string BootPath { get; private set; }

        /// <summary>
        /// 当前部署目录
        /// </summary>
        public string CurrentDirPath { get; private set; }

        /// <summary>
        /// 回滚目录
        /// </summary>
        public string RecoveryDirPath { get; private set; }

        /// <summary>
        /// 待更新代码的文件夹
        /// </summary>
        public string UpdatingProgramPath { get; private set; }

        /// <summary>
        /// 待更新资源的文件夹
        /// </summary>
        public string UpdatingResourcesPath { get; private set; }

        /// <summary>
        /// 待更新工具的文件夹
        /// </summary>
        public string UpdatingToolsPath { get; private set; }

        /// <summary>
        /// 待更新配置的文件夹
        /// </summary>
        public string UpdatingConfigPath { get; private set; }

        /// <summary>
        /// 待更新Boot的文件夹
        /// </summary>
        public string UpdatingBootPath { get; private set; }

        #endregion

        #region 内部实现

        public bool Execute(UpdateInfoDelegate updateInfo, UpdateProgressDelegate updateProgress)
        {
            // Each section runs only if its update folder exists and holds at least one entry, in
            // the fixed order program, resources, tools, config. A failed backup or copy returns
            // false, and later sections are not attempted. Only the program section makes a backup
            // first.
            if (Directory.Exists(UpdatingProgramPath) && Directory.GetFileSystemEntries(UpdatingProgramPath).Length != 0)
            {
                updateInfo(Application.Current.Resources["BackingUpSW"].ToString());
                // The backup must succeed before the copy, so the new program never overwrites a
                // current folder that could not be moved away.
                try { MoveCurrentProramToRecover(); } catch (Exception) { return false; }
                updateInfo(Application.Current.Resources["UpgradeMainSW"].ToString());
                if (!CopyUpdatingProgramToCurrent(UpdatingProgramPath, CurrentDirPath, updateProgress)) return false;
            }

            if (Directory.Exists(UpdatingResourcesPath) && Directory.GetFileSystemEntries(UpdatingResourcesPath).Length != 0)
            {
                updateInfo(Application.Current.Resources["UpgradeResorce"].ToString());
                if (!CopyUpdatingProgramToCurrent(UpdatingResourcesPath, ResourcesPath, updateProgress)) return false;
            }

            if (Directory.Exists(UpdatingToolsPath) && Directory.GetFileSystemEntries(UpdatingToolsPath).Length != 0)
            {
                updateInfo(Application.Current.Resources["UpgradeTools"].ToString());
                if (!CopyUpdatingProgramToCurrent(UpdatingToolsPath, ToolsPath, updateProgress)) return false;
            }

            if (Directory.Exists(UpdatingConfigPath) && Directory.GetFileSystemEntries(UpdatingConfigPath).Length != 0)
            {
                updateInfo(Application.Current.Resources["UpgradeConfig"].ToString());
                if (!CopyUpdatingProgramToCurrent(UpdatingConfigPath, ConfigPath, updateProgress)) return false;
            }

            return true;
        }

        /// <summary>
        /// 讲目前部署的目录（current目录）移动到refover目录
        /// </summary>
        private void MoveCurrentProramToRecover()
        {
            // Backups are named with a five-digit index and a version, such as 00003_v2. The new
            // backup gets the next index after the largest one found and keeps that backup's
            // version text.
            ushort maxIndex = GetRecoverMaxIndex(out string maxIndexFolderName, out string versionName);
            // When the largest index reaches 255, DirectoryHelper.Delete and Move are applied to
            // the folder with that index, with 00000_ plus the version as the move target.
            // maxIndex then resets to 0, so the new backup becomes 00001_ plus the version.
            if (maxIndex == MaxRecoverIndex)
            {
                DirectoryHelper.Delete(RecoveryDirPath, maxIndexFolderName);
                string oldDir = FormatPrefixText(0) + "_" + versionName;
                DirectoryHelper.Move(Path.Combine(RecoveryDirPath, maxIndexFolderName), Path.Combine(RecoveryDirPath, oldDir));
                maxIndex = 0;
            }
            ++maxIndex;
            string destPath = Path.Combine(RecoveryDirPath, FormatPrefixText(maxIndex) + "_" + versionName);
            LogHelper.Info($"CurrentDirPath={CurrentDirPath}, destPath={destPath} maxindex={maxIndex}");
            // A failed move is logged. If CurrentDirPath still exists, the error is rethrown
            // so that no copy writes into it.
            try
            {
                DirectoryHelper.Move(CurrentDirPath, destPath);
            }
            catch (Exception e)
            {
                LogHelper.Info(e.ToString());
                if (Directory.Exists(CurrentDirPath)) throw;
            }
            LogHelper.Info("move complete soruce=" + CurrentDirPath);
        }

        /// <summary>
        /// 获取回滚目录中最大的索引,如果目录不存在或者目录下空，则返回零。
        /// </summary>
        private ushort GetRecoverMaxIndex(out string maxIndexFolderName, out string versionName)
        {
            // versionName falls back to v1 and the index to 0 when the recover folder is missing
            // or empty, or when none of its folders has a name of the form index_version.
            ushort maxIndex = 0;
            maxIndexFolderName = string.Empty;
            versionName = "v1";
            LogHelper.Info($"GetRecoverMaxIndex");
            if (Directory.Exists(RecoveryDirPath))
            {
                ushort index;
                string[] folders = Directory.GetDirectories(RecoveryDirPath);
                if (folders.Length == 0)
                {
                    versionName = "v1";
                    maxIndexFolderName = "0";
                    return 0;
                }
                for (int i = 0; i < folders.Length; ++i)
                {
                    // Only the first two underscore-separated parts matter: "00007_v2" parses to
                    // index 7 and version v2. Names without an underscore, or with a non-numeric
                    // first part, are skipped. Because maxIndex starts at 0, a folder with index 0
                    // never becomes the maximum.
                    string[] subDirNames = Path.GetFileName(folders[i]).Split('_');
                    if (subDirNames == null || subDirNames.Length < 2) // 0_v1
                    {
                        continue;
                    }
                    if(!ushort.TryParse(Path.GetFileName(subDirNames[0]), out index))
                    {
                       continue;
                    }
                    if (maxIndex < index)
                    {
                        maxIndex = index;
                        // This is the full path returned by Directory.GetDirectories, not just the
                        // folder name.
                        maxIndexFolderName = folders[i];
                        versionName = subDirNames[1];
                    }
                }
            }
            else
            {
                // A missing recover folder is created here, so the later move has a parent folder
                // to land in.
                Directory.CreateDirectory(RecoveryDirPath);
                maxIndex = 0;
            }
            return maxIndex;
        }

        /// <summary>
        /// 将更新文件夹内的文件拷贝到部署目录（current目录）
        /// </summary>
        private bool CopyUpdatingProgramToCurrent(string srcPath, string targetPath, UpdateProgressDelegate updateProgress)
        {
            LogHelper.Info("CopyUpdatingProgramToCurrent srcProgramPath=" + srcPath + " ");
            // Progress is measured against the total size of the source folder.
            // DirectoryHelper.Copy receives that total and a running counter passed by reference.
            double total = DirectoryHelper.GetDirectorySize(srcPath);
            double current = 0;
            try
            {
                return DirectoryHelper.Copy(srcPath, targetPath, total, ref current, updateProgress);
            }
            catch (Exception e)
            {
                // An exception from the copy is logged as a warning and becomes a false return.
                LogHelper.Warn($"CopyUpdatingProgramToCurrent failde,{e.Message} ");
            }
            return false;
        }

        /// <summary>
        /// vesion name format
        /// </summary>
        private static string FormatPrefixText(ushort prefix)
        {
            // Pads to five digits: 7 becomes "00007", and the ushort maximum of 65535 still fits.
            return $"{prefix:00000}";
        }

        /// <summary>
        /// 分析版本参数，并将版本以及文件路径保存在配置项中
        /// </summary>
        /// <param name="args">版本参数</param>
        public static void AnalysisVersion(Dictionary<string, string> args)
        {
            // Without a HostApp entry, no item is added.
            if (!args.TryGetValue("HostApp", out string hostAppVersion)) return;

            string currentHostVersion = CommonHelper.GetFileVersion(Path.Combine(UpgradeFirmwareConfig.Instance.UpdateHostPath, "program/IXVOTRA.exe"));
            // The item is marked for upgrade only when a version can be read from the installed
            // program/IXVOTRA.exe under UpdateHostPath.
            bool isNeedUpgrade = !string.IsNullOrEmpty(currentHostVersion);
            string version = hostAppVersion ?? string.Empty;
            // The installed version is shown with the prefix "IXVOTRA V", or as "---" when no
            // version could be read.
            string currentVersion = isNeedUpgrade ? "IXVOTRA V" + currentHostVersion : "---";

            IUpdater updater = new ProgramUpdater(UpgradeFirmwareConfig.Instance.DeployRootPath, UpgradeFirmwareConfig.Instance.UpdateHostPath);
            UpdateItem updateItem = new UpdateItem(LanguageHelper.LanguageResource["MainProgram"], isNeedUpgrade, version, currentVersion, updater);
            UpgradeFirmwareConfig.Instance.updateItems.Add(updateItem);
        }
        #endregion
    }
}
