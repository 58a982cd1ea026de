/*
 * Keeps user settings in the shared _UserConfigs store, keyed by file name, and maps typed config
 * objects onto it by reflection. LoadConfig clears the store, then merges every directory under
 * the Default root and then under the Custom root, so Custom values overwrite Default ones.
 * LoadModule adds one module's files the same way without clearing. Each getter builds a fresh
 * object holding its class defaults, and Read overwrites the properties whose key exists and
 * parses. Each setter turns every property into text with ToText, stores it and asks SaveConfig to
 * write that file; TryParse, Json.NET and UnitIdConverter turn text back into values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.ConfigCenter.Config.Communication.Remote;
using IXVOTRA.ConfigCenter.Config.Controller;
using IXVOTRA.ConfigCenter.Config.Electrical;
using Newtonsoft.Json;
using Obdalio.Business.Config;
using Obdalio.Core;

namespace IXVOTRA.ConfigCenter
{
    /// <summary>
    /// User settings, in the same store and file format as MfrConfigManager: read from
    /// Current/User/Default, then Current/User/Custom (a key there wins), saved to Custom. A config
    /// object is stored key by key as "Prefix_Property" in the file of its ConfigFileName; several
    /// objects may share one file under different prefixes. Without files every getter returns the
    /// class defaults. Per-module settings live in Module/{SN}_{category} files.
    /// </summary>
    public class UserConfigManager : ConfigManager
    {
        /// <summary>
        /// Identifies one module's settings. ModuleName and ModuleCategory give the file name, and
        /// RangeText starts the key prefix, so several ranges of one module share a file.
        /// ModuleName takes the place of the SN passed to LoadModule, so the two must match for a
        /// loaded file to be read.
        /// </summary>
        public class ModuleConfigParam
        {
            public string ModuleName { get; set; }
            public string RangeText { get; set; }
            public string ModuleCategory { get; set; }
        }

        /// <summary>
        /// The in-memory settings, keyed by file name without suffix (a ConfigFileName name or a
        /// module file name). Every getter and setter here reads and writes this store; the disk is
        /// touched only by the load methods and by saves.
        /// </summary>
        static readonly Dictionary<string, SettingCollections> _UserConfigs = new Dictionary<string, SettingCollections>();

        public static void LoadConfig()
        {
            // Cleared first so that settings from a file removed since the last load don't stay in
            // the store; the loops below then rebuild it.
            lock (_UserConfigs)
                _UserConfigs.Clear();
            // Default is read before Custom, so a key present in both ends up with the Custom
            // value.
            foreach (var root in new[] { ConfigDefine.ConfigPath_Current_User_Default, ConfigDefine.ConfigPath_Current_User_Custom })
            {
                if (!Directory.Exists(root))
                    continue;
                // Full path without a trailing separator, so the Substring below cuts exactly the
                // root off each directory. For root R and directory R\Module it leaves "Module";
                // for the root itself it leaves an empty string.
                string fullRoot = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar);
                // The root itself comes first, then every subdirectory at any depth. Each
                // directory's files go into a fresh dictionary and are merged under their path
                // relative to the root.
                foreach (var dir in Directory.GetDirectories(fullRoot, "*", SearchOption.AllDirectories).Prepend(fullRoot))
                {
                    var loaded = new Dictionary<string, SettingCollections>();
                    LoadDirectory(dir, loaded);
                    Merge(loaded, dir.Substring(fullRoot.Length).TrimStart(Path.DirectorySeparatorChar));
                }
            }
        }

        /// <summary>(Re)reads one module's file; its settings are then read through ModuleConfigParam.</summary>
        public static void LoadModule(string sn, string moduleCategory)
        {
            // The same sanitised name that GetModule and SetModule build, so a loaded file lands
            // under the key they read.
            string name = ModuleFileName(sn, moduleCategory);
            foreach (var root in new[] { ConfigDefine.ConfigPath_Current_User_Default, ConfigDefine.ConfigPath_Current_User_Custom })
            {
                string file = Path.Combine(root, ConfigDefine.Config_Directory_Module, name + ConfigDefine.ConfigFileSuffix);
                var loaded = new Dictionary<string, SettingCollections>();
                // A missing or unreadable file is skipped, and a Custom file read after the
                // Default one overwrites its keys. Nothing is cleared first, so keys absent from
                // both files keep their earlier values.
                if (File.Exists(file) && LoadFile(file, loaded))
                    Merge(loaded, ConfigDefine.Config_Directory_Module);
            }
        }

        #region 个性化、通讯、系统服务
        public static PersonalizationConfig GetPersonalizationConfig() => Get<PersonalizationConfig>(ConfigFileName.Personalization, "Personalization");
        public static bool SetPersonalizationConfig(PersonalizationConfig config) => Set(ConfigFileName.Personalization, "Personalization", config);

        public static CustomPressureUnitConfig GetCustomPressureUnitConfig() => Get<CustomPressureUnitConfig>(ConfigFileName.CustomPressureUnit, "CustomPressureUnit");
        public static bool SetCustomPressureUnitConfig(CustomPressureUnitConfig config) => Set(ConfigFileName.CustomPressureUnit, "CustomPressureUnit", config);

        public static ProtocolConfig GetProtocolConfig() => Get<ProtocolConfig>(ConfigFileName.Protocol, "Protocol");
        public static bool SetProtocolConfig(ProtocolConfig config) => Set(ConfigFileName.Protocol, "Protocol", config);

        public static CloudServiceConfig GetCloudServiceConfig() => Get<CloudServiceConfig>(ConfigFileName.CloudService, "CloudService");
        public static bool SetCloudServiceConfig(CloudServiceConfig config) => Set(ConfigFileName.CloudService, "CloudService", config);

        public static GPIBConfig GetGPIBConfig() => Get<GPIBConfig>(ConfigFileName.GPIB, "GPIB");
        public static bool SetGPIBConfig(GPIBConfig config) => Set(ConfigFileName.GPIB, "GPIB", config);

        public static RS232Config GetRS232Config() => Get<RS232Config>(ConfigFileName.RS232, "RS232");
        public static bool SetRS232Config(RS232Config config) => Set(ConfigFileName.RS232, "RS232", config);

        /// <summary>
        /// The settings of a remote command set, in the file named like the protocol; null for a
        /// protocol without settings (see RemoteConfigFactory).
        /// </summary>
        public static T GetRemoteConfig<T>(RemoteProtocolEnum protocol) where T : RemoteConfigBase
        {
            // A fresh settings object for the protocol, or null when it has none. The protocol's
            // enum name must also be a ConfigFileName name; otherwise the result is null as well.
            var config = RemoteConfigFactory.GetInstance(protocol);
            if (config == null || !Enum.TryParse(protocol.ToString(), out ConfigFileName fileName))
                return null;
            // Fills the object from keys "Remote_{Property}" in the file named after the protocol.
            // The `as` cast returns null when T doesn't match the type the factory made.
            Read(fileName.ToString(), "Remote", config);
            return config as T;
        }
        public static bool SetRemoteConfig(RemoteConfigBase config)
        {
            // ProtocolType text must equal a ConfigFileName name. A null config or an unknown name
            // saves nothing and returns false.
            if (config == null || !Enum.TryParse(config.ProtocolType, out ConfigFileName fileName))
                return false;
            return Set(fileName, "Remote", config);
        }

        public static CalibrationHeightCorrection GetSystemServiceConfig() => Get<CalibrationHeightCorrection>(ConfigFileName.SystemService, "SystemService");
        public static bool SetSystemServiceConfig(CalibrationHeightCorrection config) => Set(ConfigFileName.SystemService, "SystemService", config);

        public static ModuleCalibrationRemindConfig GetCalibrationRemindConfig() => Get<ModuleCalibrationRemindConfig>(ConfigFileName.ModuleCalibrationRemind, "CalibrationRemind");
        public static bool SetCalibrationRemindConfig(ModuleCalibrationRemindConfig config) => Set(ConfigFileName.ModuleCalibrationRemind, "CalibrationRemind", config);

        public static ElectricalConfig GetElectricalConfig() => Get<ElectricalConfig>(ConfigFileName.Electrical, "Electrical");
        public static bool SetElectricalConfig(ElectricalConfig config) => Set(ConfigFileName.Electrical, "Electrical", config);
        #endregion

        #region 控制器
        /// <summary>
        /// The controller objects below share the Controller file and are told apart only by their
        /// prefix, so each prefix must stay unique within that file.
        /// </summary>
        public static ControllerConfig GetControllerConfig() => Get<ControllerConfig>(ConfigFileName.Controller, "Controller");
        public static bool SetControllerConfig(ControllerConfig config) => Set(ConfigFileName.Controller, "Controller", config);

        /// <summary>
        /// SlewRateConfig is kept twice in the Controller file, under ControllerSlewRate and under
        /// VentSlewRate, so each prefix holds its own copy.
        /// </summary>
        public static SlewRateConfig GetControllerSlewRateConfig() => Get<SlewRateConfig>(ConfigFileName.Controller, "ControllerSlewRate");
        public static bool SetControllerSlewRateConfig(SlewRateConfig config) => Set(ConfigFileName.Controller, "ControllerSlewRate", config);

        public static SlewRateConfig GetVentSlewRateConfig() => Get<SlewRateConfig>(ConfigFileName.Controller, "VentSlewRate");
        public static bool SetVentSlewRateConfig(SlewRateConfig config) => Set(ConfigFileName.Controller, "VentSlewRate", config);

        public static StabilityConfig GetControllerStabilityConfig() => Get<StabilityConfig>(ConfigFileName.Controller, "ControllerStability");
        public static bool SetControllerStabilityConfig(StabilityConfig config) => Set(ConfigFileName.Controller, "ControllerStability", config);

        public static TargetLimitConfig GetControllerTargetLimitConfig() => Get<TargetLimitConfig>(ConfigFileName.Controller, "ControllerTargetLimit");
        public static bool SetControllerTargetLimitConfig(TargetLimitConfig config) => Set(ConfigFileName.Controller, "ControllerTargetLimit", config);

        public static HeightCorrectionConfig GetHeightCorrectionConfig() => Get<HeightCorrectionConfig>(ConfigFileName.Controller, "HeightCorrection");
        public static bool SetHeightCorrectionConfig(HeightCorrectionConfig config) => Set(ConfigFileName.Controller, "HeightCorrection", config);

        public static TareConfig GetTareConfig() => Get<TareConfig>(ConfigFileName.Controller, "Tare");
        public static bool SetTareConfig(TareConfig config) => Set(ConfigFileName.Controller, "Tare", config);

        public static VolumeOptionConfig GetVolumeOptionConfig() => Get<VolumeOptionConfig>(ConfigFileName.Controller, "VolumeOption");
        public static bool SetVolumeOptionConfig(VolumeOptionConfig config) => Set(ConfigFileName.Controller, "VolumeOption", config);

        public static VentConvertMeasureConfig GetVentConvertMeasureConfig() => Get<VentConvertMeasureConfig>(ConfigFileName.Controller, "VentConvertMeasure");
        public static bool SetVentConvertMeasureConfig(VentConvertMeasureConfig config) => Set(ConfigFileName.Controller, "VentConvertMeasure", config);

        public static ManualStepConfig GetControllerManualStepConfig() => Get<ManualStepConfig>(ConfigFileName.Controller, "ControllerManualStep");
        public static bool SetControllerManualStepConfig(ManualStepConfig config) => Set(ConfigFileName.Controller, "ControllerManualStep", config);

        public static RangeSelectionConfig GetRangeSelectionConfig() => Get<RangeSelectionConfig>(ConfigFileName.RangeSelection, "RangeSelection");
        public static bool SetRangeSelectionConfig(RangeSelectionConfig config) => Set(ConfigFileName.RangeSelection, "RangeSelection", config);

        public static AutoStepConfig GetAutoStepConfig() => Get<AutoStepConfig>(ConfigFileName.AutoStep, "AutoStep");
        public static bool SetAutoStepConfig(AutoStepConfig config) => Set(ConfigFileName.AutoStep, "AutoStep", config);
        #endregion

        #region 扩展接口
        public static SwitchConfig GetSwitchConfig() => Get<SwitchConfig>(ConfigFileName.Switch, "Switch");
        public static bool SetSwitchConfig(SwitchConfig config) => Set(ConfigFileName.Switch, "Switch", config);

        public static CPSConfig GetCPSConfig() => Get<CPSConfig>(ConfigFileName.CPS, "CPS");
        public static bool SetCPSConfig(CPSConfig config) => Set(ConfigFileName.CPS, "CPS", config);

        /// <summary>
        /// DRV and DO outputs take the file name from the caller, so each output has its own file
        /// while all of them use the same prefix.
        /// </summary>
        public static DRVConfig GetDRVConfig(ConfigFileName fileName) => Get<DRVConfig>(fileName, "DRV");
        public static bool SetDRVConfig(ConfigFileName fileName, DRVConfig config) => Set(fileName, "DRV", config);

        public static DOConfig GetDOConfig(ConfigFileName fileName) => Get<DOConfig>(fileName, "DO");
        public static bool SetDOConfig(ConfigFileName fileName, DOConfig config) => Set(fileName, "DO", config);
        #endregion

        #region 模块
        /// <summary>
        /// Module settings go through GetModule and SetModule, which choose the file from the
        /// parameter instead of from a ConfigFileName.
        /// </summary>
        public static PressureModuleConfig GetPressureModuleConfig(ModuleConfigParam param) => GetModule<PressureModuleConfig>(param, "PressureModule");
        public static bool SetPressureModuleConfig(ModuleConfigParam param, PressureModuleConfig config) => SetModule(param, "PressureModule", config);

        public static FilterConfig GetFilterConfig(ModuleConfigParam param) => GetModule<FilterConfig>(param, "Filter");
        public static bool SetFilterConfig(ModuleConfigParam param, FilterConfig config) => SetModule(param, "Filter", config);

        public static StabilityConfig GetModuleStabilityConfig(ModuleConfigParam param) => GetModule<StabilityConfig>(param, "Stability");
        public static bool SetModuleStabilityConfig(ModuleConfigParam param, StabilityConfig config) => SetModule(param, "Stability", config);

        /// <summary>
        /// Joins SN and category with '_' and replaces each character that can't appear in a file
        /// name with '_'. For example, SN "A/1" and category "P" give "A_1_P".
        /// </summary>
        static string ModuleFileName(string sn, string moduleCategory)
            => string.Concat($"{sn}_{moduleCategory}".Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));

        static T GetModule<T>(ModuleConfigParam param, string prefix) where T : new()
        {
            var config = new T();
            // The key prefix is RangeText, a dot and the setting prefix. For example, RangeText
            // "R1" makes the Unit key of PressureModule "R1.PressureModule_Unit".
            Read(ModuleFileName(param.ModuleName, param.ModuleCategory), $"{param.RangeText}.{prefix}", config);
            return config;
        }

        static bool SetModule<T>(ModuleConfigParam param, string prefix, T config)
        {
            string name = ModuleFileName(param.ModuleName, param.ModuleCategory);
            // Saves always go to the Module directory under Custom, the last place LoadModule
            // reads, so a saved value wins at the next load.
            string path = Path.Combine(ConfigDefine.ConfigPath_Current_User_Custom, ConfigDefine.Config_Directory_Module, name + ConfigDefine.ConfigFileSuffix);
            return Write(name, $"{param.RangeText}.{prefix}", config, new Lazy<string>(() => path));
        }
        #endregion

        #region 存取
        static T Get<T>(ConfigFileName fileName, string prefix) where T : new()
        {
            // new T() supplies the class defaults; Read overwrites only what the store holds and
            // can parse.
            var config = new T();
            Read(fileName.ToString(), prefix, config);
            return config;
        }

        /// <summary>
        /// The Custom save path is wrapped in a Lazy, so GetFilePath runs only when the path's
        /// value is asked for.
        /// </summary>
        static bool Set<T>(ConfigFileName fileName, string prefix, T config)
            => Write(fileName.ToString(), prefix, config, new Lazy<string>(() => GetFilePath(fileName, ConfigDefine.ConfigPath_Current_User_Custom)));

        /// <summary>Copies the files' settings into the store (a key read later wins); saves go to Custom.</summary>
        static void Merge(Dictionary<string, SettingCollections> loaded, string relativeDirectory)
        {
            foreach (var file in loaded)
            {
                // The save location mirrors the file's place under the loaded root but sits under
                // Custom, so settings read from Default are written back to Custom.
                string path = Path.Combine(ConfigDefine.ConfigPath_Current_User_Custom, relativeDirectory, file.Key + ConfigDefine.ConfigFileSuffix);
                foreach (var setting in file.Value.Settings.Values)
                    SetSetting(_UserConfigs, file.Key, setting.KeyName, setting.Value, new Lazy<string>(() => path), false);
            }
        }

        /// <summary>
        /// Public instance properties that can be read and have a setter of any access, excluding
        /// indexers. Read and Write use the same set, so every property that is saved can also be
        /// read back.
        /// </summary>
        static IEnumerable<PropertyInfo> Properties(Type type)
            => type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0);

        /// <summary>Sets each property that has a key and a value that parses; the rest keep their defaults.</summary>
        static void Read(string fileName, string prefix, object config)
        {
            foreach (var property in Properties(config.GetType()))
            {
                // The key is the prefix, '_' and the property name, for example
                // "Personalization_Language".
                var setting = GetSetting(_UserConfigs, fileName, $"{prefix}_{property.Name}");
                // A missing key or text that fails to parse leaves the constructor's default. Null
                // text sets a reference-type property to null.
                if (setting != null && TryParse(setting.Value, property.PropertyType, out object value))
                    property.SetValue(config, value);
            }
        }

        static bool Write(string fileName, string prefix, object config, Lazy<string> path)
        {
            // A null object writes nothing and reports false.
            if (config == null)
                return false;
            // Every property is written, whether or not it changed; a null value is stored as null
            // text.
            foreach (var property in Properties(config.GetType()))
                SetSetting(_UserConfigs, fileName, $"{prefix}_{property.Name}", ToText(property.GetValue(config)), path, false);
            // Returns what SaveConfig reports for the whole file, which holds every prefix stored
            // under that name.
            return SaveConfig(_UserConfigs, fileName);
        }

        /// <summary>
        /// Replace makes Json.NET build new lists and nested objects instead of adding to the ones
        /// the constructor made, so a saved list of two points reads back as two, not as the
        /// defaults plus two. Invariant culture and StringEnumConverter keep numbers and enums
        /// inside JSON in one fixed form.
        /// </summary>
        static readonly JsonSerializerSettings s_Json = new JsonSerializerSettings
        {
            Culture = CultureInfo.InvariantCulture,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new UnitIdConverter(), new Newtonsoft.Json.Converters.StringEnumConverter() },
        };

        /// <summary>Text of a value: enums by name, units by id, numbers and dates invariant, the rest JSON.</summary>
        static string ToText(object value)
        {
            // Order matters here. string, Enum and DateTime are also IConvertible, so they must be
            // matched before the IConvertible case; an enum reaching it would be written as a
            // number.
            switch (value)
            {
                case null: return null;
                case string s: return s;
                case Enum e: return e.ToString();
                // A unit is stored as its numeric Id, which TryParse looks up again.
                case Unit u: return u.Id.ToString(CultureInfo.InvariantCulture);
                // The round-trip "o" format keeps ticks and kind, matching RoundtripKind when
                // parsing.
                case DateTime d: return d.ToString("o", CultureInfo.InvariantCulture);
                // Numbers and bools are written in invariant form; for example, 101.325 stays
                // "101.325" whatever the system culture.
                case IConvertible c: return c.ToString(CultureInfo.InvariantCulture);
                // Lists and other objects become JSON; for example, a List<string> holding "a" and
                // "b" becomes ["a","b"].
                default: return JsonConvert.SerializeObject(value, s_Json);
            }
        }

        static bool TryParse(string text, Type type, out object value)
        {
            value = null;
            // Null text succeeds only for reference types, with the value left null. Value types,
            // nullable ones included, fail and keep their default.
            if (text == null)
                return !type.IsValueType;
            try
            {
                // Nullable<T> is handled as T, so "5" fills an int? property.
                var underlying = Nullable.GetUnderlyingType(type) ?? type;
                if (underlying == typeof(string))
                    value = text;
                else if (underlying.IsEnum)
                {
                    // Enum.Parse accepts both names and numbers. IsDefined then rejects numbers
                    // with no member, such as "99", and combinations that aren't a single member.
                    value = Enum.Parse(underlying, text);
                    return Enum.IsDefined(underlying, value);
                }
                else if (typeof(Unit).IsAssignableFrom(underlying))
                {
                    // The text must be an integer id, and the unit found must fit the property's
                    // type. An id belonging to another kind of unit therefore fails, and the
                    // default stays.
                    value = Units.GetUnitById(int.Parse(text, CultureInfo.InvariantCulture));
                    return underlying.IsInstanceOfType(value);
                }
                else if (underlying == typeof(DateTime))
                    value = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                else if (typeof(IConvertible).IsAssignableFrom(underlying))
                    value = Convert.ChangeType(text, underlying, CultureInfo.InvariantCulture);
                else
                    value = JsonConvert.DeserializeObject(text, type, s_Json);
                return true;
            }
            catch (Exception)
            {
                // Any parse exception, such as a bad format, an overflow like "300" for a byte, or
                // invalid JSON, counts as failure, and the caller keeps the default.
                return false;
            }
        }

        /// <summary>Units inside JSON values travel by id, as the registered unit objects.</summary>
        class UnitIdConverter : JsonConverter
        {
            /// <summary>
            /// Applies to Unit and to every class derived from it.
            /// </summary>
            public override bool CanConvert(Type objectType) => typeof(Unit).IsAssignableFrom(objectType);

            /// <summary>
            /// Writes the Id as a plain JSON number.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(((Unit)value).Id);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // A JSON null stays null.
                if (reader.TokenType == JsonToken.Null)
                    return null;
                // The token is converted to int, so either a number or a numeric string is
                // accepted.
                var unit = Units.GetUnitById(Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture));
                // A unit whose type doesn't match the target keeps existingValue instead.
                return objectType.IsInstanceOfType(unit) ? unit : existingValue;
            }
        }
        #endregion
    }
}
