/*
 * Handles NNG reply requests about pressure module ranges, pressure and temperature units, height
 * correction settings and the selected module. InitHandler_Module binds method names to handlers,
 * and each handler unpacks its request model from the NngCommMsg and answers with an Nng reply
 * model. Changes to hardware go through the pressure modules and functional items reached via
 * ServiceManager, while settings are read from UserConfigManager, changed in place and written
 * back whole. The "current" handlers act on the controller's selected controlling functional item,
 * so their result depends on which range is selected when the request arrives.
 */
using System;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using Obdalio.Business;
using Obdalio.Business.PressureModule;
using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;
using System.Linq;
using Obdalio.Business.ProcessFunctions;
using IXVOTRA.BLL.Controller.Board;
using Obdalio.Business.Pressure;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.NngService.ConfigHelper;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        //向NNG的回复服务表注册解析到方法
        private static void InitHandler_Module()
        {
            // Each entry maps an NNG method name to the handler that answers it, and handler names
            // need not match the method name: SetTUnit goes to SetSystemTemperatureUnit and
            // GetCurrentPressureUnitList goes to GetCustomPressureUnitList.
            RepService.RegisterMessageHandler(MethodName.GetCurrentRangeUnits, GetCurrentRangeUnits);
            RepService.RegisterMessageHandler(MethodName.SetCurrentRangeUnit, SetCurrentRangeUnit);
            RepService.RegisterMessageHandler(MethodName.SetRangeUnitForAllModule, SetRangeUnitForAllModule);
            RepService.RegisterMessageHandler(MethodName.GetRangeUnits, GetRangeUnits);
            RepService.RegisterMessageHandler(MethodName.SetRangeUnit, SetRangeUnit);
            RepService.RegisterMessageHandler(MethodName.GetCurrentRangeDecimals, GetCurrentRangeDecimals);
            RepService.RegisterMessageHandler(MethodName.GetModuleInfoByIndex, GetModuleInfoByIndex);
            RepService.RegisterMessageHandler(MethodName.SetModuleInfoByIndex, SetModuleInfoByIndex);
            RepService.RegisterMessageHandler(MethodName.GetMeasureSetupInfo, GetMeasureSetupInfo);
            RepService.RegisterMessageHandler(MethodName.SetRangeResolution, SetRangeResolution);
            RepService.RegisterMessageHandler(MethodName.SetRangeFilter, SetRangeFilter);
            RepService.RegisterMessageHandler(MethodName.SetCustomPressureUnit, SetCustomPressureUnit);
            RepService.RegisterMessageHandler(MethodName.GetCurrentPressureUnitList, GetCustomPressureUnitList);
            RepService.RegisterMessageHandler(MethodName.GetRateUnit, GetRateUnits);
            RepService.RegisterMessageHandler(MethodName.SetRateUnit, SetRateUnit);
            RepService.RegisterMessageHandler(MethodName.GetTUnits, GetTUnits);
            RepService.RegisterMessageHandler(MethodName.SetTUnit, SetSystemTemperatureUnit);
            RepService.RegisterMessageHandler(MethodName.GetCurrentModuleIndex, GetCurrentModuleIndex);
            RepService.RegisterMessageHandler(MethodName.SetCurrentModuleIndex, SetCurrentModuleIndex);
            RepService.RegisterMessageHandler(MethodName.GetModuleHeightCorrection, GetModuleHeightCorrection);
            RepService.RegisterMessageHandler(MethodName.SetModuleHeightCorrection, SetModuleHeightCorrection);
            RepService.RegisterMessageHandler(MethodName.CaculateHeightCorrectionValue, CaculateHeightCorrectionValue);
            RepService.RegisterMessageHandler(MethodName.GetACHeightCorrectionOvertime, GetACHeightCorrectionOvertime);
            RepService.RegisterMessageHandler(MethodName.SetACHeightCorrectionOvertimeMode, SetACHeightCorrectionOvertime);
            RepService.RegisterMessageHandler(MethodName.SetModuleFunctionItem, SetModuleFunctionItem);
            RepService.RegisterMessageHandler(MethodName.PrimaryUnitTransfer, PrimaryUnitTransfer);
        }

        /// <summary>
        /// Unpacks the request and delegates to the internal overload, so NNG callers and
        /// in-process callers share one path; the reply is false when the module or the range is
        /// not found.
        /// </summary>
        private static NngBooleanModel SetModuleFunctionItem(NngCommMsg msg)
        {
            var result = false;
            var nngModuleRangePara = msg.GetNngModel<NngModuleRangePara>();
            result = SetModuleFunctionItem(nngModuleRangePara);
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// Looks up the module by index, then the functional item whose LogicalId equals
        /// SelectRangeLogicalId, selects that item on the channel and then applies the auto-range
        /// flag; if either lookup fails nothing is changed, so the auto-range flag is only written
        /// together with a valid range.
        /// </summary>
        internal static bool SetModuleFunctionItem(NngModuleRangePara para)
        {
            var result = false;
            var pm = ServiceManager.GetPressureModuleByModuleIndex(para.ModuleIndex);
            if (pm != null)
            {
                // If several items share the logical id, the first one in channel order is the one
                // selected.
                var functionalItem= pm.Channel.PressureFunctionalItems.FirstOrDefault(o => o.LogicalId == para.SelectRangeLogicalId);
                if (functionalItem != null)
                {
                    pm.Channel.SetFunctionalItem(functionalItem);
                    pm.Channel.SetIsAutoRangeEnabled(para.IsAutoRange);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Passes every request field straight to HeightCorrection.CalculateHeightCorrection, with
        /// pressure and atmosphere in kPa and temperature in Celsius, so the caller must convert to
        /// those units before sending.
        /// </summary>
        private static NngDoubleModel CaculateHeightCorrectionValue(NngCommMsg arg)
        {
            var para = arg.GetNngModel<NngACHeightCorrection>();
            var heightCorrection = HeightCorrection.CalculateHeightCorrection(para.IsLiquid, para.PressureType, para.Pressure_Kpa, para.Density, para.Gravity, para.Height, para.Temperature_Celsius, para.ATM_Kpa,para.IsATMRefEnable);
            // CalculateHeightCorrection gives the corrected pressure, so the reply carries the
            // correction itself. For example, 100 kPa corrected to 99.5 kPa returns 0.5.
            return new NngDoubleModel(para.Pressure_Kpa - heightCorrection);
        }

        /// <summary>
        /// Reads the system service config, overwrites the height correction fields and saves the
        /// whole object back, so other settings in that config keep their stored values.
        /// </summary>
        private static NngBooleanModel SetModuleHeightCorrection(NngCommMsg arg)
        {
            var para = arg.GetNngModel<NngHeightCorrection>();

            var heightCorrectionConfig = UserConfigManager.GetSystemServiceConfig();
            heightCorrectionConfig.Height = para.Height;
            heightCorrectionConfig.isMetric = para.IsMetric;
            heightCorrectionConfig.Gravity = para.Gravity;
            heightCorrectionConfig.Density = para.Density;
            // The temperature is converted to Celsius and the unit is stored as C, so the stored
            // value does not depend on the caller's display unit; for example 68 in Fahrenheit is
            // stored as 20.
            heightCorrectionConfig.TemperatureValue = TemperatureUnit.ConvertToCelsius(para.Temperature, Units.GetUnitById(para.TemperatureUnitId) as TemperatureUnit);
            heightCorrectionConfig.HeightTemperatureUnit = TemperatureUnit.C;

            UserConfigManager.SetSystemServiceConfig(heightCorrectionConfig);

            return new NngBooleanModel(true);
        }

        /// <summary>
        /// Builds the reply from the stored config; Enabled is set to true here regardless of any
        /// stored value, and the temperature is returned both in Celsius and in the user's
        /// personalization temperature unit.
        /// </summary>
        private static NngHeightCorrection GetModuleHeightCorrection(NngCommMsg arg)
        {
            var heightCorrectionConfig = UserConfigManager.GetSystemServiceConfig();

            var result = new NngHeightCorrection();
            result.Enabled = true;
            result.IsMetric = heightCorrectionConfig.isMetric;
            result.Height = heightCorrectionConfig.Height;
            result.Density = heightCorrectionConfig.Density;
            result.Gravity = heightCorrectionConfig.Gravity;

            var personalizationConfig = UserConfigManager.GetPersonalizationConfig();
            result.Temperature_Celsius = heightCorrectionConfig.TemperatureValue;
            result.Temperature = TemperatureUnit.ConvertFromCelsius(heightCorrectionConfig.TemperatureValue, personalizationConfig.TUnit);
            // The allowed temperature range is 0 to 50 °C, converted to the display unit and
            // rounded to two decimals; in Fahrenheit the limits become 32 and 122.
            result.TemperatureLowerLimit = Math.Round(TemperatureUnit.ConvertFromCelsius(0f, personalizationConfig.TUnit), 2);
            result.TemperatureUpperLimit = Math.Round(TemperatureUnit.ConvertFromCelsius(50f, personalizationConfig.TUnit), 2);
            result.TemperatureUnitId = personalizationConfig.TUnit.Id;
            result.TemperatureUnitText = personalizationConfig.TUnit.Name;
            return result;
        }

        /// <summary>
        /// Stores the given overtime value as sent; no range check happens here, and the same
        /// config object is read, changed and saved back.
        /// </summary>
        private static NngBooleanModel SetACHeightCorrectionOvertime(NngCommMsg arg)
        {
            var para = arg.GetNngModel<NngDoubleModel>();

            var heightCorrectionConfig = UserConfigManager.GetSystemServiceConfig();
            heightCorrectionConfig.Overtime = para.DoubleValue;
            UserConfigManager.SetSystemServiceConfig(heightCorrectionConfig);

            return new NngBooleanModel(true);
        }

        private static NngDoubleModel GetACHeightCorrectionOvertime(NngCommMsg arg)
        {
            var heightCorrectionConfig = UserConfigManager.GetSystemServiceConfig();
            return new NngDoubleModel(heightCorrectionConfig.Overtime);
        }

        /// <summary>
        /// The request index only picks the module; what gets selected is that module's currently
        /// selected functional item, and only when the module is online and the controller lists
        /// that logical id among its controllable items. Otherwise the reply is false.
        /// </summary>
        private static NngBooleanModel SetCurrentModuleIndex(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngIntgerModel>();
            var result = false;
            var pm = ServiceManager.GetPressureModuleByModuleIndex(model.IntgerValue);
            if (pm != null && pm.IsOnline)
            {
                var pfs = ServiceManager.Controller.ControlableFuncItems.FirstOrDefault(
                      o => o.LogicalId == pm.Channel.SelectedFunctionalItem.LogicalId);
                if (pfs != null)
                    result = SetRangeSelectedIndex(pm.Channel.SelectedFunctionalItem.LogicalId);
            }
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// Reports the board module type of the module behind the selected controlling item, as the
        /// integer value of the enum returned by GetBoardPMTypeByPM.
        /// </summary>
        private static NngIntgerModel GetCurrentModuleIndex(NngCommMsg msg)
        {
            // The as-cast yields null when the module is not an TelveriaPressureModule, and that
            // null is passed on to GetBoardPMTypeByPM.
            var pm = ServiceManager.Controller.SelectedControllingFuncItem.Channel.Module as TelveriaPressureModule;
            var type = ServiceManager.GetBoardPMTypeByPM(pm);
            return new NngIntgerModel((int)type);
        }

        private static NngUnits GetCurrentRangeUnits(NngCommMsg msg)
        {
            return GetRangeUnits(ServiceManager.Controller.SelectedControllingFuncItem);
        }

        /// <summary>
        /// Applies one unit id to every functional item of the board's modules: on a liquid board
        /// the IPMH module plus the first external module when it is online, on a gas board the
        /// IPMH and IPML modules plus the first external module when online. The results of the
        /// individual SetRangeUnit calls are discarded and the reply is true in every case.
        /// </summary>
        private static NngBooleanModel SetRangeUnitForAllModule(NngCommMsg msg)
        {
            var unitModel = msg.GetNngModel<NngIntgerModel>();

            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                // SetRangeUnit itself updates every item of the module or of all controllable
                // modules, so the same items may be set several times during this loop.
                foreach (var fi in LiquidControlBoard.Instance.IPMH.Channel.PressureFunctionalItems)
                    SetRangeUnit(fi, unitModel.IntgerValue);
                if (LiquidControlBoard.Instance.IsExternalModuleOnline)
                    foreach (var fi in LiquidControlBoard.Instance.ExternalModules[0].Channel.PressureFunctionalItems)
                    SetRangeUnit(fi, unitModel.IntgerValue);
            }
            else
            {
                foreach (var fi in GasControlBoard.Instance.IPMH.Channel.PressureFunctionalItems)
                    SetRangeUnit(fi, unitModel.IntgerValue);
                foreach (var fi in GasControlBoard.Instance.IPML.Channel.PressureFunctionalItems)
                    SetRangeUnit(fi, unitModel.IntgerValue);
                if (GasControlBoard.Instance.IsExternalModuleOnline)
                    foreach (var fi in GasControlBoard.Instance.ExternalModules[0].Channel.PressureFunctionalItems)
                        SetRangeUnit(fi, unitModel.IntgerValue);
            }
            return new NngBooleanModel(true);
        }

        private static NngBooleanModel SetCurrentRangeUnit(NngCommMsg msg)
        {
            var unitModel = msg.GetNngModel<NngIntgerModel>();
            var result = SetRangeUnit(ServiceManager.Controller.SelectedControllingFuncItem, unitModel.IntgerValue);
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// The string is a functional item id; when GetPressureFunctionalItemById finds nothing,
        /// the overload below returns an empty list.
        /// </summary>
        private static NngUnits GetRangeUnits(NngCommMsg msg)
        {
            var nn = msg.GetNngModel<NngStringModel>();
            var functionalItem = GetPressureFunctionalItemById(nn.StringValue);
            return GetRangeUnits(functionalItem);
        }

        /// <summary>
        /// An unknown range id gives a null item, which SetRangeUnit answers with false through its
        /// null-conditional module lookup.
        /// </summary>
        private static NngBooleanModel SetRangeUnit(NngCommMsg msg)
        {
            var set = msg.GetNngModel<NngSetUnit>();
            var functionalItem = GetPressureFunctionalItemById(set.RangeId);
            var result = SetRangeUnit(functionalItem, set.UnitId);
            return new NngBooleanModel(result);
        }

        private static NngIntgerModel GetCurrentRangeDecimals(NngCommMsg msg)
        {
            // Reads the decimal count from the controller as a whole, not from a particular range.
            int result = ServiceManager.Controller.Decimals;
            return new NngIntgerModel(result);
        }

        /// <summary>
        /// Builds the unit list for one range. With no units configured in personalization, it
        /// lists the default units followed by every pressure unit with a negative Id; otherwise it
        /// lists only the configured ids, in configured order. When the module is offline every
        /// unit is reported as enabled, since no range check is made.
        /// </summary>
        private static NngUnits GetRangeUnits(PressureFunctionalItem pfunctionalItem)
        {
            var result = new NngUnits();
            var pm = pfunctionalItem?.Channel?.Module as TelveriaPressureModule;
            // A null item or a module that is not an TelveriaPressureModule gives an empty list
            // with no selected unit.
            if (pfunctionalItem == null || pm == null)
                return result;
            result.SelectedUnitId = pfunctionalItem.PUnit.Id;
            var isOnline = pfunctionalItem.Channel.Module.IsOnline;
            var config = UserConfigManager.GetPersonalizationConfig();         
            if (config.PUnitCollection.Count < 1)
            {
                var lUnits = PressureUnit.GetDefaultUnits(false);
                foreach (var item in lUnits)
                {
                    // A default unit is enabled only when no functional item on the module's
                    // channel rejects it, so one narrow range disables the unit for every range of
                    // that module.
                    var bSopported = pm.Channel.PressureFunctionalItems.FirstOrDefault(o =>
                        o.PRange.IsQualifiedPressureUnit(item) == false) == null;
                    result.Units.Add(new NngUnit()
                    {
                        Id = item.Id,
                        Name = item.Name,
                        CommunicationName = item.CommunicationName,
                        Enable = isOnline ? bSopported : true,
                        IsConfig = true,
                        IsCustomized = item.IsCustomized,
                    });
                }
                // Units with a negative Id are checked only against the given item's range, unlike
                // the default units above.
                foreach (var item in PressureUnit.Collection.Where(o => o.Id < 0))
                {
                    result.Units.Add(new NngUnit()
                    {
                        Id = item.Id,
                        Name = item.Name,
                        CommunicationName = item.CommunicationName,
                        Enable = isOnline ? pfunctionalItem.PRange.IsQualifiedPressureUnit(item) : true,
                        IsConfig = true,
                        IsCustomized = item.IsCustomized,
                    });
                }
            }
            else
            {
                var lPUnits = PressureUnit.Collection;
                foreach (var id in config.PUnitCollection)
                {
                    // Configured ids are stored as strings, so they are matched against
                    // Id.ToString(); "5" matches the unit with Id 5, and ids with no matching unit
                    // are skipped.
                    var temp = lPUnits.FirstOrDefault(o => o.Id.ToString() == id);
                    if (temp != null)
                    {
                        result.Units.Add(new NngUnit()
                        {
                            Id = temp.Id,
                            Name = temp.Name,
                            CommunicationName = temp.CommunicationName,
                            Enable = isOnline ? pfunctionalItem.PRange.IsQualifiedPressureUnit(temp) : true,
                            IsConfig = true,
                            IsCustomized = temp.IsCustomized
                        });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false for a null item, a module that is not an TelveriaPressureModule, or an
        /// offline module. The explicit cast throws InvalidCastException when the id resolves to a
        /// unit of another type.
        /// </summary>
        private static bool SetRangeUnit(PressureFunctionalItem pfunctionalItem, int unitId)
        {
            var module = pfunctionalItem?.Channel?.Module as TelveriaPressureModule;
            if (module == null || !module.IsOnline)
                return false;
            var targetUnit = (PressureUnit)Units.GetUnitById(unitId);
            var result = false;
            // With manual range selection, for a module outside the board's controllable modules,
            // or on a liquid board, only this module's items are changed; otherwise every
            // controllable module gets the unit, so ranges that switch automatically share one
            // unit.
            if (ServiceManager.Controller.ControlOption.RangeSelectionMode == RangeSelectionMode.Manual || ServiceManager.Controller.Board.ControllableModules.FirstOrDefault(o => o == module) == null || ServiceManager.Controller.Board.IsLiquidControl)
            {
                var ipm = pfunctionalItem.Channel.Module as TelveriaPressureModule;
                // Every item is checked before any is written, so a unit that one range cannot
                // show leaves all ranges unchanged and returns false.
                if (ipm.Channel.PressureFunctionalItems.FirstOrDefault(o => o.PRange.IsQualifiedPressureUnit(targetUnit) == false) != null)
                    return false;
                foreach (var item in ipm.Channel.PressureFunctionalItems)
                {
                    // PType and Digits are kept and only the unit changes; each item that accepts
                    // the change is saved through ModuleConfigHelper, and the return value is the
                    // result of the last SetParameters call.
                    result = item.SetParameters(item.PType, targetUnit, item.Digits);
                    if (result)
                        ModuleConfigHelper.SaveModuleConfig(item);
                }
            }
            else
            {
                // Same check-before-write rule across all controllable modules: one rejecting item
                // on any module stops the change before anything is written.
                foreach (var m in ServiceManager.Controller.Board.ControllableModules)
                {
                    if (m.Channel.PressureFunctionalItems.FirstOrDefault(o => o.PRange.IsQualifiedPressureUnit(targetUnit) == false) != null)
                        return false;
                }
                foreach (var m in ServiceManager.Controller.Board.ControllableModules)
                {
                    foreach (var item in m.Channel.PressureFunctionalItems)
                    {
                        result = item.SetParameters(item.PType, targetUnit, item.Digits);
                        if (result)
                            ModuleConfigHelper.SaveModuleConfig(item);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Lists the custom pressure units from the config, marking IsUsed on the one whose Id
        /// equals the unit selected on the current controlling range. Any exception makes the reply
        /// null instead of a partial list.
        /// </summary>
        private static NngCustomPressureUnitList GetCustomPressureUnitList(NngCommMsg msg)
        {
            var result = new NngCustomPressureUnitList();
            try
            {
                // The range units are fetched once only to learn the selected unit id for the
                // IsUsed comparison below.
                var units = GetRangeUnits(ServiceManager.Controller.SelectedControllingFuncItem);
                var config = UserConfigManager.GetCustomPressureUnitConfig();
                foreach (var item in config.CustomUnits)
                {
                    result.List.Add(new NngCustomPressureUnit()
                    {
                        Id = (int)item.Id,
                        Name = item.Name,
                        RefId = item.RefUnit.Id,
                        RefName = item.RefUnit.Name,
                        Factor = item.Factor,
                        IsUsed = units.SelectedUnitId == item.Id,
                        RefFactor = item.RefFactor,
                    });
                }
            }
            catch (Exception)
            {
                return null;
            }
            return result;
        }
    }
}
