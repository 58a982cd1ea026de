/*
 * Saves, restores and resets the setting folders under ConfigPath_Current. Every method turns
 * exceptions into false. Folders picks which top-level folders take part: the manufacturer folder
 * when isMfr is set, the user folder when includeUser is set. Copy rebuilds a folder under
 * ConfigDefine.LockObj, the lock ConfigManager holds for each setting file it reads or writes. A
 * restore or reset can finish with Reload, which reloads manufacturer then user settings.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using IXVOTRA.Common;

namespace IXVOTRA.ConfigCenter
{
    /// <summary>
    /// Copies of the setting folders: named backups are zip files (name + ConfigBackupSuffix) in
    /// ConfigPath_Backup, at most ConfigBackupMaxNumber of them (the oldest go); "Last" is a plain
    /// copy taken at each start. The manufacturer folder takes part only for the manufacturer.
    /// </summary>
    public static class ConfigBackupHelper
    {
        static string BackupFile(string name) => Path.Combine(ConfigDefine.ConfigPath_Backup, name + ConfigDefine.ConfigBackupSuffix);

        /// <summary>
        /// Gives zero, one or two folder names; with both flags false the array is empty, so Backup
        /// writes an empty zip and Replace changes nothing.
        /// </summary>
        static string[] Folders(bool isMfr, bool includeUser)
            => new[] { isMfr ? ConfigDefine.Config_Directory_Mfr : null, includeUser ? ConfigDefine.Config_Directory_User : null }.Where(o => o != null).ToArray();

        public static bool Backup(string name, bool isMfr, bool includeUser, bool overwrite)
        {
            try
            {
                string file = BackupFile(name);
                // Existing backup and no overwrite gives false with nothing written.
                if (File.Exists(file) && !overwrite)
                    return false;
                Directory.CreateDirectory(ConfigDefine.ConfigPath_Backup);
                string current = Path.GetFullPath(ConfigDefine.ConfigPath_Current);
                // Builds the zip under a ".tmp" name so an older backup of the same name is
                // replaced only after the new one is committed.
                using (var zip = ZipFile.Create(file + ".tmp"))
                {
                    zip.BeginUpdate();
                    foreach (var folder in Folders(isMfr, includeUser))
                    {
                        string dir = Path.Combine(current, folder);
                        if (Directory.Exists(dir))
                            foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                                zip.Add(f, f.Substring(current.Length + 1).Replace('\\', '/'));
                    }
                    zip.CommitUpdate();
                }
                if (File.Exists(file))
                    File.Delete(file);
                File.Move(file + ".tmp", file);
                // Newest first by last write time, skipping the allowed count; with a maximum of 5
                // and 7 backups present, the 2 oldest are deleted.
                foreach (var old in new DirectoryInfo(ConfigDefine.ConfigPath_Backup).GetFiles("*" + ConfigDefine.ConfigBackupSuffix)
                    .OrderByDescending(o => o.LastWriteTimeUtc).Skip(ConfigDefine.ConfigBackupMaxNumber))
                    old.Delete();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Puts a named backup's folders back in place of the current ones.</summary>
        public static bool Restore(string name, bool isMfr, bool includeUser, bool reload)
        {
            try
            {
                string file = BackupFile(name);
                if (!File.Exists(file))
                    return false;
                string temp = Path.Combine(ConfigDefine.ConfigPath, ConfigDefine.Config_Directory_Temp, name);
                // Removes any earlier temp folder of this name so stale files cannot mix into the
                // restore; the second call below removes it afterwards.
                Copy(null, temp);
                new FastZip().ExtractZip(file, temp, null);
                // Only the selected folders are replaced; any others in Current stay untouched.
                Replace(temp, ConfigDefine.ConfigPath_Current, isMfr, includeUser);
                Copy(null, temp);
                return Reload(reload);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool RestoreFormLast(bool isMfr, bool includeUser, bool reload)
        {
            try
            {
                // No earlier start copy gives false and leaves Current alone.
                if (!Directory.Exists(ConfigDefine.ConfigPath_Last))
                    return false;
                Replace(ConfigDefine.ConfigPath_Last, ConfigDefine.ConfigPath_Current, isMfr, includeUser);
                return Reload(reload);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Keeps a copy of the settings the program started with.</summary>
        public static bool BackupToLast()
        {
            try
            {
                // Last becomes an exact copy of Current, losing whatever it held before.
                Copy(ConfigDefine.ConfigPath_Current, ConfigDefine.ConfigPath_Last);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Unpacks a named backup into a folder of that name beside it.</summary>
        public static bool UnZip(string name)
        {
            try
            {
                string file = BackupFile(name);
                if (!File.Exists(file))
                    return false;
                // Extracts into ConfigPath_Backup\name, next to the zip.
                new FastZip().ExtractZip(file, Path.Combine(ConfigDefine.ConfigPath_Backup, name), null);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Back to the factory settings: the user's own settings (User/Custom) go, and for the
        /// manufacturer also the manufacturer settings.
        /// </summary>
        public static bool Reset(bool isMfr, bool reload)
        {
            try
            {
                // Copy with a null source only deletes, so these folders are removed.
                Copy(null, ConfigDefine.ConfigPath_Current_User_Custom);
                if (isMfr)
                    Copy(null, ConfigDefine.ConfigPath_Current_Mfr);
                return Reload(reload);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A selected folder missing from `from` ends up deleted in `to`, because Copy removes the
        /// target before finding no source.
        /// </summary>
        static void Replace(string from, string to, bool isMfr, bool includeUser)
        {
            foreach (var folder in Folders(isMfr, includeUser))
                Copy(Path.Combine(from, folder), Path.Combine(to, folder));
        }

        /// <summary>Makes `to` a copy of `from`; a null or missing `from` just removes `to`.</summary>
        static void Copy(string from, string to)
        {
            lock (ConfigDefine.LockObj)
            {
                // The target is deleted first so files absent from the source do not survive the
                // copy.
                if (Directory.Exists(to))
                    Directory.Delete(to, true);
                if (from == null || !Directory.Exists(from))
                    return;
                string fullFrom = Path.GetFullPath(from);
                foreach (var f in Directory.GetFiles(fullFrom, "*", SearchOption.AllDirectories))
                {
                    // Relative path taken from the full source path; the +1 drops the separator
                    // after it.
                    string target = Path.Combine(to, f.Substring(fullFrom.Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(f, target, true);
                }
            }
        }

        /// <summary>
        /// Manufacturer settings load before user settings; true is returned whether or not a
        /// reload ran.
        /// </summary>
        static bool Reload(bool reload)
        {
            if (reload)
            {
                MfrConfigManager.LoadProduct();
                UserConfigManager.LoadConfig();
            }
            return true;
        }
    }
}
