/*
 * Applies and saves the per-module user settings for pressure modules. Loading first loads the
 * module's config set by serial number and category. It then visits each pressure functional item
 * of the channel and applies that item's stored unit, resolution, filter, height correction and
 * tare settings. Each item's settings are stored under a key of module serial number, trimmed
 * range text and module category, built by GetModuleConfigParam. Loading and the save methods both
 * use that builder, so anything stored under another key is not found.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using Obdalio.Business.Config;
using Obdalio.Business.PressureModule;
using Obdalio.Core;
using Obdalio.Business;
using Obdalio.Business.Pressure;
using Obdalio.Business.ProcessFunctions;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.Common;
using Obdalio.Platform.Aaeon;
using Obdalio.OS.Audio;
using IXVOTRA.Platform;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.NngService.ConfigHelper
{
    /// <summary>
    /// Module Config Helper
    /// </summary>
    public class ModuleConfigHelper
    {
        #region Module

        /// <summary>
        /// pressure module config loading
        /// </summary>
        /// <param name="pm">pressure module</param>
        public static void PressureModuleConfigLoading(PressureModule pm, ControlBoard board)
        {
            // Must run before the per-item Get calls below, which read from the config set loaded
            // here for this module.
            UserConfigManager.LoadModule(pm.SN, pm.ModuleCategory.ToString());

            foreach (PressureFunctionalItem pfunctionalItem in pm.Channel.PressureFunctionalItems)
            {
                UserConfigManager.ModuleConfigParam configParam = GetModuleConfigParam(pfunctionalItem);

                // module config               
                PressureModuleConfig moduleConfig = UserConfigManager.GetPressureModuleConfig(configParam);

                // An item with no stored unit is skipped completely, so its unit, filter, height
                // and tare settings are all left unapplied.
                if (Unit.IsNullOrEmpty(moduleConfig.Unit))
                    continue;

                // set module config and save
                pfunctionalItem.SetParameters(pfunctionalItem.PType, moduleConfig.Unit as PressureUnit, moduleConfig.Resolution);

                // filter config
                FilterConfig filterConfig = UserConfigManager.GetFilterConfig(configParam);
                // When a controller exists, the stored filter limit is replaced by the board's
                // controlling stability value in kPa. Without a controller, the stored MaxDelta
                // and its unit are used as they are.
                if (ServiceManager.Controller != null)
                {
                    filterConfig.MaxDelta = ServiceManager.Controller.Board.ControllingStability.StabilityValue;
                    filterConfig.MaxDeltaUnit = PressureUnit.kPa;
                }
                pfunctionalItem.FuncMgr.configHelper.SetFilterConfig(filterConfig);

                pfunctionalItem.FuncMgr.GetProcessFunction<Filter>().SetRemoveExtremumMode(FilterRemoveExtremumMode.MinMaxAbort, 0.3);
                // The delta reference scales with the module's range: 0.0001 of the inner span in
                // kPa, so a 1000 kPa span gives 0.1.
                pfunctionalItem.FuncMgr.GetProcessFunction<Filter>().SetVariableFactorFirstOrderDeltaReference(pfunctionalItem.InnerRange.Span_kPa*0.0001);

                // height config   
                HeightCorrectionConfig heightCorrectionConfig = UserConfigManager.GetHeightCorrectionConfig();
                // Height correction is passed true for gas-control boards and false for
                // liquid-control boards.
                pfunctionalItem.FuncMgr.configHelper.SetHeightCorrectionConfig(heightCorrectionConfig, !board.IsLiquidControl);
                // Height and tare configs are read without the module key, so every item gets the
                // same settings.
                TareConfig tareConfig = UserConfigManager.GetTareConfig();
                pfunctionalItem.FuncMgr.configHelper.SetTareConfig(tareConfig);
            }
        }

        /// <summary>
        /// save module config
        /// </summary>
        /// <param name="pfunctionalItem">pressure functional item</param>
        internal static void SaveModuleConfig(PressureFunctionalItem pfunctionalItem)
        {
            // A new object is filled with only the unit and digits, so any other field of the
            // stored module config is written with its default value.
            PressureModuleConfig moduleConfig = new PressureModuleConfig();
            moduleConfig.Unit = pfunctionalItem.PUnit;
            moduleConfig.Resolution = pfunctionalItem.Digits;

            UserConfigManager.SetPressureModuleConfig(GetModuleConfigParam(pfunctionalItem), moduleConfig);
        }

        internal static void SaveHeightCorrectionConfig(PressureFunctionalItem pfunctionalItem)
        { }

        /// <summary>
        /// save filter config
        /// </summary>
        /// <param name="pfunctionalItem">pressure functional item</param>
        internal static void SaveFilterConfig(PressureFunctionalItem pfunctionalItem)
        {
            // filter config
            UserConfigManager.SetFilterConfig(GetModuleConfigParam(pfunctionalItem), pfunctionalItem.FuncMgr.configHelper.GetFilterConfig());
        }

        /// <summary>
        /// save tare config
        /// </summary>
        /// <param name="pfunctionalItem">pressure functional item</param>
        internal static void SaveTareConfig(PressureFunctionalItem pfunctionalItem)
        { }

        /// <summary>
        /// save stability config
        /// </summary>
        /// <param name="pfunctionalItem">pressure functional item</param>
        internal static void SaveStabilityConfig(PressureFunctionalItem pfunctionalItem)
        {
            // stability config
            UserConfigManager.SetModuleStabilityConfig(GetModuleConfigParam(pfunctionalItem), pfunctionalItem.FuncMgr.configHelper.GetStabilityConfig());
        }

        /// <summary>
        /// get module config parameter
        /// </summary>
        /// <param name="pressureFunctionalItem">pressure functional item</param>
        /// <returns>module config parameter</returns>
        private static UserConfigManager.ModuleConfigParam GetModuleConfigParam(PressureFunctionalItem pressureFunctionalItem)
        {
            IModule module = pressureFunctionalItem.Channel.Module;
            UserConfigManager.ModuleConfigParam configParam = new UserConfigManager.ModuleConfigParam();
            configParam.ModuleName = module.SN;
            // The range text is trimmed so that surrounding whitespace does not produce a
            // different key from the one used at load.
            configParam.RangeText = pressureFunctionalItem.InnerRange.RangeText.Trim();
            configParam.ModuleCategory = module.ModuleCategory.ToString();
            return configParam;
        }
        #endregion
    }
}
