/*
 * Points every `ConfigDefine` path at a fresh temporary root for each test, then reloads both
 * managers. Because the manufacturer store is cleared first, every test starts from what is on
 * disk. Tests cover fresh defaults, saving and reloading manufacturer, user, DRV and module
 * settings, merging default and custom user files, copying a missing file, and round-tripping the
 * instruction list. `Dispose` deletes the root.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.ConfigCenter.Instruction;
using Obdalio.Core;
using Obdalio.Core.Switch;

namespace IXVOTRA.Common.Tests
{
    /// <summary>
    /// Manufacturer and user settings in a temporary config folder. The stores are static, so the
    /// tests of this class run one after another (xunit runs a class's tests in sequence).
    /// </summary>
    public class ConfigTests : System.IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's files apart.
        /// </summary>
        readonly string _Root = Path.Combine(Path.GetTempPath(), "ixvotra-config-" + System.Guid.NewGuid().ToString("N"));

        public ConfigTests()
        {
            ConfigDefine.ConfigPath = _Root;
            // The Mfr and User paths are built from `ConfigPath_Current`, so it must be set before
            // them.
            ConfigDefine.ConfigPath_Current = Path.Combine(_Root, "Current");
            ConfigDefine.ConfigPath_Backup = Path.Combine(_Root, "Backup");
            ConfigDefine.ConfigPath_Last = Path.Combine(_Root, "Last");
            ConfigDefine.ConfigPath_Current_Mfr = Path.Combine(ConfigDefine.ConfigPath_Current, "Mfr");
            ConfigDefine.ConfigPath_Current_User_Default = Path.Combine(ConfigDefine.ConfigPath_Current, "User", "Default");
            ConfigDefine.ConfigPath_Current_User_Custom = Path.Combine(ConfigDefine.ConfigPath_Current, "User", "Custom");
            Reload();
        }

        public void Dispose()
        {
            // Some tests never write anything, so the root may not exist.
            if (Directory.Exists(_Root))
                Directory.Delete(_Root, true);
        }

        /// <summary>What the program does at start, from empty stores (only the disk counts).</summary>
        static void Reload()
        {
            ((Dictionary<string, SettingCollections>)typeof(MfrConfigManager).GetField("_MfrConfigs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            // Only the private manufacturer dictionary is emptied; the user store is reloaded by
            // `LoadConfig` alone.
            MfrConfigManager.LoadProduct();
            UserConfigManager.LoadConfig();
        }

        [Fact]
        public void FreshInstallGivesDefaults()
        {
            // Loading defaults at construction did not create the root folder.
            Assert.False(Directory.Exists(_Root));
            // There is one app entry per value of `AppName`.
            Assert.Equal(System.Enum.GetValues(typeof(AppName)).Length, MfrConfigManager.GetProductFeatureConfig().AppList.Count);
            Assert.Equal(48000, MfrConfigManager.GetHHP_BoardFeatureConfig().SupplySourceUpperLimit_kPa);
            Assert.Equal("SCPI", MfrConfigManager.GetInstructionConfig().Items.Single().Name);
            Assert.Equal(System.DateTime.MaxValue.Date, MfrConfigManager.GetAuthorizationExpirationConfig().T0.Date);
            Assert.Equal(new PersonalizationConfig().VolumeValue, UserConfigManager.GetPersonalizationConfig().VolumeValue);
            Assert.Empty(UserConfigManager.GetCustomPressureUnitConfig().CustomUnits);
            // No remote protocol configured gives null.
            Assert.Null(UserConfigManager.GetRemoteConfig<IXVOTRA.ConfigCenter.Config.Communication.Remote.RemoteConfigBase>(RemoteProtocolEnum.None));
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            var feature = MfrConfigManager.GetCommonBoardFeatureConfig();
            feature.Medium = PressureMedium.Oil;
            feature.NominalControlPressureUnit = PressureUnit.bar;
            feature.NominalControlPressureUpper = 2.5;
            MfrConfigManager.SetCommonBoardFeatureConfig(feature);
            var info = MfrConfigManager.GetProductInfoConfig();
            info.SN = "SN-42";
            MfrConfigManager.SetProductInfoConfig(info);

            var personal = UserConfigManager.GetPersonalizationConfig();
            personal.Theme = ThemeType.Dark;
            personal.TUnit = TemperatureUnit.F;
            personal.PUnitCollection = new List<string> { "3", "6" };
            Assert.True(UserConfigManager.SetPersonalizationConfig(personal));
            var drv = new DRVConfig { OutputMode = ExtendInterfaceOutputMode.RemoteControl };
            drv.RemoteParameter.SwitchStatus = SwitchStatus.On;
            // Only DRV2 is saved; after the reload, DRV1 still reads back its default Off switch.
            Assert.True(UserConfigManager.SetDRVConfig(ConfigFileName.DRV2, drv));
            var module = new UserConfigManager.ModuleConfigParam { ModuleName = "PM1", ModuleCategory = "IPMH", RangeText = "0~100kPa" };
            Assert.True(UserConfigManager.SetPressureModuleConfig(module, new PressureModuleConfig { Unit = PressureUnit.psi, Resolution = 6 }));

            Reload();
            // Module settings must be loaded by name and category after the reload before
            // `GetPressureModuleConfig` can return them.
            UserConfigManager.LoadModule("PM1", "IPMH");

            feature = MfrConfigManager.GetCommonBoardFeatureConfig();
            Assert.Equal(PressureMedium.Oil, feature.Medium);
            // `Assert.Same`: units come back as the same static instances, not equal copies.
            Assert.Same(PressureUnit.bar, feature.NominalControlPressureUnit);
            Assert.Equal(2.5, feature.NominalControlPressureUpper);
            Assert.Equal("SN-42", MfrConfigManager.GetProductInfoConfig().SN);
            personal = UserConfigManager.GetPersonalizationConfig();
            Assert.Equal(ThemeType.Dark, personal.Theme);
            Assert.Same(TemperatureUnit.F, personal.TUnit);
            Assert.Equal(new[] { "3", "6" }, personal.PUnitCollection);
            drv = UserConfigManager.GetDRVConfig(ConfigFileName.DRV2);
            Assert.Equal(ExtendInterfaceOutputMode.RemoteControl, drv.OutputMode);
            Assert.Equal(SwitchStatus.On, drv.RemoteParameter.SwitchStatus);
            Assert.Equal(SwitchStatus.Off, UserConfigManager.GetDRVConfig(ConfigFileName.DRV1).RemoteParameter.SwitchStatus);
            var moduleConfig = UserConfigManager.GetPressureModuleConfig(module);
            Assert.Same(PressureUnit.psi, moduleConfig.Unit);
            Assert.Equal(6, moduleConfig.Resolution);
        }

        [Fact]
        public void CustomKeysWinOverDefaultsAndBadValuesKeepTheDefault()
        {
            // The default file sets brightness 30 and volume 20. The custom file sets brightness
            // 60, a non-numeric delay and theme 7. The result is 60 from custom, 20 from default,
            // and the class defaults for the delay and the theme.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(ConfigDefine.ConfigPath_Current_User_Default, "Personalization")).FullName, "Personalization.config"),
                "{ \"Personalization_BrightValue\": \"30\", \"Personalization_VolumeValue\": \"20\" }");
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(ConfigDefine.ConfigPath_Current_User_Custom, "Personalization")).FullName, "Personalization.config"),
                "{ \"Personalization_BrightValue\": \"60\", \"Personalization_DelayCloseWarningSecond\": \"x\", \"Personalization_Theme\": \"7\" }");
            Reload();

            var personal = UserConfigManager.GetPersonalizationConfig();
            Assert.Equal(60, personal.BrightValue);
            Assert.Equal(20, personal.VolumeValue);
            Assert.Equal(new PersonalizationConfig().DelayCloseWarningSecond, personal.DelayCloseWarningSecond);
            Assert.Equal(new PersonalizationConfig().Theme, personal.Theme);
        }

        [Fact]
        public void AMissingFileIsNotCopied()
        {
            Directory.CreateDirectory(_Root);
            string source = Path.Combine(_Root, "logo.png"), dest = Path.Combine(_Root, "main.png");
            // With no source file the copy returns false, and the source is not created.
            Assert.False(CommonMethod.FileCopy(source, dest));
            Assert.False(File.Exists(source));
        }

        [Fact]
        public void InstructionSetsKeepTheirTextRoundTrip()
        {
            var config = MfrConfigManager.GetInstructionConfig();
            // The new item is disabled and supports configuration; the reload must keep its
            // position after SCPI, its dll path and both flags, while SCPI stays enabled.
            config.Items.Add(new InstructionConfigItem("PACE6000", "lib/IXVOTRA.Remote.Instruction.PACE6000.dll") { Enable = false, IsSupportConfig = true });
            MfrConfigManager.SetInstructionConfig(config);
            Reload();

            var items = MfrConfigManager.GetInstructionConfig().Items;
            Assert.Equal(new[] { "SCPI", "PACE6000" }, items.Select(o => o.Name));
            Assert.Equal("lib/IXVOTRA.Remote.Instruction.PACE6000.dll", items[1].Dll);
            Assert.False(items[1].Enable);
            Assert.True(items[1].IsSupportConfig);
            Assert.True(items[0].Enable);
        }
    }
}
