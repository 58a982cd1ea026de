using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using Newtonsoft.Json;

namespace Configuration
{
    /// <summary>
    /// The UI's own settings (theme, key tones, CSV export, date and time formats), kept as one JSON
    /// file in the user custom config folder; a missing file gives the defaults.
    /// </summary>
    public class UserConfig
    {
        private static readonly string FilePath = Path.Combine(ConfigDefine.ConfigPath_Current_User_Custom, "UIUserConfig.json");

        public static UserConfig Instance { get; } = Load();

        public ThemeType Theme { get; set; } = ThemeType.Dark;
        public bool IsEnableButtonTone { get; set; } = true;
        public bool IsEnablePromptTone { get; set; } = true;
        public bool CSVWithBOM { get; set; } = true;
        public string CSVListSeparator { get; set; } = ",";
        public string CSVLineBreak { get; set; } = "\r\n";
        public string DateFormat { get; set; } = "yyyy/MM/dd";
        public string TimeFormat { get; set; } = "HH:mm:ss";
        public string DateSeparator { get; set; } = "/";

        private static UserConfig Load()
        {
            try
            {
                if (File.Exists(FilePath))
                    return JsonConvert.DeserializeObject<UserConfig>(File.ReadAllText(FilePath)) ?? new UserConfig();
            }
            catch (Exception) { }
            return new UserConfig();
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }

    /// <summary>
    /// Process-wide UI state: the maintenance passwords and whether an upgrade is running.
    /// </summary>
    public class SystemConfig
    {
        public static SystemConfig Instance { get; } = new SystemConfig();

        public List<string> Passwords { get; set; } = new List<string>();
        public bool IsUpgrading { get; set; }
    }
}
