/*
 * Handles client requests for personal settings and per-range options: volume and tones, the
 * temperature unit, an auto-start flag, range resolution and filtering, and primary unit transfer.
 * Each handler decodes its request model from the NngCommMsg with GetNngModel, acts on it and
 * returns a reply model, mostly an NngBooleanModel. Settings handlers follow a read-modify-write
 * pattern on the PersonalizationConfig from UserConfigManager, so the whole object is fetched, one
 * field changed and the object stored back. Range handlers find a functional item by its RangeId
 * and apply the change to every item on that item's channel, saving module configuration per item.
 * InitHandler_Personalization binds MethodName entries to handler delegates through RepService.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.Platform;
using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {

        /// <summary>
        /// Returns false when no item matches RangeId.
        /// </summary>
        private static NngBooleanModel SetRangeResolution(NngCommMsg msg)
        {
            NngSetResolution model = msg.GetNngModel<NngSetResolution>();
            Obdalio.Business.Pressure.PressureFunctionalItem pfunitem = GetPressureFunctionalItemById(model.RangeId);
            bool ret = false;
            if (pfunitem != null)
            {
                Obdalio.Business.PressureModule.TelveriaPressureModule pm = pfunitem.Channel.Module as Obdalio.Business.PressureModule.TelveriaPressureModule;
                // The resolution is applied to every functional item on the same channel, not just
                // the requested one, keeping each item's own pressure type and unit.
                foreach (var item in pm.Channel.PressureFunctionalItems)
                {
                    ret = item.SetParameters(item.PType, item.PUnit, model.Resolution);
                    if (ret)
                    {
                        // Only items whose SetParameters call succeeded are saved.
                        ConfigHelper.ModuleConfigHelper.SaveModuleConfig(item);
                    }
                }
            }
            // ret is overwritten on each pass, so the reply reflects the last item on the channel:
            // e.g. results true, true, false give false even though two items were changed and
            // saved.
            return new NngBooleanModel(ret);
        }

        /// <summary>
        /// Rewrites the filter settings of every functional item on the channel that owns RangeId;
        /// returns false only when no item matches.
        /// </summary>
        private static NngBooleanModel SetRangeFilter(NngCommMsg msg)
        {
            NngFilter model = msg.GetNngModel<NngFilter>();
            Obdalio.Business.Pressure.PressureFunctionalItem pfunitem = GetPressureFunctionalItemById(model.RangeId);
            bool ret = false;
            if (pfunitem != null)
            {
                Obdalio.Business.PressureModule.TelveriaPressureModule pm = pfunitem.Channel.Module as Obdalio.Business.PressureModule.TelveriaPressureModule;
                foreach (var item in pm.Channel.PressureFunctionalItems)
                {
                    Obdalio.Business.Config.FilterConfig fconfig = item.FuncMgr.configHelper.GetFilterConfig();
                    fconfig.Enable = model.Enabled;
                    // GenericFilter maps to the generic filter and any other request value maps to
                    // the Modbus filter.
                    fconfig.FilterType = model.FilterType == NngFilterType.GenericFilter ? Obdalio.Business.ProcessFunctions.FilterType.FilterType_GenericFilter : Obdalio.Business.ProcessFunctions.FilterType.FilterType_ModbusFilter;
                    // The delta limit is not taken from the request: it is the controller board's
                    // current stability value, always tagged as kPa.
                    fconfig.MaxDelta = ServiceManager.Controller.Board.ControllingStability.StabilityValue;
                    fconfig.MaxDeltaUnit = Obdalio.Core.PressureUnit.kPa;
                    fconfig.FirstOrderFilterFactor = model.FirstOrderFilterFactor;
                    fconfig.FilterTimeSeconds = model.FilterTime;
                    item.FuncMgr.configHelper.SetFilterConfig(fconfig);
                    // The remove-extremum mode is set to the difference-limit mode with a fixed
                    // 0.3 on every call, whatever the request asked for.
                    item.FuncMgr.GetProcessFunction<Obdalio.Business.ProcessFunctions.Filter>().SetRemoveExtremumMode(Obdalio.Business.ProcessFunctions.FilterRemoveExtremumMode.FilterRemoveExtremumMode_DiffLimit, 0.3);
                    ConfigHelper.ModuleConfigHelper.SaveFilterConfig(item);
                }
                // Success is reported once the item is found; the per-item saves do not affect the
                // reply.
                ret = true;
            }

            return new NngBooleanModel(ret);
        }
        /// <summary>
        /// Expects the unit id under the "Id" key of the parameters dictionary; a missing key, a
        /// non-integer string or a unit that cannot be cast to TemperatureUnit raises an exception
        /// and yields false.
        /// </summary>
        private static NngBooleanModel SetSystemTemperatureUnit(NngCommMsg msg)
        {
            try
            {
                NngSetupParameters parameters = msg.GetNngModel<NngSetupParameters>();
                PersonalizationConfig pconfig = UserConfigManager.GetPersonalizationConfig();
                pconfig.TUnit = (TemperatureUnit)Units.GetUnitById(int.Parse(parameters.Parameters["Id"]));
                UserConfigManager.SetPersonalizationConfig(pconfig);
            }
            catch (System.Exception)
            {
                return new NngBooleanModel(false);
            }
            return new NngBooleanModel(true);
        }
        /// <summary>
        /// Lists the temperature units offered for selection plus the currently configured one; any
        /// exception returns null instead of a partial list.
        /// </summary>
        private static NngUnits GetTUnits(NngCommMsg arg)
        {
            NngUnits units = new NngUnits();
            try
            {
                Obdalio.Core.TemperatureUnit[] collection = Obdalio.Core.TemperatureUnit.Collection;
                PersonalizationConfig config = UserConfigManager.GetPersonalizationConfig();
                foreach (Obdalio.Core.TemperatureUnit unit in collection)
                {
                    // Two unit ids are left out of the list.
                    if (unit.Id == 1003 || unit.Id == 999)
                    {
                        continue;
                    }
                    units.Units.Add(new NngUnit
                    {
                        Id = unit.Id,
                        Name = unit.Name,
                        Enable = true,
                        IsConfig = true
                    });
                }
                // SelectedUnitId comes from the stored configuration, so it can name a unit that
                // was filtered out above.
                units.SelectedUnitId = config.TUnit.Id;
            }
            catch
            {
                return null;
            }
            return units;
        }


        /// <summary>
        /// Returns false when the request cannot be decoded, the unit id does not resolve to a
        /// pressure unit, or anything throws; exceptions are swallowed.
        /// </summary>
        private static NngBooleanModel PrimaryUnitTransfer(NngCommMsg msg)
        {
            NngPrimaryRangeTransferInfo info = msg.GetNngModel<NngPrimaryRangeTransferInfo>();
            bool ret = false;
            if (info != null)
            {
                try
                {
                    // The `as` cast yields null for a unit that is not a PressureUnit, which skips
                    // the transfer.
                    PressureUnit targetUnit = Units.GetUnitById(info.UnitId) as PressureUnit;
                    // The module is looked up by the integer value of the requested module type
                    // before the unit check, so a lookup failure also lands in the catch.
                    var pm = ServiceManager.GetPressureModuleByModuleIndex((int)info.pMType);
                    if (targetUnit != null)
                    {
                        ret = Obdalio.Business.PressureModule.TelveriaPressureModulePrimaryRangeMap.PrimaryRangeTransfer(pm, targetUnit);
                    }
                }
                catch (System.Exception)
                {
                }
            }
            return new NngBooleanModel(ret);
        }

        /// <summary>
        /// Registers each request method name with its handler; a name must be registered here
        /// before RepService can route that request.
        /// </summary>
        private static void InitHandler_Personalization()
        {
            RepService.RegisterMessageHandler(MethodName.SysVolume_Get, GetVolumeInfo);
            RepService.RegisterMessageHandler(MethodName.SysVolume_Set, SetVolume);
            RepService.RegisterMessageHandler(MethodName.SetTouchToneEnable, SetTouchToneEnable);
            RepService.RegisterMessageHandler(MethodName.SetPromptToneEnable, SetPromptToneEnable);
            RepService.RegisterMessageHandler(MethodName.SetOverrangeToneEnable, SetOverrangeToneEnable);
            RepService.RegisterMessageHandler(MethodName.SetPressureSwitchToneEnable, SetPressureSwitchToneEnable);
            RepService.RegisterMessageHandler(MethodName.GetDateTimeFormat, GetDateTimeFormat);
            RepService.RegisterMessageHandler(MethodName.SetDateTimeFormat, SetDateTimeFormat);
            RepService.RegisterMessageHandler(MethodName.SetSystemDate, SetSystemDate);
            RepService.RegisterMessageHandler(MethodName.GetSystemDate, GetSystemDate);
            RepService.RegisterMessageHandler(MethodName.SetSystemTime, SetSystemTime);
            RepService.RegisterMessageHandler(MethodName.GetSystemTime, GetSystemTime);
            RepService.RegisterMessageHandler(MethodName.SetTimeZone, SetTimeZone);
            RepService.RegisterMessageHandler(MethodName.SysSettings_SetBrightness, SetSystemBright);
            RepService.RegisterMessageHandler(MethodName.SysSettings_GetBrightness, GetSystemBright);
            RepService.RegisterMessageHandler(MethodName.GetTheme, GetTheme);
            RepService.RegisterMessageHandler(MethodName.SetTheme, SetTheme);
            RepService.RegisterMessageHandler(MethodName.GetLanguage, GetLanguage);
            RepService.RegisterMessageHandler(MethodName.SetLanguage, SetLanguage);
            RepService.RegisterMessageHandler(MethodName.SysSettings_GetLanguages_All, GetLanguages);
            RepService.RegisterMessageHandler(MethodName.SysSettings_GetPressureUnit, GetAllPressureUnits);
            RepService.RegisterMessageHandler(MethodName.SysSettings_GetPressureUnit_Config, GetPressureUnitsConfig);
            RepService.RegisterMessageHandler(MethodName.SysSettings_SetPressureUnit_Config, SetPressureUnitsConfig);
            RepService.RegisterMessageHandler(MethodName.SysSettings_SetPressureUnit_Reset, RestPressureUnitsConfig);
            RepService.RegisterMessageHandler(MethodName.SysSettings_SetWarningWindowPromptsSetting_Enable, SetWarningWindowSetting);
            RepService.RegisterMessageHandler(MethodName.GetAutoRunRDPServer, GetAutoRunRDPServer);
            RepService.RegisterMessageHandler(MethodName.SetAutoRunRDPServer, SetAutoRunRDPServer);
        }
        private static NngBooleanModel GetAutoRunRDPServer(NngCommMsg msg)
        {
            PersonalizationConfig personalization = UserConfigManager.GetPersonalizationConfig();
            return new NngBooleanModel(personalization.AutoRunRDPServer);
        }
        /// <summary>
        /// Stores the flag in the personalization config and replies with a default-constructed
        /// model rather than echoing the stored value.
        /// </summary>
        private static NngBooleanModel SetAutoRunRDPServer(NngCommMsg msg)
        {
            NngBooleanModel model = msg.GetNngModel<NngBooleanModel>();
            PersonalizationConfig personalization = UserConfigManager.GetPersonalizationConfig();
            personalization.AutoRunRDPServer= model.BooleanValue;
            UserConfigManager.SetPersonalizationConfig(personalization);
            return new NngBooleanModel();
        }
        private static NngVolumeInfo GetVolumeInfo(NngCommMsg msg)
        {
            NngVolumeInfo ret = new NngVolumeInfo();
            PersonalizationConfig personalization = UserConfigManager.GetPersonalizationConfig();
            ret.Volume = personalization.VolumeValue;
            ret.TouchToneEnable = personalization.EnableTouchTone;
            ret.PromptToneEnable = personalization.EnablePromptTone;
            // The overrange tone flag is read from EnableAlarmTone, the same field
            // SetOverrangeToneEnable writes.
            ret.OverrangeToneEnable = personalization.EnableAlarmTone;
            ret.PressureSwitchToneEnable = personalization.EnablePressureSwitchTone;
            return ret;
        }

        /// <summary>
        /// The system volume is applied first; the config is written only when that call succeeds
        /// and the stored value differs, so an unchanged volume causes no write.
        /// </summary>
        private static NngBooleanModel SetVolume(NngCommMsg msg)
        {


            NngIntgerModel model = msg.GetNngModel<NngIntgerModel>();
            int volValue = model.IntgerValue;
            bool ret = ConfigHelper.PersonalizationConfigHelper.SetSystemVolume(volValue);
            if (ret)
            {
                PersonalizationConfig personalization = UserConfigManager.GetPersonalizationConfig();
                if (personalization.VolumeValue != model.IntgerValue)
                {
                    personalization.VolumeValue = model.IntgerValue;
                    UserConfigManager.SetPersonalizationConfig(personalization);
                }
            }
            return new NngBooleanModel() { BooleanValue =ret };
        }
        private static NngBooleanModel SetTouchToneEnable(NngCommMsg msg)
        {
            NngBooleanModel model = msg.GetNngModel<NngBooleanModel>();
            PersonalizationConfig personalization = UserConfigManager.GetPersonalizationConfig();
            personalization.EnableTouchTone = model.BooleanValue;
            UserConfigManager.SetPersonalizationConfig(personalization);
            return new NngBooleanModel(true);
        }
        /// <summary>
        /// Besides persisting the flag, this updates SoundManager.SwitchActionPromptEnable
        /// immediately; the touch and prompt tone setters change only the stored config.
        /// </summary>
        private static NngBooleanModel SetPressureSwitchToneEnable(NngCommMsg msg)
        {
            NngBooleanModel model = msg.GetNngModel<NngBooleanModel>();
            PersonalizationConfig personalization = UserConfigManager.GetPersonalizationConfig();
            personalization.EnablePressureSwitchTone = model.BooleanValue;
            SoundManager.SwitchActionPromptEnable = model.BooleanValue;
            UserConfigManager.SetPersonalizationConfig(personalization);
            return new NngBooleanModel(true);
        }
        private static NngBooleanModel SetPromptToneEnable(NngCommMsg msg)
        {
            NngBooleanModel model = msg.GetNngModel<NngBooleanModel>();
            PersonalizationConfig personalization = UserConfigManager.GetPersonalizationConfig();
            personalization.EnablePromptTone = model.BooleanValue;
            UserConfigManager.SetPersonalizationConfig(personalization);
            return new NngBooleanModel(true);
        }
        /// <summary>
        /// Persists the overrange alarm flag as EnableAlarmTone and mirrors it into
        /// SoundManager.OverRangeAlarmEnable at once; like the other tone setters it always replies
        /// true.
        /// </summary>
        private static NngBooleanModel SetOverrangeToneEnable(NngCommMsg msg)
        {
            NngBooleanModel model = msg.GetNngModel<NngBooleanModel>();
            PersonalizationConfig personalization = UserConfigManager.GetPersonalizationConfig();
            personalization.EnableAlarmTone = model.BooleanValue;
            SoundManager.OverRangeAlarmEnable = model.BooleanValue;
            UserConfigManager.SetPersonalizationConfig(personalization);
            return new NngBooleanModel(true);
        }
    }

}
