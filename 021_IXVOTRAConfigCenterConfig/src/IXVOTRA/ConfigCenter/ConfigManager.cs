using System;
using System.Collections.Generic;
using System.IO;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using Newtonsoft.Json;

namespace IXVOTRA.ConfigCenter
{
    /// <summary>
    /// One key/value entry of a setting file.
    /// </summary>
    public class Setting
    {
        public string KeyName { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The settings of one file, by key, and the path the file is saved to.
    /// </summary>
    public class SettingCollections
    {
        public Lazy<string> FilePath { get; set; }
        public Dictionary<string, Setting> Settings { get; } = new Dictionary<string, Setting>();
    }

    /// <summary>
    /// Store of setting files: each file is a flat JSON object of text values (key -> value), named
    /// after its ConfigFileName and kept under the ConfigDefine folders. Stores are keyed by file
    /// name without folder or suffix; a missing file or key reads as null, so getters keep defaults.
    /// </summary>
    public class ConfigManager
    {
        public static string GetFilePath(ConfigFileName fileName, string directory)
            => Path.Combine(directory, ConfigDefine.ConfigFileName_RelativePath[fileName] + ConfigDefine.ConfigFileSuffix);

        /// <summary>
        /// Loads every setting file directly in the folder (not its sub folders); a missing folder
        /// loads nothing. A file that does not parse is skipped.
        /// </summary>
        public static void LoadDirectory(string directory, Dictionary<string, SettingCollections> configs)
        {
            if (!Directory.Exists(directory))
                return;
            foreach (var file in Directory.GetFiles(directory, "*" + ConfigDefine.ConfigFileSuffix))
                LoadFile(file, configs);
        }

        public static bool LoadFile(string file, Dictionary<string, SettingCollections> configs)
        {
            try
            {
                Dictionary<string, string> values;
                lock (ConfigDefine.LockObj)
                    values = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file));
                var collection = new SettingCollections { FilePath = new Lazy<string>(() => file) };
                foreach (var item in values ?? new Dictionary<string, string>())
                    collection.Settings[item.Key] = new Setting { KeyName = item.Key, Value = item.Value };
                lock (configs)
                    configs[Path.GetFileNameWithoutExtension(file)] = collection;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static Setting? GetSetting(Dictionary<string, SettingCollections> configs, string fileName, string keyName)
        {
            lock (configs)
            {
                if (configs.TryGetValue(fileName, out var collection) && collection.Settings.TryGetValue(keyName, out var setting))
                    return setting;
                return null;
            }
        }

        /// <summary>
        /// Sets the value in memory and makes filePath the file's save path; saveFlag writes the file.
        /// </summary>
        public static void SetSetting(Dictionary<string, SettingCollections> configs, string fileName, string keyName, string value, Lazy<string> filePath, bool saveFlag)
        {
            lock (configs)
            {
                if (!configs.TryGetValue(fileName, out var collection))
                    configs[fileName] = collection = new SettingCollections();
                collection.FilePath = filePath;
                collection.Settings[keyName] = new Setting { KeyName = keyName, Value = value };
            }
            if (saveFlag)
                SaveConfig(configs, fileName);
        }

        /// <summary>
        /// Writes one file from the store, creating its folder. False when the file has no
        /// settings in the store or the write fails.
        /// </summary>
        public static bool SaveConfig(Dictionary<string, SettingCollections> configs, string fileName)
        {
            try
            {
                string path, text;
                lock (configs)
                {
                    if (!configs.TryGetValue(fileName, out var collection) || collection.FilePath == null)
                        return false;
                    var values = new SortedDictionary<string, string>();
                    foreach (var item in collection.Settings)
                        values[item.Key] = item.Value.Value;
                    path = collection.FilePath.Value;
                    text = JsonConvert.SerializeObject(values, Formatting.Indented);
                }
                lock (ConfigDefine.LockObj)
                    CommonMethod.WriteFile(path, text);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
