/*
 * Static handlers that turn incoming NNG messages into controller actions and replies. Each one
 * reads a typed model from the NngCommMsg with GetNngModel, branches on whether the board is a
 * liquid or a gas control board, calls into ServiceManager.Controller, GasControlBoard or
 * LiquidControlBoard, and wraps the outcome in an Nng reply model. Several setters change the
 * in-memory feature or option only after the board command succeeds, then save it through
 * ControllerConfigHelper. Control options are changed by cloning them, editing the copy and
 * passing it to SetControlOption. On liquid boards, Vent, Measure and Control share expander
 * handling: while the expander runs without error or its reset has started, the requested status
 * is stored in CtrlStatusBeforeExpander instead of being applied.
 */
using System.Linq;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Calculator;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.BLL.ExtInterface.Modes;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.Platform;
using System.IO;
using Obdalio.Business;
using Obdalio.Business.Pressure;
using Obdalio.Business.PressureModule;
using Obdalio.Core;
using Obdalio.Core.Switch;
using Obdalio.DotNetEx;
using Obdalio.Message.NNG.CommMsg;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        #region 【Controller】
        /// <summary>
        /// 【Controller】设置ControllerMeteorologyMode
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        private static bool SetControllerMeteorologyMode(MeteorologyMode mode)
        {
            // Invalid is rejected before any drive, option or board setting is touched, so nothing
            // changes.
            if (mode == MeteorologyMode.Invalid)
            {
                return false;
            }
            // shootThroughResult starts true so boards without shoot-through do not fail the
            // overall result. The other two start false, so a mode that is neither Standard nor
            // HighPrecision ends in false.
            bool slvCtrlMeteorologyModeResult = false;
            bool gasParaResult = false;
            bool shootThroughResult = true;
            // Both drive outputs always receive the same meteorology state, so each mode switches
            // them as a pair.
            DOInterface drv1 = ExtendInterfaceService.Instance.DOs["DRV1"];
            DOInterface drv2 = ExtendInterfaceService.Instance.DOs["DRV2"];
            // The option is edited on a clone and applied through SetControlOption.
            // SetControlOption is called even when the drive switching failed, so the volume type
            // can change while the method still returns false.
            var op = ServiceManager.Controller.ControlOption.Clone();
            if (mode == MeteorologyMode.StandardMode)
            {
                // && short-circuits: if DRV1 refuses the mode, DRV2 is not switched at all.
                slvCtrlMeteorologyModeResult = drv1.SetRunningMode(new MeteorologyTypeMode(SwitchStatus.Off))
                && drv2.SetRunningMode(new MeteorologyTypeMode(SwitchStatus.Off));
                // Standard mode turns the meteorology type off and drops the vessel volume
                // parameter. GetParameterSetting then reports VolumeTypeIsFixed as false.
                op.VolumeType = VesselVolumeType.VOLUMENO_NOPARAMETRIC;
                gasParaResult = ServiceManager.Controller.SetControlOption(op);
            }
            else if (mode == MeteorologyMode.HighPrecisionMode)
            {
                slvCtrlMeteorologyModeResult = drv1.SetRunningMode(new MeteorologyTypeMode(SwitchStatus.On))
                    && drv2.SetRunningMode(new MeteorologyTypeMode(SwitchStatus.On));
                // High precision uses a fixed vessel volume of 50. GetParameterSetting reports
                // this as VolumeTypeIsFixed true with VolumeML 50.
                op.VolumeType = VesselVolumeType.VOLUMETYPE_FIXED;
                op.VolumeML_Fixed = 50;
                gasParaResult = ServiceManager.Controller.SetControlOption(op);
            }
            // Shoot-through exists only on gas boards that report support for it. Otherwise
            // shootThroughResult stays true.
            if (!ServiceManager.Controller.Board.IsLiquidControl && ServiceManager.Controller.Feature.IsSupportElectronicDecompressorShootThrough)
            {
                // Shoot-through is enabled only in high precision mode; standard mode disables it.
                var v = (mode == MeteorologyMode.HighPrecisionMode);
                shootThroughResult = GasControlBoard.Commands.SetElectronicDecompressorShootThrough(v);
                // The stored feature flag and the saved config follow the board only when it
                // accepts the command. On refusal they keep their old value.
                if (shootThroughResult)
                {
                    ServiceManager.Controller.Feature.ElectronicDecompressorShootThrough = v;
                    ControllerConfigHelper.SaveCommonBoardFeatureConfig();
                }
            }
            // The reply is true only when the drives, the control option and shoot-through (where
            // supported) all succeeded.
            return slvCtrlMeteorologyModeResult && gasParaResult && shootThroughResult;
        }
        /// <summary>
        /// Computes the setpoint range of the function item whose LogicalId matches
        /// SelectedRangeLogicalId. It converts that range into the unit and pressure type requested
        /// by the caller and returns the limits with their formatted texts.
        /// </summary>
        private static NngControllerRange GetCalculatePressureSupplyAbility(NngCommMsg msg)
        {
            NngControllerParameters para = msg.GetNngModel<NngControllerParameters>();
            // The as cast gives null when the id resolves to a unit that is not a PressureUnit;
            // that null is what reaches Update.
            PressureUnit pu = Units.GetUnitById(para.PUnitId) as PressureUnit;
            PressureType pType = para.PressureType;
            NngControllerRange rvn = new NngControllerRange();

            // Only the first item with a matching logical id is used. If none matches, the reply
            // has IsSuccess false and every other field left at its default.
            var targetSetpointRangeItem = ServiceManager.Controller.ControlableFuncItems.FirstOrDefault(o => o.LogicalId == para.SelectedRangeLogicalId);
            if (targetSetpointRangeItem == null)
            {
                rvn.IsSuccess = false;
            }
            else
            {
                //获取设定点范围
                var rangeValueInfo = ServiceManager.Controller.CalculateSetpointRangeForFunctionItem(targetSetpointRangeItem, para.RangeSelectionMode == RangeSelectionMode.AbleMinRange);
                // The range info is calculated in its own pressure type and unit;
                // RangeSelectionMode AbleMinRange passes true to the calculation.
                double lowerLimit = rangeValueInfo.Lrv;
                double upperLimit = rangeValueInfo.Urv;
                // A differential request is shown as gauge, so the range is converted as GAUGE.
                if (pType == PressureType.DIFF)
                {
                    pType = PressureType.GAUGE;
                }
                // The range is built in the item's native type and unit and then converted in
                // place by Update to the requested type and unit.
                var rResult = new TPressureRange("", rangeValueInfo.PType, rangeValueInfo.PUnit, lowerLimit, upperLimit);
                rResult.Update(rResult, pType, pu);
                rvn.LRV = rResult.LRV;
                rvn.LRVText = rResult.LRVText;
                rvn.URV = rResult.URV;
                rvn.URVText = rResult.URVText;
                rvn.RangeText = rResult.RangeText;
                rvn.RangeTextWithoutUnit = rResult.RangeTextWithoutUnit;
                rvn.Decimals = rResult.Decimals;
                rvn.Digitals = rResult.Digits;
                rvn.UnitId = rResult.Unit.Id;
                // An absolute range shown in a gauge-type unit gets ".a" appended to the unit
                // name. For example, a unit named X with type ABS is shown as "X.a"; any other
                // combination shows the plain name.
                rvn.UnitText = (rResult.PType == PressureType.ABS && rResult.PUnit.PUnitType == PressureUnitType.Gauge) ? $"{rResult.PUnit.Name}.a" : rResult.PUnit.Name;
                rvn.UnitCommunicationText = rResult.PUnit.CommunicationName;
                rvn.IsSuccess = true;
            }
            return rvn;
        }
        private static NngStringModel GetControllerBoardConnectionState(NngCommMsg msg)
        {
            // The connection status is sent as the text of its ToString value.
            return new NngStringModel(ServiceManager.Controller.Board.ConnectionStatus.ToString());
        }
        private static NngBooleanModel SetGasPumpExhaustProcess(NngCommMsg msg)
        {
            // Only gas boards with a pump assembly run the exhaust process. Any other board
            // replies false without sending a command.
            bool sig = false;
            if (!ServiceManager.Controller.Board.IsLiquidControl && GasControlBoard.Instance.GasFeature.IsPumpAssemblySupport)
            {
                sig = GasControlBoard.Instance.SetGasPumpExhaustProcess();
            }
            return new NngBooleanModel(sig);
        }
        private static NngBooleanModel SetGasSourcePMZero(NngCommMsg msg)
        {
            // Liquid boards always reply false. On gas boards, true in the message selects the
            // positive supply module and false the vacuum one.
            bool sig = false;
            if (!ServiceManager.Controller.Board.IsLiquidControl)
            {
                NngBooleanModel nbm = msg.GetNngModel<NngBooleanModel>();
                if (nbm.BooleanValue)//正压源
                {
                    TelveriaPressureModule PM = GasControlBoard.Instance.PositiveSupplyPM;
                    // An offline module is not zeroed and the reply stays false.
                    if (PM.IsOnline)
                    {
                        sig = PM.PMCommands.Zero(0);
                    }
                }
                else
                {
                    TelveriaPressureModule PM = GasControlBoard.Instance.VaccumSupplyPM;
                    if (PM.IsOnline)
                    {
                        sig = PM.PMCommands.Zero(0);
                    }
                }
            }
            return new NngBooleanModel(sig);
        }
        private static NngBooleanModel SetControlSerialNumber(NngCommMsg arg)
        {
            var value = arg.GetNngModel<NngStringModel>();
            var code = false;
            // A missing model replies false and leaves the board's serial number untouched.
            if (value is not null)
            {
                code = ServiceManager.Controller.Board.SetSerialNumber(value.StringValue);
            }
            return new NngBooleanModel(code);
        }
        private static NngStringModel GetControlSerialNumber(NngCommMsg arg)
        {
            string sn = string.Empty;
            // GetSerialNumber must assign sn as an out parameter, so the empty initial value is
            // always replaced. Its return value is ignored, so the reply cannot signal a failed
            // read.
            ServiceManager.Controller.Board.GetSerialNumber(out sn);
            return new NngStringModel(sn);
        }
        private static NngParameterSetting GetParameterSetting(NngCommMsg msg)
        {
            // Builds a read-only snapshot of user and MFT settings. The values come from the
            // personalization config, the controller feature, a clone of the control option, the
            // board, interface services and the logo folder.
            var ret = new NngParameterSetting();
            PersonalizationConfig personalCn = UserConfigManager.GetPersonalizationConfig();
            ret.UserParameterSetting = new NngUserParameterSetting();
            // Null means not applicable. Gas boards, and liquid boards whose medium is neither oil
            // nor water, reply with null here.
            ret.UserParameterSetting.ZeroReturnerLimitPressurekPa = null;
            if (ServiceManager.Controller.Board.IsLiquidControl)//液控
            {
                // Editing the zero-returner limit is enabled only for liquid boards; gas boards
                // leave the model's default.
                ret.UserParameterSetting.EditZeroReturnerLimitEnable = true;
                if (ServiceManager.Controller.Feature.Medium == PressureMedium.Oil)
                {
                    ret.UserParameterSetting.ZeroReturnerLimitPressurekPa = ServiceManager.Controller.ControlOption.OilZeroReturnerLimitPressurekPa;
                }
                else if (ServiceManager.Controller.Feature.Medium == PressureMedium.Water)
                {
                    ret.UserParameterSetting.ZeroReturnerLimitPressurekPa = ServiceManager.Controller.ControlOption.WaterZeroReturnerLimitPressurekPa;
                }
            }
            // Warning-window settings come from the personalization config for both board types.
            ret.UserParameterSetting.WarningWindowSetting.WarningWindowStrategy = personalCn.WarningWindowStrategy;
            ret.UserParameterSetting.WarningWindowSetting.DelayCloseWarningSecond = personalCn.DelayCloseWarningSecond;
            //MFT参数设置
            var mftSetting = new NngMftParametersSetting();
            mftSetting.Medium = ServiceManager.Controller.Feature.Medium;
            mftSetting.CheckFrontDoor = ServiceManager.Controller.Feature.FrontDoor_CheckEnable;
            mftSetting.FrontDoor_OpenWaitingTimeSeconds = ServiceManager.Controller.Feature.FrontDoor_OpenWaitingTimeSeconds;
            mftSetting.DrvLowPower = InterfaceManager.DrvLowpowerPWM;
            mftSetting.CPSAutoCheckEnable = ExtendInterfaceService.Instance.CPSAutomaticCheckingEnable;
            var controlOption = ServiceManager.Controller.ControlOption.Clone();
            // Any volume type other than VOLUMENO_NOPARAMETRIC counts as fixed, which matches the
            // two modes set by SetControllerMeteorologyMode.
            mftSetting.VolumeTypeIsFixed = controlOption.VolumeType != VesselVolumeType.VOLUMENO_NOPARAMETRIC;
            // The cast to int drops the fraction, so for example 50.7 is reported as 50.
            mftSetting.VolumeML = (int)controlOption.VolumeML_Fixed;
            // The control pressure range can be edited on every board category except
            // Gas3000Seconds.
            mftSetting.EditControlPressureRangeEnable = ServiceManager.Controller.Board.Feature.BoardCategory == ControlBoardCategory.Gas3000Seconds ? false : true;
            mftSetting.SystemControlPressureRange.ControlPressureLower = ServiceManager.Controller.Feature.NominalControlPressureLower;
            mftSetting.SystemControlPressureRange.ControlPressureUpper = ServiceManager.Controller.Feature.NominalControlPressureUpper;
            mftSetting.SystemControlPressureRange.ControlPressureUnitId = ServiceManager.Controller.Feature.NominalControlPressureUnit.Id;
            mftSetting.SystemControlPressureRange.ControlPressureUnitText = ServiceManager.Controller.Feature.NominalControlPressureUnit.Name;
            mftSetting.SystemControlPressureRange.ControlPressurePType = ServiceManager.Controller.Feature.NominalControlPressurePType;
            // If either bound is NaN, the text is "----". Otherwise lower 0, upper 700 and unit
            // text kPa give "(0~700) kPa".
            if (!double.IsNaN(mftSetting.SystemControlPressureRange.ControlPressureLower) &&
                !double.IsNaN(mftSetting.SystemControlPressureRange.ControlPressureUpper))
            {
                mftSetting.SystemControlPressureRange.ControlPressureRange =
                    $"({mftSetting.SystemControlPressureRange.ControlPressureLower}~{mftSetting.SystemControlPressureRange.ControlPressureUpper}) {mftSetting.SystemControlPressureRange.ControlPressureUnitText}";
            }
            else
            {
                mftSetting.SystemControlPressureRange.ControlPressureRange = "----";
            }
            mftSetting.CurrentLogoName = ServiceManager.GetSystemLogeMatchedName();
            // Logo names are the file names without extension of files ending in LogoFileSuffix.
            // If the folder is missing, no names are added.
            if (Directory.Exists(ConfigDefine.Path_resources_logo))
            {
                var files = Directory.GetFiles(ConfigDefine.Path_resources_logo, $"*{ConfigDefine.LogoFileSuffix}");
                foreach (var file in files)
                {
                    mftSetting.LogoNames.Add(Path.GetFileNameWithoutExtension(file));
                }
            }
            mftSetting.DeadBandSelfAdaptiveEnable = ServiceManager.Controller.Feature.DeadBandSelfAdaptiveEnable;
            // Filter values come from the board's stored fields, which SetBoardPMFilter updates
            // after sending them.
            mftSetting.BoarPMFilter = new NngBoarPMFilter();
            mftSetting.BoarPMFilter.Enable = ServiceManager.Controller.Board.PMFilterEnable;
            mftSetting.BoarPMFilter.Seconds = ServiceManager.Controller.Board.PMFilterSeconds;
            mftSetting.IsSupportElectronicDecompressorShootThrough = ServiceManager.Controller.Feature.IsSupportElectronicDecompressorShootThrough;
            mftSetting.ElectronicDecompressorShootThrough = ServiceManager.Controller.Feature.ElectronicDecompressorShootThrough;
            mftSetting.EditPumpBlockingsCurrentEnable = ServiceManager.Controller.Feature.EditPumpBlockingsCurrentEnable;
            mftSetting.PumpBlockingsCurrent = ServiceManager.Controller.Feature.PumpBlockingsCurrent;
            ret.MftParameterSetting = mftSetting;

            return ret;
        }
        /// <summary>
        /// Public entry point that unpacks the message and forwards it to the internal overload.
        /// That overload always returns true, so this reply is always true.
        /// </summary>
        public static NngBooleanModel SetSystemControlPressureRange(NngCommMsg msg)
        {
            NngSystemControlPressureRange nScpr = msg.GetNngModel<NngSystemControlPressureRange>();
            bool sig = SetSystemControlPressureRange(nScpr);
            return new NngBooleanModel(sig);
        }
        /// <summary>
        /// Converts both limits to kPa absolute and sends them to the board with a category code.
        /// It then stores the nominal values in the caller's unit, recalculates the supply ability
        /// and setpoint limits, and saves. The board's reply is not checked, so the result is
        /// always true.
        /// </summary>
        internal static bool SetSystemControlPressureRange(NngSystemControlPressureRange para)
        {
            var cpU = Units.GetUnitById(para.ControlPressureUnitId) as PressureUnit;
            // The conversion uses the board's current atmosphere reading, so the same gauge input
            // can give different absolute values as atmosphere changes. The result is narrowed to
            // float.
            float v1 = CommonMethod.ConvertPValueByPUnitAndPType(para.ControlPressureLower, cpU, para.ControlPressurePType, PressureUnit.kPa, PressureType.ABS, ServiceManager.Controller.Board.GetAtmosphere_kPa_Abs()).ToFloat();
            float v2 = CommonMethod.ConvertPValueByPUnitAndPType(para.ControlPressureUpper, cpU, para.ControlPressurePType, PressureUnit.kPa, PressureType.ABS, ServiceManager.Controller.Board.GetAtmosphere_kPa_Abs()).ToFloat();
            // The code sent is 1 for a liquid board with water, 2 for a liquid board with any
            // other medium, 1 for a gas board with a pump assembly and 6 for a gas board without
            // one.
            byte sct = 0;
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                if (ServiceManager.Controller.Feature.Medium == PressureMedium.Water)
                    sct = 1;
                else
                    sct = 2;
            }
            else
            {
                if (GasControlBoard.Instance.GasFeature.IsPumpAssemblySupport)
                    sct = 1;
                else
                    sct = 6;
            }
            ServiceManager.Controller.Board.SetControllerPressureRange(v1, v2, sct);
            // The nominal values are stored as given, not in kPa, so GetParameterSetting later
            // reports them back in the caller's unit and type.
            ServiceManager.Controller.Feature.NominalControlPressureLower = para.ControlPressureLower;
            ServiceManager.Controller.Feature.NominalControlPressureUpper = para.ControlPressureUpper;
            ServiceManager.Controller.Feature.NominalControlPressureUnit = cpU;
            ServiceManager.Controller.Feature.NominalControlPressurePType = para.ControlPressurePType;
            // The supply ability is recalculated only after the nominal fields are assigned, and
            // the setpoint limits below depend on it.
            ServiceManager.Controller.Feature.PressureSupplyAbility_Lower_kPa_Abs = ControllerConfigHelper.CalculateControlPressureLower_kPa_Abs();
            ServiceManager.Controller.Feature.PressureSupplyAbility_Upper_kPa_Abs = ControllerConfigHelper.CalculateControlPressureUpper_kPa_Abs();
            SetpointLimitsOption o = ServiceManager.Controller.ControlOption.SetpointLimits.Option.Clone();
            o.LowerLimit_kPa = -110;
            // The lower setpoint limit is fixed at -110. The upper limit is the supply upper value
            // minus 100; for example, 800 gives 700.
            o.UpperLimit_kPa = ServiceManager.Controller.Feature.PressureSupplyAbility_Upper_kPa_Abs - 100;
            // The cloned option is assigned back as a whole instead of being edited in place.
            ServiceManager.Controller.ControlOption.SetpointLimits.Option = o;
            ControllerConfigHelper.SaveCommonBoardFeatureConfig();
            return true;
        }
        /// <summary>
        /// 【Controller】
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SetBoardPMFilter(NngCommMsg msg)
        {
            NngBoarPMFilter para = msg.GetNngModel<NngBoarPMFilter>();
            bool sig = false;
            if (para is not null)
            {
                // Seconds must fall within SecondsLower and SecondsUpper inclusive, both carried
                // in the same message. An out-of-range or missing model replies false and changes
                // nothing.
                if (para.Seconds >= para.SecondsLower && para.Seconds <= para.SecondsUpper)
                {
                    // The result of SetPMFilter is not checked, so the stored fields and the
                    // database are updated whatever the board does.
                    ServiceManager.Controller.Board.SetPMFilter(para.Enable, para.Seconds);
                    ServiceManager.Controller.Board.PMFilterEnable = para.Enable;
                    ServiceManager.Controller.Board.PMFilterSeconds = para.Seconds;
                    // The filter is saved with SaveControllerConfig, whereas the feature setters
                    // in this file use SaveCommonBoardFeatureConfig.
                    ControllerConfigHelper.SaveControllerConfig(); //保存数据库
                    sig = true;
                }
            }
            return new NngBooleanModel(sig);
        }
        /// <summary>
        /// 【Controller】
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SetElectronicDecompressorShootThrough(NngCommMsg msg)
        {
            NngBooleanModel para = msg.GetNngModel<NngBooleanModel>();
            bool sig = false;
            // This uses the same board and feature gate as SetControllerMeteorologyMode. On
            // success the flag is updated and saved, so a later meteorology mode change can
            // overwrite it.
            if (!ServiceManager.Controller.Board.IsLiquidControl && ServiceManager.Controller.Feature.IsSupportElectronicDecompressorShootThrough)
            {
                bool rc = GasControlBoard.Commands.SetElectronicDecompressorShootThrough(para.BooleanValue);
                if (rc)
                {
                    ServiceManager.Controller.Feature.ElectronicDecompressorShootThrough = para.BooleanValue;
                    sig = true;
                    ControllerConfigHelper.SaveCommonBoardFeatureConfig();
                }
            }
            return new NngBooleanModel(sig);
        }
        /// <summary>
        /// 【Controller】
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SetZeroReturnerLimitPressurekPa(NngCommMsg msg)
        {
            NngDoubleModel para = msg.GetNngModel<NngDoubleModel>();
            var sig = false;
            // Liquid boards only. The medium is read from the cloned control option, not from
            // Feature.Medium as in GetParameterSetting, and any medium other than water or oil
            // replies false.
            if (ServiceManager.Controller.Board.IsLiquidControl)//液控
            {
                var op = ServiceManager.Controller.ControlOption.Clone();
                if (op.PressureMedium == PressureMedium.Water)
                    op.WaterZeroReturnerLimitPressurekPa = para.DoubleValue;
                else if (op.PressureMedium == PressureMedium.Oil)
                    op.OilZeroReturnerLimitPressurekPa = para.DoubleValue;
                else
                    return new NngBooleanModel(false);
                if (ServiceManager.Controller.SetControlOption(op))
                {
                    // If the CPS interface is currently running a zero-returner mode, its live
                    // opened limit is updated too, so the active mode matches the saved option. In
                    // any other mode only the option changes.
                    var mode = ExtendInterfaceService.Instance.CPSInterface.RunningMode as ZeroReturnerRunningMode;
                    if (mode != null)
                    {
                        mode.Option.OpenedLimitPressurekPa = para.DoubleValue;
                    }
                    sig = true;
                    ControllerConfigHelper.SaveControllerConfig(); //保存数据库
                }
            }
            return new NngBooleanModel(sig);
        }
        /// <summary>
        /// 【Controller】
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SetPumpBlockingsCurrent(NngCommMsg msg)
        {
            NngFloatModel para = msg.GetNngModel<NngFloatModel>();
            bool sig = false;
            // Gated only by the EditPumpBlockingsCurrentEnable feature flag, not by board type.
            // The value is stored and saved only after the gas board command succeeds.
            if (ServiceManager.Controller.Feature.EditPumpBlockingsCurrentEnable)
            {
                bool rc = GasControlBoard.Commands.SetPumpBlockingsCurrent(para.FloatModel);
                if (rc)
                {
                    ServiceManager.Controller.Feature.PumpBlockingsCurrent = para.FloatModel;
                    sig = true;
                    ControllerConfigHelper.SaveCommonBoardFeatureConfig();
                }
            }
            return new NngBooleanModel(sig);
        }
        private static NngBooleanModel StartBoardLiveData(NngCommMsg msg)
        {
            // Sets the board's live data mode and always replies true; StopBoardLiveData does the
            // same with Stop.
            ServiceManager.Controller.Board.LiveDataRunningMode = LiveDataRunningMode.Start;
            return new NngBooleanModel(true);
        }
        private static NngBooleanModel StopBoardLiveData(NngCommMsg msg)
        {
            ServiceManager.Controller.Board.LiveDataRunningMode = LiveDataRunningMode.Stop;
            return new NngBooleanModel(true);
        }
        /// <summary>
        /// 设备参数预览
        /// </summary>
        /// <param name="msg"></param>
        private static NngParametersPreview GetParametersPreview(NngCommMsg msg)
        {
            // Combines the control setup from GetNngControlSetupInfo with one filter entry per
            // controllable pressure module.
            NngParametersPreview ret = new NngParametersPreview();
            NngControlSetupInfo ncf = GetNngControlSetupInfo();
            ret.ControllerMode = ncf.ControllerMode;
            ret.SlewRate = ncf.ControlSlewRate;
            ret.ControlStability = ncf.Stability;
            ret.HeightCorrection = ncf.HeightCorrection;
            ret.Tare = ncf.Tare;
            ret.VentSlewRate = ncf.VentSlewRate;
            // The null-conditional chain makes a null controller, board or module list behave like
            // an empty one, leaving FilterList empty.
            if (ServiceManager.Controller?.Board?.ControllableModules?.Count > 0)
            {
                foreach (TelveriaPressureModule pressureModule in ServiceManager.Controller.Board.ControllableModules)
                {
                    var nmfi = GetNngMeasureSetupInfo(pressureModule.Channel.SelectedPressureFunctionalItem);
                    // Each entry copies the range id and board module type from the measure setup
                    // of the module's selected functional item.
                    ret.FilterList.Add(new NngModelFilterInfo(){RangeId = nmfi.Filter.RangeId, BoardPMType = nmfi.BoardPMType, Filter = nmfi.Filter});
                }
            }
            return ret;
        }
        /// <summary>
        /// 【SPC】【API】
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SetVent(NngCommMsg msg)
        {
            // When a liquid board's IPMH is online and the expander is running without error or
            // its reset has started, venting is deferred. Vent is stored as the status to restore,
            // the target info is updated and true is returned.
            if (ServiceManager.Controller.Board.IsLiquidControl && LiquidControlBoard.Instance.IPMH.IsOnline)
            {
                var lbld = LiquidControlBoard.Instance.Livedata;
                if ((lbld.ExpandperExecuting && lbld.ExpanderErrorCode == 0) || LiquidControlBoard.Instance.ExpanderRestIsStart)
                {
                    LiquidControlBoard.Instance.CtrlStatusBeforeExpander = ControllerRunningStatus.Vent;
                    ServiceManager.Controller.SetVentUpdataTargetInfo();
                    return new NngBooleanModel(true);
                }
                else if (lbld.ExpandperExecuting && lbld.ExpanderErrorCode > 0)
                {
                    return new NngBooleanModel(false);
                }
            }
            var ret = ServiceManager.Controller.SetVent();
            return new NngBooleanModel(ret);
        }
        /// <summary>
        /// 【SPC】【API】
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SetMeasure(NngCommMsg msg)
        {
            // IsForced skips all expander handling and measures straight away.
            var op = msg.GetNngModel<NngCtrlStatusOption>();
            if (!op.IsForced)
            {
                if (ServiceManager.Controller.Board.IsLiquidControl && LiquidControlBoard.Instance.IPMH.IsOnline)
                {
                    var lbld = LiquidControlBoard.Instance.Livedata;
                    if ((lbld.ExpandperExecuting && lbld.ExpanderErrorCode == 0) || LiquidControlBoard.Instance.ExpanderRestIsStart)
                    {
                        LiquidControlBoard.Instance.CtrlStatusBeforeExpander = ControllerRunningStatus.Measure;
                        return new NngBooleanModel(true);
                    }
                    else if (lbld.ExpandperExecuting && lbld.ExpanderErrorCode > 0)
                    {
                        return new NngBooleanModel(ServiceManager.Controller.SetMeasure(op.IsSaveStauts));
                    }
                }
            }
            bool code = false;
            // IsSaveStauts is passed through to the controller's SetMeasure.
            code = ServiceManager.Controller.SetMeasure(op.IsSaveStauts);
            return new NngBooleanModel(code);
        }
        /// <summary>
        /// 【SPC】【API】
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngResultModel SetControl(NngCommMsg msg)
        {
            // Liquid boards need both IPMH and IPML online and gas boards need IPMH. Each missing
            // module returns its own error code before any control is attempted.
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                if (!LiquidControlBoard.Instance.IPMH.IsOnline)
                {
                    return new NngResultModel(false, APIResultCode.Err_SetControlStatus_MeasureModuleDisconnected);
                }
                if (!LiquidControlBoard.Instance.IPML.IsOnline)
                {
                    return new NngResultModel(false, APIResultCode.Err_SetControlStatus_AuxiliaryModuleDisconnected);
                }
            }
            else
            {
                if (!GasControlBoard.Instance.IPMH.IsOnline)
                {
                    return new NngResultModel(false, APIResultCode.Err_SetControlStatus_MeasureModuleDisconnected);
                }
            }
            // For liquid boards IPMH is already known to be online at this point. The deferral
            // stores SealedForcontrol, while an expander error replies false without a code.
            if (ServiceManager.Controller.Board.IsLiquidControl && LiquidControlBoard.Instance.IPMH.IsOnline)
            {
                var lbld = LiquidControlBoard.Instance.Livedata;
                if ((lbld.ExpandperExecuting && lbld.ExpanderErrorCode == 0) || LiquidControlBoard.Instance.ExpanderRestIsStart)
                {
                    LiquidControlBoard.Instance.CtrlStatusBeforeExpander = ControllerRunningStatus.SealedForcontrol;
                    return new NngResultModel(true);
                }
                else if (lbld.ExpandperExecuting && lbld.ExpanderErrorCode > 0)
                {
                    return new NngResultModel(false);
                }
            }
            // XResult.IsSuccess reduces the controller's result to a boolean, so this path returns
            // no error code.
            return new NngResultModel(XResult.IsSuccess(ServiceManager.Controller.SetControl()));
        }
        /// <summary>
        /// 【SPC】【API】
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SetExhaust(NngCommMsg msg)
        {
            // Exhaust is requested without any board-type or module checks.
            bool code = false;
            code = ServiceManager.Controller.SetExhaust();
            return new NngBooleanModel(code);
        }
        #endregion
    }
}
