/*
 * Handles NNG measurement-setup requests: editing a custom pressure unit, reading and choosing the
 * rate unit, finding a pressure functional item by id across the current board's online modules,
 * and reading or writing module range settings. Each handler decodes its parameter model from the
 * message, reads or changes the user configuration or the module objects reached through
 * ServiceManager, and wraps the outcome in an NNG result model. GetNngMeasureSetupInfo is the
 * shared builder behind both the lookup-by-id path and the module-by-index path. It merges a
 * pressure range's unit, resolution and filter with the electrical digit settings. A custom unit
 * edit updates the config list, rebuilds the registered unit set, saves the config and only then
 * publishes the new list.
 */
using IXVOTRA.BLL.App;
using IXVOTRA.BLL.App.Steps;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.Diagnosis;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Module;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Obdalio.Business;
using Obdalio.Business.Config;
using Obdalio.Business.PressureModule;
using Obdalio.Core;
using static IXVOTRA.BLL.NngService.RepMgr;
using Message = Obdalio.Message;

namespace IXVOTRA.BLL.NngService
{
    partial class RepMgr
    {
        #region 压力单位

        /// <summary>
        /// Only replaces an existing custom unit; it never adds one. An unknown id and a name held
        /// by any other unit in ServiceManager.GetAllPUnitCollection return distinct result codes.
        /// Any exception during the update returns a plain false with no code.
        /// </summary>
        private static NngResultModel SetCustomPressureUnit(Message.NNG.CommMsg.NngCommMsg msg)
        {
            try
            {
                var para = msg.GetNngModel<NngCustomPressureUnit>();

                var config = UserConfigManager.GetCustomPressureUnitConfig();

                // 检查是否存在
                var index = config.CustomUnits.FindIndex(o => o.Id == para.Id);
                // FindIndex yields -1 when no custom unit has the requested id.
                if (index == -1)
                    return new NngResultModel(false, Common.Enum.APIResultCode.PRESSURE_UNIT_NOT_EXISTS);
                // 检查是有重复的名称
                if (ServiceManager.GetAllPUnitCollection().FirstOrDefault(o => o.Id != para.Id && o.Name == para.Name) != null)
                    return new NngResultModel(false, Common.Enum.APIResultCode.PRESSURE_UNIT_NAME_CONFLICT);

                // Id is narrowed to short, and RefId is resolved through Units.GetUnitById and
                // cast to PressureUnit. A non-null unit of another kind therefore throws
                // InvalidCastException, which the catch turns into false.
                var unit = new IXVOTRA.ConfigCenter.Config.CustomPressureUnit(
                    (short)para.Id, para.Name, (Obdalio.Core.PressureUnit)Obdalio.Core.Units.GetUnitById(para.RefId),  para.Factor, para.RefFactor);

                // The stored config keeps Factor and RefFactor as separate values; they are
                // combined only when the unit is registered below.
                config.CustomUnits[index] = unit;

                // The registered custom units are cleared and rebuilt from the whole config list,
                // so the registry matches the config, including the edited entry.
                Obdalio.Core.PressureUnit.RemoveCustomUnits();
                // 更新进去
                var coll = new List<Obdalio.Core.PressureUnit>();
                foreach (var item in config.CustomUnits)
                {
                    // The registered conversion factor is the ratio Factor / RefFactor against
                    // RefUnit. For example, Factor 1000 with RefFactor 1 gives 1000, and Factor 1
                    // with RefFactor 1000 gives 0.001.
                    var compItem = new Obdalio.Core.PressureUnit(item.Id, item.Name, item.RefUnit, item.Factor/ item.RefFactor);
                    compItem.IsCustomized = true;
                    coll.Add(compItem);
                }
                Obdalio.Core.PressureUnit.RegisterCustomUnits(coll.ToArray<Obdalio.Core.PressureUnit>());


                // The config is persisted after registration, so a throw while building or
                // registering units leaves the saved config untouched.
                UserConfigManager.SetCustomPressureUnitConfig(config);

                // 发送压力自定义单位发生了变化
                var model = GetCustomPressureUnitList(null);
                // The published list is built only after the registry and the config have both
                // been updated.
                SystemPubService.PressureCustomUnitChanged(model);
            }
            catch (Exception)
            {
                return new NngResultModel(false);
            }
            return new NngResultModel(true);
        }
        #endregion

        #region 液位/流量/泵速单位

        /// <summary>
        /// Lists every unit in RateUnit.Collection as enabled and configurable, and marks the one
        /// stored in the personalization config as selected. Any exception, such as a null RUnit in
        /// that config, returns null instead of a partial list.
        /// </summary>
        private static NngUnits GetRateUnits(Message.NNG.CommMsg.NngCommMsg msg)
        {
            var units = new NngUnits();

            try
            {
                var rateUnit = Obdalio.Core.RateUnit.Collection;
                var pconfig = UserConfigManager.GetPersonalizationConfig();
                foreach (var item in rateUnit)
                {
                    units.Units.Add(new NngUnit
                    {
                        Id = item.Id,
                        Name = item.Name,
                        Enable = true,
                        IsConfig = true,
                    });
                }
                units.SelectedUnitId = pconfig.RUnit.Id;
            }
            catch
            {
                return null;
            }

            return units;
        }
        /// <summary>
        /// Expects the unit id as text under the "Id" key of the parameter dictionary. A missing
        /// key, non-numeric text or a unit that is not a RateUnit throws, which returns false
        /// before anything is saved.
        /// </summary>
        private static NngBooleanModel SetRateUnit(Message.NNG.CommMsg.NngCommMsg msg)
        {
            try
            {
                var para = msg.GetNngModel<NngSetupParameters>();


                var pconfig = UserConfigManager.GetPersonalizationConfig();
                pconfig.RUnit = (Obdalio.Core.RateUnit)Obdalio.Core.Units.GetUnitById(int.Parse(para.Parameters["Id"]));
                UserConfigManager.SetPersonalizationConfig(pconfig);
            }
            catch (Exception)
            {
                return new NngBooleanModel(false);
            }

            return new NngBooleanModel(true);
        }

        #endregion

        #region 模块

        /// <summary>
        /// 通过PressureFunctionalItem的ID获取
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private static Obdalio.Business.Pressure.PressureFunctionalItem GetPressureFunctionalItemById(string id)
        {
            // Returns the first match in a fixed module order. On a liquid board the order is
            // IPMH, the first external module, then the ATM reference module. On a gas board it is
            // IPMH, IPML, the first external module, then the ATM reference module. Offline
            // modules are skipped. The id must equal Id.ToString() exactly. The result is null
            // when nothing matches or the board is neither type.
            Obdalio.Business.Pressure.PressureFunctionalItem pfunctionalitem = null;

            if (ServiceManager.Controller.Board is LiquidControlBoard)
            {
                var board = ServiceManager.Controller.Board as LiquidControlBoard;
                if (board.IPMH.IsOnline)
                {
                    // The item collection is copied to an array before the search, and only
                    // ExternalModules[0] is consulted in the external-module branches.
                    pfunctionalitem = board.IPMH.Channel.PressureFunctionalItems.ToArray<Obdalio.Business.Pressure.PressureFunctionalItem>().FirstOrDefault(o => o.Id.ToString() == id);
                    if (pfunctionalitem != null)
                        return pfunctionalitem;
                }
                if (board.IsExternalModuleOnline)
                {
                    pfunctionalitem = board.ExternalModules[0].Channel.PressureFunctionalItems.ToArray<Obdalio.Business.Pressure.PressureFunctionalItem>().FirstOrDefault(o => o.Id.ToString() == id);
                    if (pfunctionalitem != null)
                        return pfunctionalitem;
                }
                if (board.ATMRefModule.IsOnline)
                {
                    pfunctionalitem = board.ATMRefModule.Channel.PressureFunctionalItems.ToArray<Obdalio.Business.Pressure.PressureFunctionalItem>().FirstOrDefault(o => o.Id.ToString() == id);
                    if (pfunctionalitem != null)
                        return pfunctionalitem;
                }
            }
            else if (ServiceManager.Controller.Board is GasControlBoard)
            {

                var board = ServiceManager.Controller.Board as GasControlBoard;
                if (board.IPMH.IsOnline)
                {
                    pfunctionalitem = board.IPMH.Channel.PressureFunctionalItems.ToArray<Obdalio.Business.Pressure.PressureFunctionalItem>().FirstOrDefault(o => o.Id.ToString() == id);
                    if (pfunctionalitem != null)
                        return pfunctionalitem;
                }
                if (board.IPML.IsOnline)
                {
                    pfunctionalitem = board.IPML.Channel.PressureFunctionalItems.ToArray<Obdalio.Business.Pressure.PressureFunctionalItem>().FirstOrDefault(o => o.Id.ToString() == id);
                    if (pfunctionalitem != null)
                        return pfunctionalitem;
                }
                if (board.IsExternalModuleOnline)
                {
                    pfunctionalitem = board.ExternalModules[0].Channel.PressureFunctionalItems.ToArray<Obdalio.Business.Pressure.PressureFunctionalItem>().FirstOrDefault(o => o.Id.ToString() == id);
                    if (pfunctionalitem != null)
                        return pfunctionalitem;
                }
                if (board.ATMRefModule.IsOnline)
                {
                    pfunctionalitem = board.ATMRefModule.Channel.PressureFunctionalItems.ToArray<Obdalio.Business.Pressure.PressureFunctionalItem>().FirstOrDefault(o => o.Id.ToString() == id);
                    if (pfunctionalitem != null)
                        return pfunctionalitem;
                }
            }
            return pfunctionalitem;
        }

        /// <summary>
        /// The message's string value is used as the range id. When no item matches, the builder
        /// receives null and may still return electrical-only info, or null.
        /// </summary>
        private static NngMeasureSetupInfo GetMeasureSetupInfo(Message.NNG.CommMsg.NngCommMsg msg)
        {
            var para = msg.GetNngModel<NngStringModel>();
            var pfunctionalItem = GetPressureFunctionalItemById(para.StringValue);

            return GetNngMeasureSetupInfo(pfunctionalItem);
        }

        /// <summary>
        /// An unknown module index yields an empty NngModuleInfo rather than null. Otherwise the
        /// module is described through its currently selected functional item.
        /// </summary>
        private static NngModuleInfo GetModuleInfoByIndex(Message.NNG.CommMsg.NngCommMsg msg)
        {
            var para = msg.GetNngModel<NngIntgerModel>();


            var moduleInfo = new NngModuleInfo();

            var pModule = ServiceManager.GetPressureModuleByModuleIndex(para.IntgerValue);




            if (pModule != null)
            {
                // The selected item supplies the pressure type, stability, reference PV and
                // measure setup. The range fields below come from the channel's UnionRange
                // instead.
                var selctedpfitem = pModule.Channel.SelectedPressureFunctionalItem;

                moduleInfo.PressureType = selctedpfitem.PType;
                moduleInfo.IsOnline = pModule.IsOnline;
                moduleInfo.SN = pModule.SN;
                moduleInfo.Version = pModule.SWVersion.Text;
                moduleInfo.IsMultirange = pModule.Channel.IsMultirange;
                moduleInfo.IsStabled = selctedpfitem.IsStabled;
                moduleInfo.PressurValue = selctedpfitem.VarMgr.Ref.PV.Value;
                moduleInfo.PressurValueText = selctedpfitem.VarMgr.Ref.PV.ValueText;

                moduleInfo.MeasureSetupInfo = GetNngMeasureSetupInfo(selctedpfitem);

                moduleInfo.RangeText = pModule.Channel.UnionRange.RangeText;
                moduleInfo.URV = pModule.Channel.UnionRange.URV;
                moduleInfo.LRV = pModule.Channel.UnionRange.LRV;
                moduleInfo.PUnitId= pModule.Channel.UnionRange.Unit.Id;

                // Auto-range items are left out, so Ranges lists only the fixed ranges, each with
                // its accuracy as text.
                foreach (var pitem in pModule.Channel.PressureFunctionalItems.Where(o => !(o is Obdalio.Business.Pressure.PressureFunctionalItem_AutoRange)))
                {
                    moduleInfo.Ranges.Add(new NngModuleRange
                    {
                        RangeText = pitem.RangeText,
                        Accuracy = pitem.InnerRange.Accuracy.ToString()
                    });
                }
            }


            return moduleInfo;
        }

        /// <summary>
        /// A RangeSelectLogicalId of -1 keeps the current selection. Any other value picks the
        /// first functional item with that LogicalId. When that item is missing or is not a
        /// pressure item, nothing is changed but true is still returned. False means only that no
        /// module exists at the index.
        /// </summary>
        private static NngBooleanModel SetModuleInfoByIndex(Message.NNG.CommMsg.NngCommMsg msg)
        {
            var moduleInfo = msg.GetNngModel<NngModuleInfo>();

            var pModule = ServiceManager.GetPressureModuleByModuleIndex(moduleInfo.ModuleIndex);
            if (pModule != null)
            {

                var pfitem = moduleInfo.RangeSelectLogicalId == -1 ? pModule.Channel.SelectedPressureFunctionalItem :
                    pModule.Channel.FunctionalItems.FirstOrDefault(o => o.LogicalId == moduleInfo.RangeSelectLogicalId) as Obdalio.Business.Pressure.PressureFunctionalItem;
                if (pfitem != null)
                {

                    // The item is made the channel's active item before its unit, parameters and
                    // filter are changed.
                    pModule.Channel.SetFunctionalItem(pfitem);


                    SetRangeUnit(pfitem,
                        moduleInfo.MeasureSetupInfo.UnitId);

                    Obdalio.Core.PressureType ptype = moduleInfo.PressureType;
                    // The unit argument is the item's PUnit read after SetRangeUnit, so it is
                    // whatever unit that call left in place, not the requested id.
                    pfitem.SetParameters(ptype, pfitem.PUnit,
                        moduleInfo.MeasureSetupInfo.Resolution);

                    // Read-modify-write: the current filter config is fetched, its four fields are
                    // overwritten, and it is stored back. The filter type is converted by numeric
                    // cast between the two enums, whereas GetNngMeasureSetupInfo maps it by name.
                    var filterconfig = pfitem.FuncMgr.configHelper.GetFilterConfig();
                    filterconfig.Enable = moduleInfo.MeasureSetupInfo.Filter.Enabled;
                    filterconfig.FilterType = (Obdalio.Business.ProcessFunctions.FilterType)moduleInfo.MeasureSetupInfo.Filter.FilterType;
                    filterconfig.FirstOrderFilterFactor = moduleInfo.MeasureSetupInfo.Filter.FirstOrderFilterFactor;
                    filterconfig.FilterTimeSeconds = moduleInfo.MeasureSetupInfo.Filter.FilterTime;


                    pfitem.FuncMgr.configHelper.SetFilterConfig(filterconfig);
                }

                return new NngBooleanModel(true);
            }
            return new NngBooleanModel(false);
        }

        private static bool SetNngMeasureSetupInfo(Obdalio.Business.Pressure.PressureFunctionalItem pfunctionalItem, NngMeasureSetupInfo setupInfo)
        {
            return false;
        }

        /// <summary>
        /// Builds up to two sections. The pressure section is filled only when the item is non-null
        /// and GetBoardMeasureSetupInfoModules returns a non-empty list. The electrical section is
        /// added whenever the electrical manager reports any electricals. The result is null when
        /// neither applies.
        /// </summary>
        private static NngMeasureSetupInfo GetNngMeasureSetupInfo(Obdalio.Business.Pressure.PressureFunctionalItem pfunctionalItem)
        {
            NngMeasureSetupInfo nngMeasureSetupInfo = null;
            var modules = GetBoardMeasureSetupInfoModules(pfunctionalItem);

            if (pfunctionalItem != null && modules != null && modules.Count > 0)
            {
                nngMeasureSetupInfo = new NngMeasureSetupInfo();
                nngMeasureSetupInfo.Modules = modules;

                var cuttrentUnit = pfunctionalItem.PUnit;
                // An absolute pressure shown in a differential-type unit gets ".a" appended, so a
                // unit named "bar" becomes "bar.a". Every other combination keeps the plain unit
                // name.
                var unit = (pfunctionalItem.PType == PressureType.Absolute && cuttrentUnit.PUnitType == PressureUnitType.Differential) ? string.Format("{0}.a", cuttrentUnit.Name) : cuttrentUnit.Name;
                nngMeasureSetupInfo.PType = pfunctionalItem.PType;
                nngMeasureSetupInfo.UnitId = cuttrentUnit.Id;
                nngMeasureSetupInfo.UnitText = unit;
                nngMeasureSetupInfo.Resolution = pfunctionalItem.Digits;
                nngMeasureSetupInfo.RangeText = pfunctionalItem.RangeText;
                nngMeasureSetupInfo.Decimals = pfunctionalItem.Decimals;
                nngMeasureSetupInfo.RangeId = pfunctionalItem.Id.ToString();

                var filter = new NngFilter();
                var fconfig = pfunctionalItem.FuncMgr.configHelper.GetFilterConfig();
                filter.RangeId = pfunctionalItem.Id.ToString();
                filter.Enabled = fconfig.Enable;
                // Any filter type other than FirstOrder is reported as RUNNINGAVG.
                filter.FilterType = fconfig.FilterType == Obdalio.Business.ProcessFunctions.FilterType.FirstOrder ? NngFilterType.FIRSTORDER : NngFilterType.RUNNINGAVG;
                filter.FirstOrderFilterFactor = fconfig.FirstOrderFilterFactor;
                filter.FilterTime = fconfig.FilterTimeSeconds;

                nngMeasureSetupInfo.Filter = filter;

                // The as-cast passes null when the channel's module is not a
                // TelveriaPressureModule.
                nngMeasureSetupInfo.BoardPMType = ServiceManager.GetBoardPMTypeByPM(pfunctionalItem.Channel.Module as TelveriaPressureModule);
            }


            var electricals = Electrical.ElectricalManager.Instance.GetElectricals();
            if(electricals!=null && electricals.Count>0)
            {
                // An empty model is created here so the electrical settings can be returned even
                // when no pressure range was found.
                if (nngMeasureSetupInfo == null) nngMeasureSetupInfo=new NngMeasureSetupInfo();   
                
                var cconfig = UserConfigManager.GetElectricalConfig();
                var nngElectricalMeasureSetupInfo = new NngElectricalMeasureSetupInfo();
                nngElectricalMeasureSetupInfo.CategorySetupInfoList = new List<NnsgElectricalMeasureCategorySetupInfo>();
                // Each of the three categories offers 5 to 8 digits. The mA category's current
                // value is read from the Digitals_22mA field, the 10 V category from Digitals_10V,
                // and the 1 V category from Digitals_1V.
                nngElectricalMeasureSetupInfo.CategorySetupInfoList.Add(new NnsgElectricalMeasureCategorySetupInfo()
                {
                    Category = Common.Enum.ElectricalCategory.mA,
                    DigtalsList = new List<int> { 5, 6, 7, 8 },
                    CurrentDigitals = cconfig.Digitals_22mA
                });
                nngElectricalMeasureSetupInfo.CategorySetupInfoList.Add(new NnsgElectricalMeasureCategorySetupInfo()
                {
                    Category = Common.Enum.ElectricalCategory.V_10V,
                    DigtalsList = new List<int> { 5, 6, 7, 8 },
                    CurrentDigitals = cconfig.Digitals_10V
                });
                nngElectricalMeasureSetupInfo.CategorySetupInfoList.Add(new NnsgElectricalMeasureCategorySetupInfo()
                {
                    Category = Common.Enum.ElectricalCategory.V_1V,
                    DigtalsList = new List<int> { 5, 6, 7, 8 },
                    CurrentDigitals = cconfig.Digitals_1V
                });
                
                nngMeasureSetupInfo.ElectricalMeasureSetupInfo = nngElectricalMeasureSetupInfo;
            }    
                
            return nngMeasureSetupInfo;
        }


        #endregion
    }
}
