/*
 * Serves the calibration and auto-tune requests that arrive over the NNG reply service.
 * InitHandler_Calibration binds each method name to a handler, and each handler unpacks its
 * request model from the NngCommMsg, acts on the controller and packs a reply model. Most handlers
 * branch on whether the board is a liquid or a gas controller and send the matching command
 * through LiquidControlBoard or GasControlBoard; liquid commands also take a module number. The
 * role-based handlers map the request's role through GetCalibrationRole and delegate to bool
 * overloads that do the board work. The range handlers move module ranges between kPa, gauge or
 * absolute pressure and the display unit before formatting them for the reply.
 */
using System;
using System.Linq;
using IXVOTRA.Common.Enum;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Business.PressureModule;
using Obdalio.Core;
using Obdalio.DotNetEx;
using Obdalio.Platform.Aaeon;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Module;
using Obdalio.Business;
using IXVOTRA.DataCenter;
using IXVOTRA.Platform;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.Controller.Board;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        #region 处理设置自校准

        /// <summary>
        /// Each call ties one MethodName to its handler, so a request carrying that name is routed
        /// to the method given here; handlers are plain static functions taking the message and
        /// returning a reply model.
        /// </summary>
        private static void InitHandler_Calibration()
        {
            RepService.RegisterMessageHandler(MethodName.GetCalibrationPMs, GetCalibrationPMs);
            RepService.RegisterMessageHandler(MethodName.ResetZero, ResetZero);
            RepService.RegisterMessageHandler(MethodName.NNG_METHOD_SET_ZERO_BY_MODULE, SetZeroByModule);
            RepService.RegisterMessageHandler(MethodName.Restore, Restore);
            RepService.RegisterMessageHandler(MethodName.GetCalState, GetCalState);
            RepService.RegisterMessageHandler(MethodName.ReadCalPointList, ReadCalPointList);
            RepService.RegisterMessageHandler(MethodName.ReadModuleCalPointList, ReadModuleCalPointList);
            RepService.RegisterMessageHandler(MethodName.CalStart, CalStart);
            RepService.RegisterMessageHandler(MethodName.WriteCalPoint, WriteCalPoint);
            RepService.RegisterMessageHandler(MethodName.CalAbort, CalAbort);
            RepService.RegisterMessageHandler(MethodName.CalSubmitWithDate, CalSubmitWithDate);
            RepService.RegisterMessageHandler(MethodName.NNG_METHOD_ABS_ZERO, AbsZero);
            RepService.RegisterMessageHandler(MethodName.GetCalDate, GetCalDate);
            RepService.RegisterMessageHandler(MethodName.GetCalDateWithoutRole, GetCalDateWithoutRole);
            RepService.RegisterMessageHandler(MethodName.SaveCalibrationRecord, SaveCalibrationRecord);
            RepService.RegisterMessageHandler(MethodName.ReadCalibrationRecords, ReadCalibrationRecords);
            RepService.RegisterMessageHandler(MethodName.DeleteCalibrationRecords, DeleteCalibrationRecords);
            RepService.RegisterMessageHandler(MethodName.GetModuleCalibrationRemindConfig, GetModuleCalibrationRemindConfig);
            RepService.RegisterMessageHandler(MethodName.SetModuleCalibrationRemindConfig, SetModuleCalibrationRemindConfig);
            RepService.RegisterMessageHandler(MethodName.StartAutoTune, StartAutoTune);
            RepService.RegisterMessageHandler(MethodName.StopAutoTune, StopAutoTune);
            RepService.RegisterMessageHandler(MethodName.SetAutoTuningTime, SetAutoTuningTime);
            RepService.RegisterMessageHandler(MethodName.GetAutoTuningTime, GetAutoTuningTime);
            RepService.RegisterMessageHandler(MethodName.RestoreAutoTune, RestoreAutoTune);
            RepService.RegisterMessageHandler(MethodName.GetAutoTuneSupplyRange, GetAutoTuneSupplyRange);
            RepService.RegisterMessageHandler(MethodName.GetAutoTuneVaccumRange, GetAutoTuneVaccumRange);
            RepService.RegisterMessageHandler(MethodName.SetLiquidSourceModelCalibrationDataClear, SetLiquidSourceModelCalibrationDataClear);
            RepService.RegisterMessageHandler(MethodName.NNG_METHOD_READ_CAL_POINT_COUNT_MULTI_RANGE, ReadCalPointCount_MultiRange);
            RepService.RegisterMessageHandler(MethodName.NNG_METHOD_WRITE_CAL_POINT_COUNT_MULTI_RANGE, WriteCalPointCount_MultiRange);
            RepService.RegisterMessageHandler(MethodName.GetCurrentPM, GetCurrentPM);
            RepService.RegisterMessageHandler(MethodName.GetGasSourceModule, GetGasSourceModule);
            RepService.RegisterMessageHandler(MethodName.NNG_METHOD_CHECK_AUTO_CALIBRATION_ACCURACY, CheckAutoCalibratioAccuracy);
        }


        /// <summary>
        /// 执行出厂绝压零点
        /// </summary>
        private static NngBooleanModel AbsZero(NngCommMsg msg)
        {
            // The module index selects the pressure module; when no module matches that index, the
            // reply is false and no zero command is sent.
            NngCalibrationAbsZero info = msg.GetNngModel<NngCalibrationAbsZero>();
            TelveriaPressureModule pm = ServiceManager.GetPressureModuleByModuleIndex(info.ModuleIndex);
            bool result = false;
            if (pm != null)
                result = pm.PMCommands.ABSZero(info.AbsZeroValue);
            else
                result = false;

            // The reply carries the ABSZero outcome, or false when the module lookup failed.
            return new NngBooleanModel(result);
        }



        /// <summary>
        /// 开始自动量程调试
        /// </summary>
        private static NngBooleanModel StartAutoTune(NngCommMsg msg)
        {
            // The request's role is converted to a CalibrationRole and handed to the bool
            // overload, whose outcome is wrapped for the reply.
            NngAutoTune info = msg.GetNngModel<NngAutoTune>();
            CalibrationRole role = GetCalibrationRole(info.Role);
            bool result = StartAutoTune(role);
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// 开始自动量程调试
        /// </summary>
        private static bool StartAutoTune(CalibrationRole role)
        {
            // Stays false unless IPMH is online and the controller accepts its selected functional
            // item; enabling auto range on the other modules never changes the returned value.
            bool result = false;
            // Range selection is switched to Auto before any module flag is touched, for both
            // board types.
            SetRangeSelectionMode(RangeSelectionMode.Auto, false);

            // Liquid boards enable auto range on IPMH and the first external module, while gas
            // boards also cover IPML.
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                if (LiquidControlBoard.Instance.IPMH.IsOnline)
                {
                    LiquidControlBoard.Instance.IPMH.Channel.SetIsAutoRangeEnabled(true);
                }

                if (LiquidControlBoard.Instance.IsExternalModuleOnline)
                {
                    // Only the first entry of ExternalModules gets auto range, and only when
                    // IsExternalModuleOnline is true.
                    LiquidControlBoard.Instance.ExternalModules[0].Channel.SetIsAutoRangeEnabled(true);
                }

                if (LiquidControlBoard.Instance.IPMH.IsOnline)
                {
                    // Self-calibration starts only if the controller accepts IPMH's selected
                    // pressure functional item; on a liquid board it runs on module 0 with the
                    // start flag set to true.
                    if (ServiceManager.Controller.SetSelectedPressureFunctionItem(LiquidControlBoard.Instance.IPMH.Channel.SelectedPressureFunctionalItem))
                        result = LiquidControlBoard.Commands.SelfCalibration(0, true, role);
                }
            }
            else
            {
                if (GasControlBoard.Instance.IPMH.IsOnline)
                {
                    GasControlBoard.Instance.IPMH.Channel.SetIsAutoRangeEnabled(true);
                }

                if (GasControlBoard.Instance.IPML.IsOnline)
                {
                    GasControlBoard.Instance.IPML.Channel.SetIsAutoRangeEnabled(true);
                }

                if (GasControlBoard.Instance.IsExternalModuleOnline)
                {
                    GasControlBoard.Instance.ExternalModules[0].Channel.SetIsAutoRangeEnabled(true);
                }

                if (GasControlBoard.Instance.IPMH.IsOnline)
                {
                    // Same gate as the liquid branch, but the gas board starts the tune through
                    // SetAutoTune with the role alone.
                    if (ServiceManager.Controller.SetSelectedPressureFunctionItem(GasControlBoard.Instance.IPMH.Channel.SelectedPressureFunctionalItem))
                        result = GasControlBoard.Instance.SetAutoTune(role);
                }
            }
            return result;
        }


        /// <summary>
        /// 停止自动量程调试
        /// </summary>
        private static NngBooleanModel StopAutoTune(NngCommMsg msg)
        {
            // Same unpacking as the start request: role from the message, work done by the bool
            // overload.
            NngAutoTune info = msg.GetNngModel<NngAutoTune>();
            CalibrationRole role = GetCalibrationRole(info.Role);
            bool result = StopAutoTune(role);
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// 停止自动量程调试
        /// </summary>
        private static bool StopAutoTune(CalibrationRole role)
        {
            // The stop command is sent only while the board reports RemoteSelfTune; in every case
            // the controller is then put back into measure mode, and the returned value is the
            // SetMeasure outcome.
            bool result = true;
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                if (ServiceManager.Controller.Board.BoardLiveData.ControlStatus == ControllerRunningStatus.RemoteSelfTune)
                {
                    // The liquid stop reuses SelfCalibration on module 0 with the flag set to
                    // false.
                    result = LiquidControlBoard.Commands.SelfCalibration(0, false, role);
                }

                result = ServiceManager.Controller.SetMeasure(true);
            }
            else
            {
                if (ServiceManager.Controller.Board.BoardLiveData.ControlStatus == ControllerRunningStatus.RemoteSelfTune)
                {
                    // The gas stop goes through SetToAutoTune with the flag set to false.
                    result = GasControlBoard.Commands.SetToAutoTune(role, false);
                }

                result = ServiceManager.Controller.SetMeasure(true);
            }
            // Control option and range selection settings are reloaded through
            // ControllerConfigHelper on every stop, whichever board type ran the tune.
            ControllerConfigHelper.LoadControlOptionConfig();
            ControllerConfigHelper.LoadRangeSelectionConfig();
            return result;
        }



        private static NngBooleanModel SetAutoTuningTime(NngCommMsg msg)
        {
            NngAutoTune cnf = msg.GetNngModel<NngAutoTune>();
            CalibrationRole role = GetCalibrationRole(cnf.Role);
            // Date is nullable; a request without a date makes .Value throw
            // InvalidOperationException before any command is sent.
            bool result = SetAutoTuningTime(role, cnf.Date.Value);
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// 设置自校定时间
        /// </summary>   
        private static bool SetAutoTuningTime(CalibrationRole role, DateTime date)
        {
            bool result = true;

            // Liquid boards take the date for module 0 and the role; gas boards take it by role
            // alone.
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                result = LiquidControlBoard.Commands.SetSelfCalibrationDate(0, role, date);
            }
            else
            {
                result = GasControlBoard.Commands.SetAutoTuningTime(role, date);
            }
            return result;
        }


        /// <summary>
        /// Returns the requested role together with the date read from the board, or a null Date
        /// when the read fails, so a failed read is distinguishable from a real date.
        /// </summary>
        private static NngAutoTune GetAutoTuningTime(NngCommMsg msg)
        {
            NngAutoTune cnfg = msg.GetNngModel<NngAutoTune>();
            // The default DateTime only fills the out argument; it never reaches the reply because
            // Date is set to null when result is false.
            DateTime date = new DateTime();
            CalibrationRole role = GetCalibrationRole(cnfg.Role);
            bool result = false;
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                result = LiquidControlBoard.Commands.GetSelfCalibrationDate(0, role, out date);
            }
            else
            {
                result = GasControlBoard.Commands.GetAutoTuningTime(role, out date);
            }
            return new NngAutoTune() { Role = cnfg.Role, Date = result ? date : (DateTime?)null };
        }


        #region 获取气压测试点输出范围

        /// <summary>
        /// 获取气压校准点输出范围OTPointS1CAL
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngStringModel GetAutoTuneSupplyRange(NngCommMsg msg)
        {
            // An empty string is returned for liquid boards, for gas boards with pump-assembly
            // support, and when IPMH is offline.
            string range = string.Empty;

            if (!ServiceManager.Controller.Board.IsLiquidControl && !GasControlBoard.Instance.GasFeature.IsPumpAssemblySupport)
            {
                if (GasControlBoard.Instance.IPMH.IsOnline)
                {
                    TelveriaPressureModule pm = GasControlBoard.Instance.IPMH;
                    double rangeUrv_kPa = 0;
                    PressureUnit headUnit = ServiceManager.Controller.PressureUnit;

                    PressureUnit rangeUnit = pm.Channel.UnionRange.Unit as PressureUnit;
                    Obdalio.Core.PressureType rangUnitPType = pm.Channel.PType;
                    int decimals = pm.Channel.Range.Digits;
                    // The ".a" suffix is added only when the channel's pressure type is absolute
                    // and the display unit is of the SAbs kind.
                    string unitText = rangUnitPType == Obdalio.Core.PressureType.Absolute && headUnit.PUnitType == PressureUnitType.SAbs ? headUnit.Name + ".a" : headUnit.Name;

                    // Work is done in gauge kPa: the union range URV is converted to kPa and, when
                    // the union range is absolute, reduced by the fixed 100 kPa offset.
                    rangeUrv_kPa = UnitConvertToKPa(pm.Channel.UnionRange.URV, rangeUnit);
                    if (pm.Channel.UnionRange.PType == Obdalio.Core.PressureType.Absolute)
                    {
                        rangeUrv_kPa -= 100;
                    }
                    // Spans under 100 kPa are raised to 100 kPa, so the lower bound is never below
                    // 100 kPa gauge.
                    if (rangeUrv_kPa < 100d)
                    {
                        rangeUrv_kPa = 100d;
                    }

                    // The lower bound is the URV itself and the upper bound is the larger of 110 %
                    // of it and URV + 100 kPa; for example gauge URV 700 kPa gives 700 and
                    // max(770, 800) = 800, and gauge URV 50 kPa is raised to 100 and gives 100 and
                    // 200.
                    double min_range = rangeUrv_kPa;
                    // The 100 kPa taken off above depends on the union range's type, while the 100
                    // kPa added back here depends on the channel's type.
                    if (rangUnitPType == Obdalio.Core.PressureType.Absolute)
                    {
                        min_range += 100;
                    }

                    double max_range = Math.Max(rangeUrv_kPa * 1.1, rangeUrv_kPa + 100);
                    if (rangUnitPType == Obdalio.Core.PressureType.Absolute)
                    {
                        max_range += 100;
                    }

                    // Both bounds go from kPa to the display unit, are rounded to 7 places, and
                    // are formatted with the channel range's digit count before the unit text is
                    // appended.
                    range = XConvert.ToRangeString(Math.Round(UnitConvertFromKPa(min_range, headUnit), 7),
                        Math.Round(UnitConvertFromKPa(max_range, headUnit), 7), decimals) +
                         " " + unitText;
                }
            }

            return new NngStringModel(range);
        }


        #endregion


        #region 获取负压测试点输出范围

        /// <summary>
        /// 获取负压校准点输出范围OTPointS2CAL
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngStringModel GetAutoTuneVaccumRange(NngCommMsg msg)
        {
            string range = string.Empty;

            // Only gas boards whose category is Vacuum get a value; every other board replies with
            // an empty string.
            if (!ServiceManager.Controller.Board.IsLiquidControl && ServiceManager.Controller.Board.Feature.BoardCategory == ControlBoardCategory.Vacuum)
            {
                PressureUnit headUnit = ServiceManager.Controller.PressureUnit;
                Obdalio.Core.PressureType curUnitPType = ServiceManager.Controller.PressureType;
                string unitText = curUnitPType == Obdalio.Core.PressureType.Absolute && headUnit.PUnitType == PressureUnitType.SAbs ? headUnit.Name + ".a" : headUnit.Name;

                // range = -90 % (BPM)+BPM
                double BPM = ServiceManager.Controller.Board.BoardLiveData.BPMPressure_kPa_Abs;
                // The target is -90 % of the barometric pressure in gauge terms, shifted up by BPM
                // when the controller shows absolute pressure; for example BPM 100 kPa gives -90
                // kPa gauge or 10 kPa absolute.
                double max_range = BPM * -0.9;
                if (curUnitPType == Obdalio.Core.PressureType.Absolute)
                {
                    max_range += BPM;
                }
                double max_range_temp = UnitConvertFromKPa(max_range, headUnit);
                // Decimals come from the gas S2 setting rather than from a module range.
                string max_range_string = XConvert.ToString(max_range_temp, ServiceManager.GetGasS2Decimals(), true);

                range = max_range_string + " " + unitText;
            }

            return new NngStringModel(range);
        }


        #endregion


        private static NngBooleanModel RestoreAutoTune(NngCommMsg msg)
        {
            // The restore's outcome is the reply; on success the factory self-calibration date is
            // copied into the user date, and a failed date read leaves the user date unchanged
            // without affecting the reply.
            bool result = false;
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                //液压恢复出厂
                result = LiquidControlBoard.Commands.RestoreCalibration(0);
                // Liquid restore and both date calls address module 0.
                DateTime date = new DateTime();
                if (result && LiquidControlBoard.Commands.GetSelfCalibrationDate(0, CalibrationRole.Factory, out date))
                    LiquidControlBoard.Commands.SetSelfCalibrationDate(0, CalibrationRole.User, date);
            }
            else
            {
                //气压恢复出厂
                result = GasControlBoard.Commands.RestoreAutoTuneToFactory();
                DateTime date = new DateTime();
                // Gas boards follow the same order: restore first, then copy the factory tuning
                // time to the user role.
                if (result && GasControlBoard.Commands.GetAutoTuningTime(CalibrationRole.Factory, out date))
                    GasControlBoard.Commands.SetAutoTuningTime(CalibrationRole.User, date);
            }

            return new NngBooleanModel(result);
        }



        /// <summary>
        /// 液压源模块校准数值清空
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SetLiquidSourceModelCalibrationDataClear(NngCommMsg msg)
        {
            // The integer selects the data to clear and is narrowed to a byte; a value of 1 also
            // picks the Factory role for the date reset, any other value picks User.
            NngIntgerModel cnfg = msg.GetNngModel<NngIntgerModel>();
            bool result = false;
            // Gas boards always get false from this handler.
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                // Modules 1 and 2 are cleared in turn; && skips module 2 when module 1 fails, and
                // the reply is then false.
                if (LiquidControlBoard.Commands.LiquidSourceModelCalibrationDataClear(1, (byte)cnfg.IntgerValue)
                    && LiquidControlBoard.Commands.LiquidSourceModelCalibrationDataClear(2, (byte)cnfg.IntgerValue))
                {
                    // Once both clears succeed, the date for module 1 is set with three zero
                    // arguments for the chosen role.
                    LiquidControlBoard.Commands.SetSelfCalibrationDate(1, cnfg.IntgerValue == 1 ? CalibrationRole.Factory : CalibrationRole.User, 0, 0, 0);
                    result = true;
                }
            }

            return new NngBooleanModel(result);
        }

        #endregion

        #region Manual
        #region 获取气动源模块列表
        /// <summary>
        /// 获取气动源模块列表
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngGasSourcePMs GetGasSourceModule(NngCommMsg msg)
        {
            NngGasSourcePMs nngGasCnf = new NngGasSourcePMs();
            // Liquid boards get the empty model, and the fields of an offline module keep their
            // default values.
            if (!ServiceManager.Controller.Board.IsLiquidControl)
            {
                PressureUnit head_Unit = ServiceManager.Controller.PressureUnit;
                PressureType cur_PType = ServiceManager.Controller.PressureType;
                //气压
                if (GasControlBoard.Instance.PositiveSupplyPM.IsOnline)
                {
                    TelveriaPressureModule s1 = GasControlBoard.Instance.PositiveSupplyPM;
                    PressureType range_PType = s1.Channel.SelectedPressureFunctionalItem.InnerRange.PType;
                    int decimals = s1.Channel.SelectedPressureFunctionalItem.InnerRange.Decimals;

                    nngGasCnf.S1Online = true;
                    nngGasCnf.S1SN = s1.SN;
                    nngGasCnf.S1Version = s1.SWVersion.Text;
                    nngGasCnf.S1RangeText = s1.Channel.SelectedPressureFunctionalItem.InnerRange.RangeText;

                    double rangeLrv = 0;
                    double rangeUrv = 0;
                    // Bounds come in kPa from the selected item's inner range, before any gauge or
                    // absolute shift.
                    rangeLrv = s1.Channel.SelectedPressureFunctionalItem.InnerRange.LRV_kPa;
                    rangeUrv = s1.Channel.SelectedPressureFunctionalItem.InnerRange.URV_kPa;

                    //绝压与表压相差100kPa
                    if (cur_PType != range_PType)
                    {
                        if (range_PType == PressureType.Absolute)
                        {
                            rangeLrv -= 100;
                            rangeUrv -= 100;
                        }
                        if (cur_PType == PressureType.Absolute)
                        {
                            rangeLrv += 100;
                            rangeUrv += 100;
                        }
                    }

                    // Each bound is converted to the display unit and rounded to the inner range's
                    // own decimals.
                    nngGasCnf.S1RangeLrv = Math.Round(UnitConvertFromKPa(rangeLrv, head_Unit), decimals);
                    nngGasCnf.S1RangeUrv = Math.Round(UnitConvertFromKPa(rangeUrv, head_Unit), decimals);
                }
                //负压
                if (GasControlBoard.Instance.VaccumSupplyPM.IsOnline)
                {
                    // The vacuum supply follows the same steps as the positive supply and fills
                    // the S2 fields instead.
                    TelveriaPressureModule s2 = GasControlBoard.Instance.VaccumSupplyPM;
                    PressureType range_PType = s2.Channel.SelectedPressureFunctionalItem.InnerRange.PType;
                    int decimals = s2.Channel.SelectedPressureFunctionalItem.InnerRange.Decimals;

                    nngGasCnf.S2Online = true;
                    nngGasCnf.S2SN = s2.SN;
                    nngGasCnf.S2Version = s2.SWVersion.Text;
                    nngGasCnf.S2RangeText = s2.Channel.SelectedPressureFunctionalItem.InnerRange.RangeText;

                    double rangeLrv = 0;
                    double rangeUrv = 0;
                    rangeLrv = s2.Channel.SelectedPressureFunctionalItem.InnerRange.LRV_kPa;
                    rangeUrv = s2.Channel.SelectedPressureFunctionalItem.InnerRange.URV_kPa;

                    //绝压与表压相差100kPa
                    if (cur_PType != range_PType)
                    {
                        if (range_PType == PressureType.Absolute)
                        {
                            rangeLrv -= 100;
                            rangeUrv -= 100;
                        }
                        if (cur_PType == PressureType.Absolute)
                        {
                            rangeLrv += 100;
                            rangeUrv += 100;
                        }
                    }

                    nngGasCnf.S2RangeLrv = Math.Round(UnitConvertFromKPa(rangeLrv, head_Unit), decimals);
                    nngGasCnf.S2RangeUrv = Math.Round(UnitConvertFromKPa(rangeUrv, head_Unit), decimals);

                }
            }

            return nngGasCnf;
        }
        #endregion

        #region 获取当前压力模块信息

        private static NngCalibrationPM GetCurrentPM(NngCommMsg arg)
        {
            // Reads from the module the board controls at this moment; pm is dereferenced at once,
            // so a controlling module must be set.
            TelveriaPressureModule pm = ServiceManager.Controller.Board.ControllingModule;
            PressureUnit presUnit = pm.Channel.SelectedPressureFunctionalItem.PUnit;
            BoardPMType pmType = ServiceManager.GetBoardPMTypeByPM(pm);
            // ModuleIndex is the numeric value of the board PM type, so index and type always
            // agree; Lrv and Urv are converted from the union range unit to the selected item's
            // pressure unit and rounded to 2 places.
            NngCalibrationPM nng_pm = new NngCalibrationPM()
            {
                PMType = pmType,
                ModuleIndex = (int)pmType,
                Id = pm.Id,
                InnerRangText = pm.Channel.SelectedFunctionalItem.RangeText,
                UnitText = pm.Channel.SelectedFunctionalItem.Range.Unit.Name,
                UnitID = pm.Channel.SelectedFunctionalItem.Range.Unit.Id,

                Lrv = Math.Round(UnitConvert(pm.Channel.UnionRange.LRV, pm.Channel.UnionRange.Unit, presUnit), 2),
                Urv = Math.Round(UnitConvert(pm.Channel.UnionRange.URV, pm.Channel.UnionRange.Unit, presUnit), 2),
                InnerPType = pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType,
                IsMultiRange = pm.Channel.IsMultirange
            };
            return nng_pm;
        }


        #endregion


        #region 添加/删除校准记录

        /// <summary>
        /// 删除校准记录
        /// </summary> 
        private static NngBooleanModel DeleteCalibrationRecords(NngCommMsg arg)
        {
            // Records of the given type are deleted, split by IsMfr, and the reply is true
            // whatever DataManager does.
            NngCalibrationRecordType type = arg.GetNngModel<NngCalibrationRecordType>();
            DataManager.DeleteCalibrationRecord(type.Value, type.IsMfr);
            return new NngBooleanModel(true);
        }


        #endregion


        #endregion
    }
}
