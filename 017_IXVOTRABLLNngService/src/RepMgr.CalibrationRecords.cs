/*
 * Answers the calibration requests of the NNG service screen. Each private static handler unpacks
 * a typed model from an NngCommMsg with GetNngModel, finds a pressure module through
 * ServiceManager.GetPressureModuleByModuleIndex or the board singletons, and returns an NNG result
 * model. Record handlers map between NNG calibration records and the DataCenter records that
 * DataManager reads and saves, while module handlers pass zero, reset, restore, state and date
 * requests to the module's PMCommands. Ranges and points are converted with UnitConvert, and raw
 * calibration data arrives in kPa and is shown in the channel unit. CheckAutoCalibratioAccuracy
 * reuses ReadModuleCalPointList, and ReadCalPointList reuses GetCalState, on the same message, so
 * those messages must carry an NngCalModule that suits both handlers.
 */
namespace IXVOTRA.BLL.NngService
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using IXVOTRA.BLL.Controller;
    using IXVOTRA.BLL.Controller.Board;
    using IXVOTRA.BLL.Controller.Liquid.Board;
    using IXVOTRA.Common.Enum;
    using IXVOTRA.DataCenter;
    using IXVOTRA.NngComm.BusinessModel;
    using IXVOTRA.NngComm.BusinessModel.Module;
    using Obdalio.Business;
    using Obdalio.Business.Pressure;
    using Obdalio.Business.PressureModule;
    using Obdalio.Core;
    using Obdalio.DotNetEx;
    using Obdalio.Log;
    using Obdalio.Message.NNG.CommMsg;

    /// <summary>
    /// NNG仓储管理
    /// </summary>
    partial class RepMgr
    {
       
        #region 实现nng服务管理界面的功能：
        
        /// <summary>
        /// 获取校准记录
        /// </summary>
        /// <param name="arg">Nng传入参数</param>
        /// <returns>
        /// 结果 / 校准记录
        /// </returns>
        private static NngCalibrationRecords ReadCalibrationRecords(NngCommMsg arg)
        {
            // The request's Value and IsMfr go straight to DataManager as the selector for which
            // stored records are read.
            var datamodel = arg.GetNngModel<NngCalibrationRecordType>();
            var records = DataManager.GetCalibrationRecords(datamodel.Value,datamodel.IsMfr);
            var nngRecords = new NngCalibrationRecords();
            // When DataManager returns null, the reply is still a new NngCalibrationRecords, just
            // with no entries, so the caller never receives null.
            if (records != null)
            {
                foreach (var item in records)
                {
                    var rec = new NngCalibrationRecord();
                    rec.ID = item.ID;
                    // The stored Range travels as Name in the NNG model; SaveCalibrationRecord
                    // maps Name back to Range, so both mappings must change together.
                    rec.Name = item.Range;
                    rec.CalibrationDate = item.CalibrationTime;
                    // Each indicating/standard pair is copied into a new NNG value object in the
                    // stored order, so points keep their pairing and sequence.
                    foreach (var calValue in item.CalibrationValues)
                    {
                        rec.CalibrationValues.Add(new NngCalibrationValues()
                        {
                             IndicatingValues=calValue.IndicatingValues,
                             StandardValues=calValue.StandardValues
                        });
                    }
                    nngRecords.CalRecords.Add(rec);
                }
            }
            return nngRecords;
        }

        /// <summary>
        /// 存储校准记录
        /// </summary>
        /// <param name="arg">Nng传入参数</param>
        /// <returns>
        /// 结果
        /// </returns>
        private static NngBooleanModel SaveCalibrationRecord(NngCommMsg arg)
        {
            // The NNG record is mapped field by field onto a DataCenter record, the reverse of the
            // mapping in ReadCalibrationRecords.
            var datamodel = arg.GetNngModel<NngCalibrationRecord>();
            
            // A message without a record model gets false and nothing is written.
            if (datamodel != null)
            {
              IXVOTRA.DataCenter.Data.CalibrationRecord.CalibrationRecord calibrationRecord =  new IXVOTRA.DataCenter.Data.CalibrationRecord.CalibrationRecord();
              calibrationRecord.ID = datamodel.ID;
              calibrationRecord.CalibrationTime = datamodel.CalibrationDate;
              calibrationRecord.Range=datamodel.Name;
              // RecordType supplies both the stored type (Value) and the IsMfr flag passed to the
              // save call, the same pair ReadCalibrationRecords uses to select records.
              calibrationRecord.type = datamodel.RecordType.Value;
              foreach (var calValue in datamodel.CalibrationValues)
              {
                  calibrationRecord.CalibrationValues.Add(
                      new IXVOTRA.DataCenter.Data.CalibrationRecord.CalibrationValue()
                      {
                           IndicatingValues=calValue.IndicatingValues,
                           StandardValues= calValue.StandardValues
                      });
              }
              // The reply does not depend on any value from this call: it is true whenever the
              // save returns without throwing.
              DataManager.SaveCalibrationRecord(calibrationRecord, datamodel.RecordType.IsMfr);
              return new NngBooleanModel(true);
            }
            else
                return new NngBooleanModel(false);
            
        }

        /// <summary>
        /// 刷新校准值（校准工具专参）
        /// </summary>
        /// <param name="msg">NNG传入参数</param>
        /// <returns>
        /// PMs
        /// </returns>
        private static NngCalibrationPMs GetCalibrationPMs(NngCommMsg msg)
        {
            // Modules are added in a fixed order: board pressure modules, then the first external
            // module, then the atmospheric reference module and possibly its inner partner; only
            // modules that pass their online check are added, so an empty list means none was
            // online.
            NngCalibrationPMs pms = new NngCalibrationPMs();
            // A liquid control board offers only its IPMH here; any other board is treated as the
            // gas board, whose IPMH and IPML are checked separately.
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                if (LiquidControlBoard.Instance.IPMH.IsOnline)
                {
                    var pm = LiquidControlBoard.Instance.IPMH;
                    pms.Modules.Add(GetCalibrationPM(pm, BoardPMType.IPMH));
                }
            }
            else
            {
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH.IsOnline)
                {
                    var pm = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH;
                    pms.Modules.Add(GetCalibrationPM(pm, BoardPMType.IPMH));
                }

                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPML.IsOnline)
                {
                    var pm = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPML;
                    pms.Modules.Add(GetCalibrationPM(pm, BoardPMType.IPML));
                }
            }

            // Only the first external module is offered, tagged Extern; the null and count checks
            // keep index 0 from throwing when no external module is attached.
            if (ServiceManager.Controller.Board.ExternalModules != null && ServiceManager.Controller.Board.ExternalModules.Count > 0 && ServiceManager.Controller.Board.ExternalModules[0].IsOnline)
            {
                var pm = ServiceManager.Controller.Board.ExternalModules[0];
                pms.Modules.Add(GetCalibrationPM(pm, BoardPMType.Extern));
            }

            //还要添加ATM模块
            var productConfig = IXVOTRA.ConfigCenter.MfrConfigManager.GetProductFeatureConfig();
            // The reference module is tagged ATMRefInner or ATMRefOuter by its IsInnerModule flag.
            if (ServiceManager.Controller.Board.ATMRefModule.IsOnline)
            {
                var pm = ServiceManager.Controller.Board.ATMRefModule;
                pms.Modules.Add(GetCalibrationPM(pm, (pm.IsInnerModule ? BoardPMType.ATMRefInner : BoardPMType.ATMRefOuter)));

                // When the reference module is outer and the board category is GasPreassure or CP,
                // the gas board's InnerBPM is listed as well, tagged ATMRefInner, so such boards
                // report two reference entries.
                if (!pm.IsInnerModule && (ServiceManager.Controller.Board.Feature.BoardCategory == ControlBoardCategory.GasPreassure || ServiceManager.Controller.Board.Feature.BoardCategory == ControlBoardCategory.CP))
                {
                    var innerPm = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.InnerBPM;
                    pms.Modules.Add(GetCalibrationPM(innerPm, BoardPMType.ATMRefInner));
                }
            }

            return pms;
        }

        /// <summary>
        /// 检查自动校准精度
        /// </summary>
        /// <param name="msg">Nng传入参数</param>
        /// <returns>
        /// 检查结果
        /// </returns>
        private static NngBooleanModel CheckAutoCalibratioAccuracy(NngCommMsg msg)
        {
            // The module under test is always the first external module; when none is attached or
            // online the check answers false before reading the message.
            TelveriaPressureModule detectModule = null;
            if (ServiceManager.Controller.Board.ExternalModules != null && ServiceManager.Controller.Board.ExternalModules.Count > 0 && ServiceManager.Controller.Board.ExternalModules[0].IsOnline)
            {
                detectModule = ServiceManager.Controller.Board.ExternalModules[0];
            }
            else
                return new NngBooleanModel(false);

            bool retvalue = false;

            NngCalModule data = msg.GetNngModel<NngCalModule>();
            // selectedPM is the module named by ModuleIndex; the accuracy of its selected range
            // sets the tolerance the external module must meet at each point.
            TelveriaPressureModule selectedPM = ServiceManager.GetPressureModuleByModuleIndex(data.ModuleIndex);
            
            TAccuracy refAccuracy = selectedPM.Channel.SelectedFunctionalItem.Range.Accuracy;

            // The points come from ReadModuleCalPointList on the same message, as text in the
            // selected module's channel unit; if that read failed or found no points, no
            // functional item can pass.
            NngModuleCalPointList pointList = ReadModuleCalPointList(msg);

            // External functional items are tried in their stored order; the first one that covers
            // selectedPM's range and meets the tolerance at every parsed point is taken, and the
            // loop stops there.
            foreach (IFunctionalItem functionalitem in detectModule.Channel.FunctionalItems)
            {
                TAccuracy measuringAccuracy = functionalitem.Range.Accuracy;
                // retvalue is set true for each covering candidate and stays true only if no
                // parsed point fails; point strings that do not parse are skipped rather than
                // counted as failures.
                if (CheckRange(functionalitem, selectedPM) && pointList.IsOK && pointList.PointList.Count > 0)
                {
                    retvalue = true;
                    for (int i = 0; i < pointList.PointList.Count; i++)
                    {
                        double stdPoint;
                        if (double.TryParse(pointList.PointList[i], out stdPoint))
                        {
                            // Example: at a point of 100, if the external item's absolute error is
                            // 0.02 and the reference error, converted into the external item's
                            // unit, is 0.05, the point passes since 0.02 <= 0.05; a reference
                            // error of 0.01 would reject the item.
                            double measuringDefault = measuringAccuracy.GetAccuracyAbsValue(functionalitem.Range, stdPoint);
                            double refDefault = refAccuracy.GetAccuracyAbsValue(selectedPM.Channel.Range, stdPoint);
                            // Only the reference tolerance is converted, so the comparison below
                            // is made in the external item's unit.
                            refDefault= UnitConvert(refDefault, selectedPM.Channel.Range.Unit, functionalitem.Range.Unit);
                            if (measuringDefault != double.NaN && refDefault != double.NaN && measuringDefault <= refDefault)
                            {
                                continue;
                            }

                            retvalue = false;
                            break;
                        }
                    }

                    if (retvalue)
                    {
                        // The accepted item becomes the external channel's functional item and
                        // auto range is switched on, so a passing check also changes the external
                        // module's state.
                        detectModule.Channel.SetFunctionalItem(functionalitem);
                        detectModule.Channel.SetIsAutoRangeEnabled(true);
                        break;
                    }
                }
            }
            // False when no item qualified, when the point list failed or was empty, or when no
            // covering item was found.
            return new NngBooleanModel(retvalue);
        }

        /// <summary>
        /// Returns true when detectPM's union range, converted into the standard item's unit, lies
        /// inside that item's LRV..URV with both ends included. Example: a 0..700 kPa range becomes
        /// 0..7 bar; against an item of -1..10 bar the result is true, against 0..6 bar it is false
        /// because 7 &gt; 6.
        /// </summary>
        private static bool CheckRange(IFunctionalItem standFunItem, TelveriaPressureModule detectPM)
        {
            var detectBasicUnit = detectPM.Channel.UnionRange.Unit;
            var standardUnit = standFunItem.Range.Unit;
            double detectLRV = UnitConvert(detectPM.Channel.UnionRange.LRV, detectBasicUnit, standardUnit);
            double detectURV = UnitConvert(detectPM.Channel.UnionRange.URV, detectBasicUnit, standardUnit);
            if (detectLRV >= standFunItem.Range.LRV && detectURV <= standFunItem.Range.URV)
                return true;
            return false;
        }

        /// <summary>
        /// 获取PM信息
        /// </summary>
        /// <param name="pm">PM</param>
        /// <param name="pMType">PM类型</param>
        /// <returns>
        /// PM信息
        /// </returns>
        private static NngCalibrationPM GetCalibrationPM(TelveriaPressureModule pm, BoardPMType pMType)
        {
            // The selected functional item's unit pUnit is the display unit for every value in the
            // reply, including each range entry below.
            var fItem = pm.Channel.SelectedPressureFunctionalItem;
            var innerPType = pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType;
            var pUnit = fItem.PUnit;
            // Appends ".a" to a gauge-type unit name when the selected inner range measures
            // absolute pressure, so a unit named kPa would show as kPa.a; ReadCalPointList and
            // ReadModuleCalPointList build their unit text by the same rule.
            string pUnitStrText = innerPType == PressureType.Absolute && pUnit.PUnitType == PressureUnitType.Gauge ? $"{pUnit.Name}.a" : pUnit.Name;
            // ModuleIndex is the numeric value of pMType, and Lrv and Urv are the channel's union
            // range converted into pUnit and rounded to two decimals.
            NngCalibrationPM p = new NngCalibrationPM()
            {
                PMType = pMType,
                ModuleIndex = (int)pMType,
                Id = pm.Id,
                UnitText = pUnitStrText,
                UnitID = pUnit.Id,
                Lrv = Math.Round(UnitConvert(pm.Channel.UnionRange.LRV,pm.Channel.UnionRange.Unit,pUnit),2),
                Urv = Math.Round(UnitConvert(pm.Channel.UnionRange.URV, pm.Channel.UnionRange.Unit, pUnit), 2),
                InnerPType = pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType,
                IsMultiRange = pm.Channel.IsMultirange,
                IsInnerModule = pm.IsInnerModule,
                Accuracy = pm.Channel.UnionRange.Accuracy.ToString(),
            };
            // builder collects the range texts joined by the "、" separator for InnerRangText.
            StringBuilder builder = new StringBuilder();

            // Each pressure functional item becomes one range entry with its inner limits
            // converted into pUnit; the text rounds those limits to seven decimals before
            // formatting them with the inner range's digit count.
            foreach (var Range in pm.Channel.PressureFunctionalItems)
            {
                int digits = Range.InnerRange.Digits;
                var itemUnit = Range.InnerRange.PUnit;
                double lrv = UnitConvert(Range.InnerRange.LRV, itemUnit, pUnit);
                double urv = UnitConvert(Range.InnerRange.URV, itemUnit, pUnit);             
                string RangeText = XConvert.ToRangeString(Math.Round(lrv, 7), Math.Round(urv, 7), digits) + " " + pUnitStrText;
                // Every text is prefixed with the separator and the leading one is removed after
                // the loop, so ranges A and B give "A、B".
                builder.Append("、").Append(RangeText);
                var pMRange = new NngCalibrationPMRange();
                pMRange.LRV = lrv;
                pMRange.URV = urv;
                pMRange.RangeText = RangeText;
                pMRange.PType = Range.InnerRange.PType;
                // Digits here comes from the functional item itself, while the range text above
                // was formatted with InnerRange.Digits.
                pMRange.Digits = Range.Digits;
                pMRange.PUnitId = pUnit.Id;
                // A null inner accuracy is sent as an empty string.
                pMRange.Accuracy = Range.InnerRange.Accuracy?.ToString() ?? string.Empty;
                pMRange.LogicalId = Range.LogicalId;
                p.Ranges.Add(pMRange);
            }

            // Only strips the first separator when there is one; Remove(0, 1) on an empty builder
            // would throw when the module has no pressure functional items.
            if (builder.Length > 0)
                builder.Remove(0, 1);
            p.InnerRangText = builder.ToString();

            return p;
        }

        /// <summary>
        /// 设置模块的零位
        /// </summary>
        /// <param name="msg">Nng发送参数</param>
        /// <returns>
        /// 设置结果
        /// </returns>
        private static NngBooleanModel SetZeroByModule(NngCommMsg msg)
        {
            NngIntgerModel intgerModel = msg.GetNngModel<NngIntgerModel>();
            // An index that maps to no module leaves currentPM null and the reply false.
            var currentPM = ServiceManager.GetPressureModuleByModuleIndex(intgerModel.IntgerValue);
            bool isOK = false;
            if (currentPM != null)
            {
                // The controlling module is zeroed through the controller's Zero, the gas board's
                // first external module through SetGasExtPMZero, and any other module through its
                // own PMCommands.Zero.
                if (currentPM==ServiceManager.Controller.Board.ControllingModule)
                {
                    isOK = ServiceManager.Controller.Zero();
                }
                else if (!ServiceManager.Controller.Board.IsLiquidControl&& currentPM== IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.ExternalModules?[0])
                {
                    isOK = SetGasExtPMZero();
                }
                else
                {
                    isOK = currentPM.PMCommands.Zero();
                }
            }
            else
                isOK = false;

            return  new NngBooleanModel(isOK);
        }

        /// <summary>
        /// Clears the zero of the module named by the integer model through PMCommands.ResetZero;
        /// an unknown index answers false.
        /// </summary>
        private static NngBooleanModel ResetZero(NngCommMsg msg)
        {
            //清零
            NngIntgerModel intgerModel = msg.GetNngModel<NngIntgerModel>();
            var currentPM = ServiceManager.GetPressureModuleByModuleIndex(intgerModel.IntgerValue);
            bool isOK = false;
            if (currentPM != null)
                isOK = currentPM.PMCommands.ResetZero();
            else
                isOK = false;
            return new NngBooleanModel(isOK);
        }

        /// <summary>
        /// Restores the calibration of the requested Role on the module named by ModuleIndex; an
        /// unknown index answers false.
        /// </summary>
        private static NngBooleanModel Restore(NngCommMsg msg)
        {
            NngCalModule data = msg.GetNngModel<NngCalModule>();
            var module = ServiceManager.GetPressureModuleByModuleIndex(data.ModuleIndex);
            bool isOK = false;
            if (module != null)
                isOK = module.PMCommands.Restore(data.Role);
            else
                isOK = false;
            return new NngBooleanModel(isOK);
        }

        /// <summary>
        /// 获取校准状态信息
        /// </summary>
        /// <param name="msg">NNg传入参数</param>
        /// <returns>校准状态信息</returns>
        private static NngComm.BusinessModel.Module.NngCalibrationState GetCalState(NngCommMsg msg)
        {
            // When the module is missing only IsOK is set to false and the other fields keep their
            // defaults.
            NngComm.BusinessModel.Module.NngCalibrationState cal = new NngComm.BusinessModel.Module.NngCalibrationState();
            NngCalModule data = msg.GetNngModel<NngCalModule>();
            var module = ServiceManager.GetPressureModuleByModuleIndex(data.ModuleIndex);
            if (module != null)
            {
                bool isPassManufacturerCal;
                bool isPassUserCal;
                int calcount;
                // The client's IsMultiRange flag, not the module's own IsMultirange, chooses which
                // state command runs.
                if (data.IsMultiRange)
                    cal.IsOK = module.PMCommands.GetCalState_MultiRange(out isPassManufacturerCal,out isPassUserCal, out calcount);
                else
                    cal.IsOK = module.PMCommands.GetCalState(out isPassManufacturerCal, out isPassUserCal, out calcount);

                // These values are copied even when the command reported failure, so callers must
                // check IsOK before trusting them.
                cal.Manufacturer = isPassManufacturerCal;
                cal.User = isPassUserCal;
                cal.CalPointCount = calcount;

            }
            else
                cal.IsOK = false;
            return cal;
        }

        /// <summary>
        /// 获取校准日期
        /// </summary>
        /// <param name="msg">NNG传入参数</param>
        /// <returns>校准日期</returns>
        private static NngStringModel GetCalDate(NngCommMsg msg)
        {
            NngCalModule data = msg.GetNngModel<NngCalModule>();
            var module = ServiceManager.GetPressureModuleByModuleIndex(data.ModuleIndex);
            // The reply starts as an empty string and stays empty when the module is missing or
            // the date read fails.
            NngStringModel m = new NngStringModel(string.Empty);
            if (module != null)
            {
                string calDate;
                if (module.PMCommands.GetCalDate(data.Role, out calDate))
                {
                    m.StringValue = calDate;
                }
            }
            return m;
        }

        /// <summary>
        /// 获取校准日期
        /// </summary>
        /// <param name="msg">NNG传入参数</param>
        /// <returns>校准日期</returns>
        private static NngStringModel GetCalDateWithoutRole(NngCommMsg msg)
        {
            NngIntgerModel data = msg.GetNngModel<NngIntgerModel>();
            var module = ServiceManager.GetPressureModuleByModuleIndex(data.IntgerValue);
            NngStringModel m = new NngStringModel(string.Empty);

            // Picks a calibration role from the module's state, probes that the role's data can be
            // read, then returns the user date or falls back to the manufacturer date.
            if (module !=null)
            {
                bool isPassManufacturerCal = false;
                bool isPassUserCal = false;
                int calcount = 0;
                bool result = false;
                // For a multirange module the multirange state read is tried first, and the
                // single-range read is the fallback when it fails; its result is not checked.
                if (module.Channel.IsMultirange)
                {
                    if (!module.PMCommands.GetCalState_MultiRange(out isPassManufacturerCal, out isPassUserCal, out calcount))
                        module.PMCommands.GetCalState(out isPassManufacturerCal, out isPassUserCal, out calcount);
                }
                else
                {
                    module.PMCommands.GetCalState(out isPassManufacturerCal, out isPassUserCal, out calcount);
                }

                // The user role is chosen when user calibration passed, otherwise the manufacturer
                // role.
                CalibrationRole calRole = isPassUserCal == true ? CalibrationRole.User : CalibrationRole.Manufacturer;
                float refValue;
                float calValue;
                // Reads point 1 of calcount only as a probe: the values are not used, and a failed
                // read returns the empty date.
                result = module.Channel.IsMultirange ? module.PMCommands.ReadCalData_MultiRange(calRole, calcount,1, out  refValue, out  calValue):module.PMCommands.ReadCalData(calRole, calcount, 1, out refValue, out calValue);
                if (!result)
                {
                    return m;
                }


                // The user date is preferred; the manufacturer date is read only when no user date
                // was obtained and manufacturer calibration passed. Example: user passed but its
                // date read fails, manufacturer passed, so the manufacturer date is returned.
                if (isPassUserCal == true)
                {
                    string calDate;
                    if (module.PMCommands.GetCalDate(CalibrationRole.User, out calDate))
                    {
                        m.StringValue = calDate;
                    }
                }
                if (string.IsNullOrEmpty(m.StringValue))
                {
                    if (isPassManufacturerCal == true)
                    {
                        string calDate;
                        if (module.PMCommands.GetCalDate(CalibrationRole.Manufacturer, out calDate))
                        {
                            m.StringValue = calDate;
                        }
                    }
                }

            }
            
            return m;
        }

        /// <summary>
        /// 读取校准列表
        /// </summary>
        /// <param name="msg">NNG传入参数</param>
        /// <returns>校准列表</returns>
        private static NngComm.BusinessModel.Module.NngCalPointList ReadCalPointList(NngCommMsg msg)
        {
            NngComm.BusinessModel.Module.NngCalPointList cal = new NngComm.BusinessModel.Module.NngCalPointList();
            // Any exception makes IsOK false and is logged; the date, unit text and points set
            // before it stay in the reply.
            try
            {
                NngCalModule data = msg.GetNngModel<NngCalModule>();
                var module = ServiceManager.GetPressureModuleByModuleIndex(data.ModuleIndex);
                if (module != null)
                {
                    string calDate;
                    if (module.PMCommands.GetCalDate(data.Role, out calDate))
                    {
                        cal.CalDate = calDate;
                    }

                    PressureUnit unit = module.Channel.PUnit;
                    var innerPType = module.Channel.SelectedPressureFunctionalItem.InnerRange.PType;
                    cal.UnitText = innerPType == PressureType.Absolute && unit.PUnitType == PressureUnitType.Gauge ? $"{unit.Name}.a" : unit.Name;

                    // Without calibration data read support the reply carries date and unit text
                    // but no points, and IsOK is still true.
                    if (module.Feature.IsCalibrationDataReadSupport)
                    {
                        // GetCalState parses the same message again, so the state read uses the
                        // same module and IsMultiRange flag as the point reads.
                        NngComm.BusinessModel.Module.NngCalibrationState state = GetCalState(msg);
                        int calCount = 0;
                        if (state.IsOK)
                        {
                            calCount = state.CalPointCount;
                            Single refValue = Single.NaN;
                            Single calValue = Single.NaN;
                            // Points are numbered 1 to calCount; failed reads are skipped, so the
                            // list can be shorter than CalPointCount.
                            for (int i = 0; i < calCount; i++)
                            {
                                var result = data.IsMultiRange?module.PMCommands.ReadCalData_MultiRange(data.Role, calCount, i + 1, out  refValue, out  calValue):module.PMCommands.ReadCalData(data.Role, calCount, i + 1, out refValue, out calValue);
                                if (result)
                                {
                                    NngCalPoint calPoint = new NngCalPoint();
                                    // Reference and calibrated values arrive in kPa and are
                                    // converted into the channel unit, then formatted with the
                                    // selected item's digits, the channel range's digits and the
                                    // item's maximum digits.
                                    calPoint.RefValue = UnitConvert(refValue, PressureUnit.kPa, module.Channel.PUnit).ToString(module.Channel.SelectedPressureFunctionalItem.Range.Digits, module.Channel.Range.Digits,module.Channel.SelectedPressureFunctionalItem.Range.Option.DigitsMax);
                                    calPoint.CalValue = UnitConvert(calValue, PressureUnit.kPa, module.Channel.PUnit).ToString(module.Channel.SelectedPressureFunctionalItem.Range.Digits, module.Channel.Range.Digits, module.Channel.SelectedPressureFunctionalItem.Range.Option.DigitsMax);
                                    cal.PointList.Add(calPoint);
                                }
                            }
                        }
                    }
                    // IsOK is true once the module was found, even when the date or some point
                    // reads failed.
                    cal.IsOK = true;
                }
                else
                {
                    cal.IsOK = false;
                }
            }
            catch (Exception ex)
            {
                cal.IsOK = false;
                LogHelper.Error(ex);
            }

            return cal;
        }
        /// <summary>
        /// 读取模块自动校准列表
        /// </summary>
        /// <param name="msg">NNG传入参数</param>
        /// <returns>自动校准列表</returns>
        private static NngModuleCalPointList ReadModuleCalPointList(NngCommMsg msg)
        {
            NngModuleCalPointList cal = new NngModuleCalPointList();
            try
            {
                NngCalModule data = msg.GetNngModel<NngCalModule>();
                var module = ServiceManager.GetPressureModuleByModuleIndex(data.ModuleIndex);
                if (module != null)
                {
                    var fItem = module.Channel.SelectedPressureFunctionalItem;

                    PressureUnit unit = fItem.PUnit;
                    var innerPType = module.Channel.SelectedPressureFunctionalItem.InnerRange.PType;
                    cal.UnitText = innerPType == PressureType.Absolute && unit.PUnitType == PressureUnitType.Gauge ? $"{unit.Name}.a" : unit.Name;


                    // Low and High are the union range converted into the selected item's unit and
                    // rounded to two decimals.
                    cal.Low = Math.Round(UnitConvert(module.Channel.UnionRange.LRV, module.Channel.UnionRange.Unit, unit),2);
                    cal.High = Math.Round(UnitConvert(module.Channel.UnionRange.URV, module.Channel.UnionRange.Unit, unit), 2);
                    // Default calibration points are computed in kPa from the channel by
                    // PressureHelper.
                    var kPacalpoints = PressureHelper.GetDefaultCalibrationPointsWithkPa(module.Channel);

                    //使用kPa作为底层计算单位
                    foreach (var calpoint in kPacalpoints)
                    {
                        // Each point is converted from kPa into the channel unit and formatted as
                        // text; CheckAutoCalibratioAccuracy parses these strings back into
                        // numbers.
                        cal.PointList.Add(UnitConvert(calpoint, PressureUnit.kPa, module.Channel.PUnit).ToString(module.Channel.SelectedPressureFunctionalItem.Range.Digits,
                            module.Channel.UnionRange.Decimals,
                            module.Channel.SelectedPressureFunctionalItem.Range.Option.DigitsMax));
                    }

                    // IsOK is true only when the module was found and no exception occurred while
                    // building the list.
                    cal.IsOK = true;
                }
                else
                {
                    cal.IsOK = false;
                }
            }
            catch (Exception ex)
            {
                cal.IsOK = false;
                LogHelper.Error(ex);
            }

            return cal;
        }
        /// <summary>
        /// 获取模块校准提醒配置信息
        /// </summary>
        /// <param name="msg">NNG传入参数</param>
        /// <returns>校准提醒配置</returns>
        private static NngModuleCalibrationRemind GetModuleCalibrationRemindConfig(NngCommMsg msg)
        {
            // Copies Enable, Type, RemindDate and RemindDays for the inner, external and ATM
            // reminder groups from the user config into a new model, with no conversion.
            var _cfg = IXVOTRA.ConfigCenter.UserConfigManager.GetCalibrationRemindConfig();
            var data = new NngModuleCalibrationRemind();
            data.InnerModuleRemindTime.Enable = _cfg.InnerModuleRemindTime.Enable;
            data.InnerModuleRemindTime.Type = _cfg.InnerModuleRemindTime.Type;
            data.InnerModuleRemindTime.RemindDate = _cfg.InnerModuleRemindTime.RemindDate;
            data.InnerModuleRemindTime.RemindDays = _cfg.InnerModuleRemindTime.RemindDays;
            data.ExterModuleRemindTime.Enable = _cfg.ExterModuleRemindTime.Enable;
            data.ExterModuleRemindTime.Type = _cfg.ExterModuleRemindTime.Type;
            data.ExterModuleRemindTime.RemindDate = _cfg.ExterModuleRemindTime.RemindDate;
            data.ExterModuleRemindTime.RemindDays = _cfg.ExterModuleRemindTime.RemindDays;
            data.ATMModuleRemindTime.Enable = _cfg.ATMModuleRemindTime.Enable;
            data.ATMModuleRemindTime.Type = _cfg.ATMModuleRemindTime.Type;
            data.ATMModuleRemindTime.RemindDate = _cfg.ATMModuleRemindTime.RemindDate;
            data.ATMModuleRemindTime.RemindDays = _cfg.ATMModuleRemindTime.RemindDays;
            return data;
        }

        /// <summary>
        /// 设置模块校准提醒配置信息
        /// </summary>
        /// <param name="msg">NNG传入参数</param>
        /// <returns>设置结果</returns>
        private static NngBooleanModel SetModuleCalibrationRemindConfig(NngCommMsg msg)
        {
            // The stored config is loaded first and only the twelve reminder fields are
            // overwritten, so any other settings on the loaded object keep their values.
            var data = msg.GetNngModel<NngComm.BusinessModel.NngModuleCalibrationRemind>();
            var _cfg = IXVOTRA.ConfigCenter.UserConfigManager.GetCalibrationRemindConfig();
            _cfg.ATMModuleRemindTime.Enable = data.ATMModuleRemindTime.Enable;
            _cfg.ATMModuleRemindTime.Type = data.ATMModuleRemindTime.Type;
            _cfg.ATMModuleRemindTime.RemindDate = data.ATMModuleRemindTime.RemindDate;
            _cfg.ATMModuleRemindTime.RemindDays = data.ATMModuleRemindTime.RemindDays;
            _cfg.InnerModuleRemindTime.Enable = data.InnerModuleRemindTime.Enable;
            _cfg.InnerModuleRemindTime.Type = data.InnerModuleRemindTime.Type;
            _cfg.InnerModuleRemindTime.RemindDate = data.InnerModuleRemindTime.RemindDate;
            _cfg.InnerModuleRemindTime.RemindDays = data.InnerModuleRemindTime.RemindDays;
            _cfg.ExterModuleRemindTime.Enable = data.ExterModuleRemindTime.Enable;
            _cfg.ExterModuleRemindTime.Type = data.ExterModuleRemindTime.Type;
            _cfg.ExterModuleRemindTime.RemindDate = data.ExterModuleRemindTime.RemindDate;
            _cfg.ExterModuleRemindTime.RemindDays = data.ExterModuleRemindTime.RemindDays;
            // The reply is whatever SetCalibrationRemindConfig returns for the updated config.
            return new NngBooleanModel(IXVOTRA.ConfigCenter.UserConfigManager.SetCalibrationRemindConfig(_cfg));
        }
        #endregion
    }
}
