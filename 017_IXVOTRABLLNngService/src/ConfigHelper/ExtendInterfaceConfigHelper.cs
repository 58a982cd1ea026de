/*
 * Builds the running modes of the extension interface outputs CPS, DRV1, DRV2 and DO1–DO3 from
 * stored user config and registers each with ExtendInterfaceService under its name. It also loads
 * and saves the board's switch category, and can reset all seven config files to defaults. Each
 * Get*ByConfig method chooses a running-mode class from the config's OutputMode and falls back to
 * a manual mode for other values. LoadExtendInterfaceConfig forces some DRV parameter statuses
 * and, on one board type, the DRV output mode before converting. These methods read
 * ServiceManager.Controller and its Board directly, so the controller must be set up before they
 * are called.
 */
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.BLL.ExtInterface.Modes;
using IXVOTRA.BLL.ExtInterface;
using Obdalio.Core.Switch;
using IXVOTRA.Common.Enum;
using Obdalio.Log;
using Obdalio.Core;
using IXVOTRA.BLL.Controller;

namespace IXVOTRA.BLL.NngService.ConfigHelper
{
    /// <summary>
    /// Extension Interface Config
    /// </summary>
    internal class ExtendInterfaceConfigHelper
    {

        #region Extension Interface
        /// <summary>
        /// 扩展接口类型配置
        /// </summary>
        internal static void LoadSwitchConfig()
        {
            //开关量类型加载配置
            SwitchConfig config = UserConfigManager.GetSwitchConfig();
            // Copies the stored switch category onto the live board so the hardware uses the saved
            // setting.
            ServiceManager.Controller.Board.SwitchCategory = config.SwitchCategory;
        }

        internal static void SaveSwitchConfig()
        {
            // The existing config is read first so that fields other than SwitchCategory keep
            // their stored values when it is written back.
            SwitchConfig config = UserConfigManager.GetSwitchConfig();
            config.SwitchCategory = ServiceManager.Controller.Board.SwitchCategory;
            UserConfigManager.SetSwitchConfig(config);
        }

        /// <summary>
        /// 预配置 需缓冲压力，正供，平衡阀位置
        /// </summary>
        internal static void LoadExtendInterfaceConfig()
        {
            // 取CPS Config
            CPSConfig cPSConfig = UserConfigManager.GetCPSConfig();
            cPSConfig.CPSOutputParameter.SwitchStatus = SwitchStatus.On;
            BaseRunningMode baseRunningModeCPS = GetCPSByConfig(cPSConfig);
            ExtendInterfaceService.Instance.SetDORunningMode("CPS", baseRunningModeCPS);
            LogHelper.Warn($"get cps config mode={baseRunningModeCPS.Mode.ToString()},running ={baseRunningModeCPS.IsOn}");
            // 取DRV1 Config
            DRVConfig dRV1Config = UserConfigManager.GetDRVConfig(ConfigFileName.DRV1);
            // Before the modes are built, remote is forced Off and vacuum pump, positive supply
            // and reciprocation are forced On. These statuses are the ones GetDRVByConfig passes
            // into the matching running modes, whatever the file holds.
            dRV1Config.RemoteParameter.SwitchStatus = SwitchStatus.Off;
            dRV1Config.VacuumPumpParameter.SwitchStatus = SwitchStatus.On;
            dRV1Config.PositiveSupplyParameter.SwitchStatus = SwitchStatus.On;
            dRV1Config.ReciprocationControlModeParameter.SwitchStatus = SwitchStatus.On;
            // On EmptyGaugeStandard boards the stored output mode is replaced, so GetDRVByConfig
            // builds a MeteorologyTypeMode from the manual switch status.
            if (ServiceManager.Controller.Board.Feature.BoardCategory == ControlBoardCategory.EmptyGaugeStandard)
            {
                dRV1Config.OutputMode = ExtendInterfaceOutputMode.MeteorologicalType;
            }
            BaseRunningMode baseRunningModeDRV1 = GetDRVByConfig(dRV1Config);
            ExtendInterfaceService.Instance.SetDORunningMode("DRV1", baseRunningModeDRV1);
            LogHelper.Warn($"get drv1 config mode={baseRunningModeDRV1.Mode.ToString()},running ={baseRunningModeDRV1.IsOn}");
            // 取DRV2 Config
            DRVConfig dRV2Config = UserConfigManager.GetDRVConfig(ConfigFileName.DRV2);
            // DRV2 gets exactly the same overrides as DRV1, so a change to one block usually has
            // to be made in both.
            dRV2Config.RemoteParameter.SwitchStatus = SwitchStatus.Off;
            dRV2Config.VacuumPumpParameter.SwitchStatus = SwitchStatus.On;
            dRV2Config.PositiveSupplyParameter.SwitchStatus = SwitchStatus.On;
            dRV2Config.ReciprocationControlModeParameter.SwitchStatus = SwitchStatus.On;
            if (ServiceManager.Controller.Board.Feature.BoardCategory == ControlBoardCategory.EmptyGaugeStandard)
            {
                dRV2Config.OutputMode = ExtendInterfaceOutputMode.MeteorologicalType;
            }
            BaseRunningMode baseRunningModeDRV2 = GetDRVByConfig(dRV2Config);
            ExtendInterfaceService.Instance.SetDORunningMode("DRV2", baseRunningModeDRV2);
            LogHelper.Warn($"get drv2 config mode={baseRunningModeDRV2.Mode.ToString()},running ={baseRunningModeDRV2.IsOn}");
            // 取DO1 Config
            DOConfig dO1Config = UserConfigManager.GetDOConfig(ConfigFileName.DO1);
            BaseRunningMode baseRunningModeDO1 = GetDOByConfig(dO1Config);
            ExtendInterfaceService.Instance.SetDORunningMode("DO1", baseRunningModeDO1);
            // 取DO2 Config
            DOConfig dO2Config = UserConfigManager.GetDOConfig(ConfigFileName.DO2);
            BaseRunningMode baseRunningModeDO2 = GetDOByConfig(dO2Config);
            ExtendInterfaceService.Instance.SetDORunningMode("DO2", baseRunningModeDO2);
            // 取DO3 Config
            DOConfig dO3Config = UserConfigManager.GetDOConfig(ConfigFileName.DO3);
            BaseRunningMode baseRunningModeDO3 = GetDOByConfig(dO3Config);
            ExtendInterfaceService.Instance.SetDORunningMode("DO3", baseRunningModeDO3);

            // The switch category is applied last, after every output has been given its running
            // mode.
            LoadSwitchConfig();
        }
        /// <summary>
        /// 获取CPS 配置
        /// </summary>
        /// <param name="config">CPS 配置</param>
        /// <returns>CPS输出模式</returns>
        internal static BaseRunningMode GetCPSByConfig(CPSConfig config)
        {
            BaseRunningMode runningMode = null;
            // Homing-valve output picks by board type: a liquid-control board gets a zero-returner
            // mode built from the default option for the controller's medium and its zero-returner
            // limit pressure, and any other board gets a gas-liquid separator mode.
            if (config.OutputMode == ExtendInterfaceOutputMode.HomeseatingedValveOutput)
            {
                if (ServiceManager.Controller.Board.IsLiquidControl)
                {                    
                    ZeroReturnerOption m_zeroReturnerOption = ZeroReturnerOption.GetDefaultOption(
                        ServiceManager.Controller.Feature.Medium,
                        ServiceManager.Controller.ControlOption.ZeroReturnerLimitPressurekPa);

                    runningMode = new ZeroReturnerRunningMode(m_zeroReturnerOption);
                }
                else
                {
                    runningMode = new GasLiquidSeparatorRunningMode();
                }
            }
            else
            {
                // Every other CPS output mode becomes a manual mode that uses the manual
                // parameter's switch status.
                runningMode = new ManualRunningMode(config.ManualParameter.SwitchStatus);
            }
            return runningMode;
        }

        /// <summary>
        /// 获取DRV1配置
        /// </summary>
        /// <param name="config">DRV1配置</param>
        /// <returns>DRV1输出模式</returns>
        internal static BaseRunningMode GetDRVByConfig(DRVConfig config)
        {
            BaseRunningMode runningMode = null;
            // Vacuum pump output uses a switch mode without a deadband, referenced to the
            // controlling-vacuum process variable, with a fixed band width of 25 and the flag set
            // to true.
            if (config.OutputMode == ExtendInterfaceOutputMode.VacuumPumpControlOut)
            {
                PressureType pr = ServiceManager.Controller.PressureType;
                double bandWidth = 25;
                runningMode = new SwitchWithoutDeadbandRunningMode(config.VacuumPumpParameter.SwitchStatus,
                    ExtendInterfaceRefProcessVariable.ControllingVacuum, bandWidth, true);
            }
            else if (config.OutputMode == ExtendInterfaceOutputMode.PositiveSupplyControlOut)
            {
                runningMode = new PositiveSupplyRunningMode();
            }
            else if (config.OutputMode == ExtendInterfaceOutputMode.RemoteControlOut)
            {
                runningMode = new RemoteControlRunningMode(config.RemoteParameter.SwitchStatus);
            }
            else if (config.OutputMode == ExtendInterfaceOutputMode.ReciprocationControlModeOut)
            {
                runningMode = new LoadVolumeExpanderMode(config.ReciprocationControlModeParameter.SwitchStatus);
            }
            else if (config.OutputMode == ExtendInterfaceOutputMode.MeteorologicalType)
            {
                runningMode = new MeteorologyTypeMode(config.ManualParameter.SwitchStatus);
            }
            else
            {
                // Any output mode not matched above falls back to manual, driven by the manual
                // parameter's switch status.
                runningMode = new ManualRunningMode(config.ManualParameter.SwitchStatus);
            }
            return runningMode;
        }

        /// <summary>
        /// 获取DO1-DO3配置
        /// </summary>
        /// <param name="config">DO1-DO3配置</param>
        /// <returns>DO1-DO3输出模式</returns>
        internal static BaseRunningMode GetDOByConfig(DOConfig config)
        {
            BaseRunningMode runningMode = null;
            // In status output, each Is…Selected flag is true only when its system status appears
            // in the configured option list. An empty list therefore gives a status mode with
            // every flag false.
            if (config.OutputMode == ExtendInterfaceOutputMode.StatusOutput)
            {
                runningMode = new StatusRunningMode(config.StatusModeParameter.SwitchStatus)
                {
                    IsControllingStatusSelected = config.StatusModeParameter.SystemStatusOption.Contains(ExtendInterfaceSystemStatus.ControllingStatus),
                    IsMeasuringStatusSelected = config.StatusModeParameter.SystemStatusOption.Contains(ExtendInterfaceSystemStatus.MeasuringStatus),
                    IsVentingStatusSelected = config.StatusModeParameter.SystemStatusOption.Contains(ExtendInterfaceSystemStatus.VentingStatus),
                    IsStabledStatusSelected = config.StatusModeParameter.SystemStatusOption.Contains(ExtendInterfaceSystemStatus.StabledStatus),
                    IsUnStabledStatusSelected = config.StatusModeParameter.SystemStatusOption.Contains(ExtendInterfaceSystemStatus.UnStabledStatus),
                    IsOverrangedStatusSelected = config.StatusModeParameter.SystemStatusOption.Contains(ExtendInterfaceSystemStatus.OverrangedStatus),
                    IsVaccumSupplyPressureOverrangeSelected  = config.StatusModeParameter.SystemStatusOption.Contains(ExtendInterfaceSystemStatus.VaccumSupplyPressureOverrange),
                    IsPositiveSupplyPressureOverrangeSelected  = config.StatusModeParameter.SystemStatusOption.Contains(ExtendInterfaceSystemStatus.PositiveSupplyPressureOverrange),
                };
            }
            else
            {
                // Any DO output mode other than status output becomes a manual mode.
                runningMode = new ManualRunningMode(config.ManualParameter.SwitchStatus);
            }
            return runningMode;
        }
        /// <summary>
        /// Extension Interface Config Reset
        /// </summary>
        internal static void ExtensionInterfaceConfigReset()
        {
            // Writes a fresh default object to each of the seven stored configs (CPS, DRV1, DRV2,
            // DO1–DO3 and switch). The running modes already registered stay unchanged until
            // LoadExtendInterfaceConfig runs again.
            LogHelper.Warn("Extension Interface Config Reset");
            CPSConfig config = new CPSConfig();
            UserConfigManager.SetCPSConfig(config);

            // Each file gets its own new instance, so no default object is shared between two
            // saved configs.
            DRVConfig config1 = new DRVConfig();
            UserConfigManager.SetDRVConfig(ConfigFileName.DRV1, config1);
            DRVConfig config2 = new DRVConfig();
            UserConfigManager.SetDRVConfig(ConfigFileName.DRV2, config2);

            DOConfig dOCconfig1 = new DOConfig();
            UserConfigManager.SetDOConfig(ConfigFileName.DO1, dOCconfig1);
            DOConfig dOCconfig2 = new DOConfig();
            UserConfigManager.SetDOConfig(ConfigFileName.DO2, dOCconfig2);
            DOConfig dOCconfig3 = new DOConfig();
            UserConfigManager.SetDOConfig(ConfigFileName.DO3, dOCconfig3);

            SwitchConfig switchConfig = new SwitchConfig();
            UserConfigManager.SetSwitchConfig(switchConfig);
        }
        #endregion
    }
}
