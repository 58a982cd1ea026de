/*
 * Backs up an update package, unpacks a zip into the user upgrade folder and launches the updater
 * process, logging failures instead of throwing them. BackupUpdatePackage copies the package into
 * ConfigDefine.UserUpgradePackage under a .zip name, and ExtractToCurrentFolder unpacks a zip into
 * that same folder. Both pass GetExtractPercent as their progress callback, which keeps the latest
 * whole-number percentage in d_ExtractPercentage, and both share _ExtractCancelTokenSource for
 * cancellation. A failure comes back as an empty path or false. StartUpgrade only starts the
 * updater and does not wait for it to finish.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using IXVOTRA.Common;
using Obdalio.Log;
using Obdalio.Protocols.Scpi;

namespace IXVOTRA.Remote.Commands
{
    internal static partial class SCPICommonCommand
    {
        /// <summary>
        /// 备份升级包
        /// </summary>
        private static string BackupUpdatePackage(string upgradePackagePath)
        {
            // 备份升级包

            string usrUpgradeBackupPackagePath = ConfigDefine.UserUpgradePackage;
            try
            {
                if (!string.IsNullOrEmpty(upgradePackagePath))
                {
                    // The suffix pattern loses its wildcard and becomes ".mpcupdate", which is
                    // replaced with ".zip", so "pkg.mpcupdate" is copied to
                    // "<UserUpgradePackage>\pkg.zip". Replace acts on every occurrence in the
                    // name, not only the ending.
                    usrUpgradeBackupPackagePath = Path.Combine(usrUpgradeBackupPackagePath, Path.GetFileName(upgradePackagePath).Replace(str_UpgradePackageSuffixName.Replace("*", ""), ".zip"));
                }

                // Copy progress is reported through GetExtractPercent, and the copy can be
                // cancelled through the same token source that extraction uses.
                var copyResult = FileSysHelper.FileCopy(upgradePackagePath, usrUpgradeBackupPackagePath, GetExtractPercent, _ExtractCancelTokenSource, null);
                if (!copyResult)
                {
                    // An empty string is how the caller learns that the backup failed; the same
                    // value is returned when an exception is caught below.
                    usrUpgradeBackupPackagePath = string.Empty;
                }
            }
            catch (Exception ec)
            {
                LogHelper.Warn(ec.Message);
                usrUpgradeBackupPackagePath = string.Empty;
            }

            return usrUpgradeBackupPackagePath;
        }

        /// <summary>
        /// 解压到当前目录
        /// </summary>
        private static bool ExtractToCurrentFolder(string zipFullPath)
        {
            var unzipped = false;
            try
            {

                // The flag is raised before extraction starts. It is lowered again on a false
                // result or an exception, and stays raised after a successful unzip.
                b_IsUnzip = true;

                // Unpacks into the same user upgrade folder that BackupUpdatePackage copies into,
                // using the stored zip password and reporting progress through GetExtractPercent.
                unzipped = ZipHelper.UnZipWithPercent(zipFullPath, ConfigDefine.UserUpgradePackage, str_ZipPassword, true, GetExtractPercent, _ExtractCancelTokenSource);
                if (!unzipped)
                {
                    b_IsUnzip = false;
                    return false;
                }
            }
            catch (Exception ec)
            {
                LogHelper.Warn(ec.Message);
                b_IsUnzip = false;//解压文件结束
                return false;
            }
            return unzipped;
        }
        /// <summary>
        /// 执行MPC.Updater.exe升级
        /// </summary>
        private static void StartUpgrade(string UpgradeExePath, string parameter)
        {
            try
            {
                // The relative path is joined to UpgradeExePath by plain string concatenation. For
                // example, "C:\App" becomes "C:\App\IXVOTRA.Updater\IXVOTRA.Updater.exe", while
                // the working directory stays "C:\App".
                string OldExePath = "\\IXVOTRA.Updater\\IXVOTRA.Updater.exe";
                Process p = new Process();
                p.StartInfo.UseShellExecute = false;//是否使用操作系统shell启动
                p.StartInfo.FileName = UpgradeExePath + OldExePath;//可执行程序路径
                p.StartInfo.Arguments = parameter; //命令参数
                p.StartInfo.WorkingDirectory = UpgradeExePath;//工作路径
                p.StartInfo.CreateNoWindow = true;//不显示程序窗口
                // Redirecting output requires UseShellExecute to be false, which is set above.
                p.StartInfo.RedirectStandardOutput = true; // 重定向标准输出 
                var flag = p.Start();//启动程序
                // Starts reading the redirected output asynchronously, so the child is not stalled
                // writing to a full output pipe.
                p.BeginOutputReadLine();
                LogHelper.Info("FileName =" + p.StartInfo.FileName);
                LogHelper.Info("Arguments =" + p.StartInfo.Arguments);

            }
            catch (Exception ex)
            {
                LogHelper.Info("Exception =" + ex.Message);
            }
            // This is logged whether or not the start succeeded, because the exception is caught
            // and only logged.
            LogHelper.Info("StartUpgrade end ");
        }
        /// <summary>
        /// 获取解压进度
        /// </summary>
        private static double GetExtractPercent(double allLength, double readLength)
        {
            // For example, 500 of 2000 gives 25. A zero allLength gives Infinity, or NaN when
            // readLength is also zero, instead of an exception. Math.Round rounds halves to even,
            // so 12.5 becomes 12.
            var p = readLength / allLength * 100;
            p = Math.Round(p);
            // The percentage is kept in the shared field so other code can read the current
            // extract or copy progress.
            d_ExtractPercentage = p;

            return p;
        }
        private static SCPI s_SCPIEntity = null;
        private static string[] mfc_Pwds = new string[] { "<MFC_PASSWORD_1>", "<MFC_PASSWORD_2>" };
        private static string[] user_Pwds = new string[] { "<USER_PASSWORD>"};
        private static string TelveriaLinkAddr = "broker.vendor-a.example";
        private static string ConstLinkAddr = "broker.vendor-b.example";
        private static int LinkPort = 8870;
        private static System.Timers.Timer s_ControllerSampleTimer = null;
        private static System.Timers.Timer s_UploadTimer = null;
        /// <summary>
        /// 解析文件进度
        /// </summary>
        private static double d_ExtractPercentage = 0;
        /// <summary>
        /// 升级包的后缀
        /// </summary>
        private static string str_UpgradePackageSuffixName = "*.mpcupdate";
        /// <summary>
        /// 解压包的密码
        /// </summary>
        private static string str_ZipPassword = "<ZIP_PASSWORD>";
        /// <summary>
        /// 是否解压文件
        /// </summary>
        private static bool b_IsUnzip = false;
        /// <summary>
        /// 是否开始解压文件
        /// </summary>
        private static bool b_IsStartExtract = false;
        /// <summary>
        /// 是否执行升级
        /// </summary>
        private static bool b_IsStartUpgrade = false;
        /// <summary>
        /// 解压取消，token
        /// </summary>
        private static CancellationTokenSource _ExtractCancelTokenSource = new CancellationTokenSource();
    }
}
