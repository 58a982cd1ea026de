/*
 * Wraps a pressure control board that each derived controller supplies through the abstract Board
 * property, and turns it into readings, commands and setpoint limits for callers. The read-only
 * properties are evaluated live on every access from the board, its controlling module and the
 * currently selected functional item, with fixed fallbacks when the module is offline or no item
 * is selected. The command methods (control, inner target, measure, vent, exhaust, zero, unit and
 * range selection) check and translate their input before delegating to the board. Both
 * control-setting paths clamp the target against the range computed by the setpoint range methods
 * at the end of the class. The IOutputable members map a generic output interface onto these
 * pressure properties and commands.
 */
using System;
using System.Collections.Generic;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Calculator;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using Obdalio.Business;
using Obdalio.Business.Output;
using Obdalio.Business.Pressure;
using Obdalio.Business.PressureModule;
using Obdalio.Business.ProcessFunctions;
using Obdalio.Comm;
using Obdalio.Core;
using Obdalio.DotNetEx;
using Obdalio.Log;

namespace IXVOTRA.BLL.Controller
{
    /// <summary>
    /// Derived classes provide the board and the lifecycle methods, and every other member here is
    /// built on that board.
    /// </summary>
    public abstract class BaseController : IOutputable
    {
        /// <summary>
        /// The base constructor reads this property, so an override must already return a usable
        /// board while the base constructor runs, before the derived constructor body has executed.
        /// </summary>
        public abstract ControlBoard Board { get; }

        public abstract bool Initialize(Action<PressureModule, ControlBoard> pressureModuleConfigLoadingHandle);

        public abstract bool UnInitialize();

        public abstract bool SetControlOption(ControlOption ctrlOption, bool forcedSendBoard = false);

        /// <summary>
        /// Read-only view over the protected list below; nothing in this class adds to it, so its
        /// contents come from derived code.
        /// </summary>
        public IReadOnlyList<PressureFunctionalItem> ControlableFuncItems => _ControlableFuncItems;
        /// <summary>
        /// Not cached, so it follows whatever item the board currently controls; it may be null,
        /// which is why several getters below test it before use.
        /// </summary>
        public PressureFunctionalItem SelectedControllingFuncItem { get => Board.ControllingFunctionItem; }

        #region 自动量程————

        /// <summary>
        /// Backing list for ControlableFuncItems; derived classes fill and change it.
        /// </summary>
        protected List<PressureFunctionalItem> _ControlableFuncItems = new List<PressureFunctionalItem>();

        /// <summary>
        /// Starts as TPressureRange.Empty rather than null, and only derived code can assign it
        /// through the protected setter.
        /// </summary>
        public TPressureRange AutoRange { get; protected set; } = TPressureRange.Empty;

        /// <summary>
        /// 参考大气压传感器
        /// </summary>
        public PressureFunctionalItem ATMRefFuncItem
        {
            get => _ATMRefFuncItem;
            protected set => _ATMRefFuncItem = value;
        }
        /// <summary>
        /// Starts as PressureFunctionalItem.Empty, so readers get an empty item rather than null
        /// until derived code assigns one.
        /// </summary>
        private PressureFunctionalItem _ATMRefFuncItem = PressureFunctionalItem.Empty;
        #endregion

        /// <summary>
        /// The Statistics instance, which works in kPa, is created only on the first read of the
        /// Statistics property at the end of the class; this field is public as well.
        /// </summary>
        public Lazy<Statistics> _LazyStatistics = new Lazy<Statistics>(() => new Statistics(PressureUnit.kPa));
        /// <summary>
        /// Sets the board feature from both versions first, because the ControlOption created on
        /// the next line is built from Board.Feature and would otherwise see the feature before
        /// these versions are applied.
        /// </summary>
        protected BaseController(XVersion firmwareVersion, XHardwareVersion hardwareVersion)
        {
            Board.SetFeature(firmwareVersion, hardwareVersion);
            ControlOption = new ControlOption(Board.Feature);
        }

        #region 版本号

        public XVersion FirmwareVersion { get => Board.FirmwareVersion; }
        public XHardwareVersion HardwareVersion { get => Board.HardwareVersion; }
        /// <summary>
        /// The product ID is chosen by substring match on the firmware category; the first match
        /// wins, so "IXVOTRA-HHP" must be tested after "IXVOTRA-HP" only if it does not also contain
        /// "IXVOTRA-HP". Unknown categories give "P25x". The setter does nothing.
        /// </summary>
        public string ProductID
        {
            get
            {
                // The HPL test must stay ahead of the plain HP test: "IXVOTRA-HPL" also contains
                // "IXVOTRA-HP" and would otherwise be reported as P25e instead of P25a.
                if (FirmwareVersion.Category.Contains("APC-HPL") || FirmwareVersion.Category.Contains("IXVOTRA-HPL"))
                    return "P25a";
                else if (FirmwareVersion.Category.Contains("IXVOTRA-DP"))
                    return "P25b";
                else if (FirmwareVersion.Category.Contains("IXVOTRA-LP"))
                    return "P25c";
                else if (FirmwareVersion.Category.Contains("IXVOTRA-MP"))
                    return "P25d";
                else if (FirmwareVersion.Category.Contains("IXVOTRA-HP"))
                    return "P25e";
                else if (FirmwareVersion.Category.Contains("IXVOTRA-HHP"))
                    return "P25f";
                else if (FirmwareVersion.Category.Contains("IXVOTRA-IDP"))
                    return "P25g";
                else if (FirmwareVersion.Category.Contains("IXVOTRA-BP"))
                    return "P25h";
                else
                    return "P25x";
            }
            private set
            {
            }
        }
        #endregion

        #region  压力范围、单位、状态、压力
        /// <summary>
        /// Unlike Digits, Decimals and Pressure below, this reads the selected item without a null
        /// or online check.
        /// </summary>
        public TPressureRange SelectedRange { get => SelectedControllingFuncItem.PRange; }

        /// <summary>
        /// This is the board's current nominal target in kPa, the value last sent through
        /// SetControl after clamping, not a value held by this controller.
        /// </summary>
        public double TargetPresssure_kPa { get => Board.TargetParams.NominalTargetPressure_kPa; }

        /// <summary>
        /// Converted on each read into the current PressureUnit, so a unit change alters the shown
        /// target without changing what the board holds.
        /// </summary>
        public double TargetPressure { get => Board.UnitConvertFromKPa(TargetPresssure_kPa, PressureUnit); }

        /// <summary>
        /// Formatted with Decimals, so it falls back to 3 decimals when the module is offline or no
        /// item is selected.
        /// </summary>
        public string TargetPressureText { get => TargetPressure.ToString(Decimals, true); }

        /// <summary>
        /// 数字位数
        /// </summary>
        public int Digits { get => (Board.ControllingModule.IsOnline && SelectedControllingFuncItem != null) ? SelectedControllingFuncItem.Digits : 6; }

        /// <summary>
        /// 数字位数
        /// </summary>
        public int MaxDigits { get => (Board.ControllingModule.IsOnline && SelectedControllingFuncItem != null) ? SelectedControllingFuncItem.VarMgr.Ref.PV.MaxDigits : 7; }

        /// <summary>
        /// Falls back to 3 under the same offline or no-item condition as Digits.
        /// </summary>
        public int Decimals { get => (Board.ControllingModule.IsOnline && SelectedControllingFuncItem != null) ? SelectedControllingFuncItem.Decimals : 3; }

        /// <summary>
        /// 测量压力值
        /// </summary>
        public double Pressure
        {
            // Gives NaN rather than a stale value when offline, and that NaN flows on into
            // PressureText and IOutputable.Value.
            get => (Board.ControllingModule.IsOnline && SelectedControllingFuncItem != null) ? SelectedControllingFuncItem.VarMgr.Ref.PV.Value : double.NaN;
        }

        /// <summary>
        /// 经过去皮后的压力值
        /// </summary>
        public double PressureAfterTare
        {
            // Reads the target variable of the item's Tare process function and casts it to
            // TPressureVar; the reading is NaN under the same offline or no-item condition as
            // Pressure.
            get => (Board.ControllingModule.IsOnline && SelectedControllingFuncItem != null) ? (SelectedControllingFuncItem.FuncMgr.GetProcessFunction<Tare>().TargetVar as TPressureVar).Value : double.NaN;
        }

        /// <summary>
        /// 经过去皮后的压力值
        /// </summary>
        public string PressureTextAfterTare
        {
            // Uses the same formatting arguments as PressureText, applied to the tared reading.
            get => PressureAfterTare.ToString(Digits, Decimals, 7);
        }

        /// <summary>
        /// 库帕压力值
        /// </summary>
        public double PressurekPa
        {
            // Besides the online and item checks, the pattern match also yields NaN when the PV is
            // not a TPressureVar, because only that type supplies Value_kPa.
            get => (Board.ControllingModule.IsOnline && SelectedControllingFuncItem != null && SelectedControllingFuncItem.VarMgr.Ref.PV is TPressureVar var) ? var.Value_kPa : double.NaN;
        }

        /// <summary>
        /// 压力值 【根据小数位数格式化后的字符串】
        /// </summary>
        public string PressureText
        {
            get => Pressure.ToString(Digits, Decimals, 7);
        }

        /// <summary>
        /// 压力单位
        /// </summary>
        public PressureUnit PressureUnit
        {
            // Does not check IsOnline, so an offline module still reports the selected item's
            // unit; only a missing item falls back to kPa.
            get => SelectedControllingFuncItem != null ? SelectedControllingFuncItem.PUnit : PressureUnit.kPa;
        }

        /// <summary>
        /// 压力单位 【根据压力类型生成的名称】
        /// </summary>
        public string PressureUnitName
        {
            // The suffix is added only when the option's pressure type is absolute and the unit
            // itself is a gauge-type unit: a gauge unit named X shows as "X.a", while an
            // absolute-type unit keeps its own name.
            get => (ControlOption.PressureType == PressureType.Absolute && PressureUnit.PUnitType == PressureUnitType.Gauge) ? $"{PressureUnit.Name}.a" : PressureUnit.Name;
        }

        /// <summary>
        /// 压力单位通讯名称 【根据压力类型生成的名称】
        /// </summary>
        public string PressureUnitCommunicationName
        {
            // Applies the same ".a" rule as PressureUnitName to the communication name, so
            // displayed and communicated unit names agree.
            get => (ControlOption.PressureType == PressureType.Absolute && PressureUnit.PUnitType == PressureUnitType.Gauge) ? $"{PressureUnit.CommunicationName}.a" : PressureUnit.CommunicationName;
        }
        /// <summary>
        /// 压力类型
        /// </summary>
        public PressureType PressureType
        {
            // Comes from the board, while SetControl checks the type held in ControlOption, so the
            // two sources can be compared separately.
            get => Board.PressureType;
        }

        /// <summary>
        /// 是否为绝对压力类型
        /// </summary>
        public bool IsAbsolute
        {
            get => PressureType == PressureType.Absolute;
        }

        public ControllerRunningStatus Status
        {
            get => Board.Status;
        }
        public bool IsControlling
        {
            get => Status == ControllerRunningStatus.Controlling;
        }
        public bool IsVenting
        {
            get => Status == ControllerRunningStatus.Venting;
        }
        public bool IsMeasuring
        {
            get => Status == ControllerRunningStatus.Measuring;
        }
        public int ControlExecutingProgress
        {
            get => Board.ControlExecutingProgress;
        }
        /// <summary>
        /// 控制稳定
        /// </summary>
        public bool IsControlStable
        {
            // True when either controlling or venting has stabilised, so a settled vent also
            // counts as stable for IOutputable.IsTargetStabled.
            get => Board.IsControllingStabled || Board.IsVentingStabled;
        }

        public bool IsOverRange
        {
            // Reads the selected item directly, with no null check.
            get => SelectedControllingFuncItem.IsOverRange;
        }
        public bool IsPositiveSupplyPressureOverRange
        {
            get => Board.IsPositiveSupplyPressureOverRange;
        }
        public bool IsVaccumSupplyPressureOverRange
        {
            get => Board.IsVaccumSupplyPressureOverRange;
        }

        public ControlBoardFeature Feature => Board.Feature;
        #endregion

        /// <summary>
        /// Created in the constructor from the board feature; SetControl, SetVent, zero handling
        /// and the setpoint range calculation all read the current instance.
        /// </summary>
        public ControlOption ControlOption { get; protected set; }
        public event Action<PressureType> PressureTypeChanged;
        /// <summary>
        /// Derived controllers call this to raise PressureTypeChanged; the null-conditional invoke
        /// makes it a no-op when there are no subscribers.
        /// </summary>
        protected virtual void OnPressureTypeChanged(PressureType newPressureType)
        {
            PressureTypeChanged?.Invoke(newPressureType);
        }

        /// <summary>
        /// Decides controllability from the firmware category and major version only, without
        /// contacting the module.
        /// </summary>
        public static bool IsPressureModuleControlableByVersion(XVersion firmVersion)
        {
            string cat = firmVersion.Category;
            // A null or empty category counts as not controllable.
            if (string.IsNullOrEmpty(cat))
                return false;
            else
            {
                bool isControlled = true;
                // Only categories starting with "CDP" are checked further; for example, a "CDP"
                // category with major 4 gives false, while major 5 gives true, and any other
                // category gives true.
                if (cat.StartsWith("CDP"))
                {
                    switch (firmVersion.Major)
                    {
                        case 1:
                        case 4:
                        case 6: // sloving v6 firmware is not controllable for pressure module bug
                                isControlled = false; break;
                        default:
                            break;
                    }
                }
                return isControlled;
            }
        }
        #region IOutputable

        /// <summary>
        /// Always true for this controller.
        /// </summary>
        bool IOutputable.IsAutoSource => true;
        /// <summary>
        /// Value, text, unit and target all come from the pressure properties above, so they share
        /// the same offline fallbacks (NaN value, kPa unit).
        /// </summary>
        double IOutputable.Value => Pressure;
        string IOutputable.ValueText => PressureText;
        Unit IOutputable.Unit => PressureUnit;
        string IOutputable.UnitText => PressureUnitName;
        double IOutputable.TargetValue => TargetPressure;
        string IOutputable.TargetValueText => TargetPressureText;
        bool IOutputable.IsTargetStabled => IsControlStable;

        /// <summary>
        /// Stopping output switches the board to measuring with the default saveStatus of true.
        /// </summary>
        bool IOutputable.StopOutput()
        {
            return SetMeasure();
        }

        /// <summary>
        /// Resetting output vents using the current ControlOption.
        /// </summary>
        bool IOutputable.ResetOutput()
        {
            return SetVent();
        }
        /// <summary>
        /// Targets in a non-pressure unit are rejected, and the controller's current PressureType
        /// is used, so the request must match the configured gauge or absolute mode to pass
        /// SetControl.
        /// </summary>
        bool IOutputable.StartOuput(Unit targetUnit, double targetValue)
        {
            if (targetUnit is PressureUnit pu)
                return XResult.IsSuccess(SetControl(PressureType, targetValue, pu));
            else
                return false;
        }

        /// <summary>
        /// The value from this unit check is the one SetControl receives; other units return false
        /// without touching any options.
        /// </summary>
        bool IOutputable.StartOutput(Unit targetUnit, double targetValue, OutputOption option)
        {
            if (targetUnit is PressureUnit pu)
            {
                var oldOpt = this.ControlOption;
                // The requested stability band and time are written into the stability option
                // taken from the current ControlOption before control is started.
                var stabOption = oldOpt.StabilityOption;
                stabOption.StablilityValuekPaInSingleSide = option.Stability;
                stabOption.StabilityTimeSeconds = option.StabilityTimeSeconds;

                return XResult.IsSuccess(SetControl(PressureType, targetValue, pu));
            }
            else
                return false;
        }
        #endregion
        /// <summary>
        /// Resends the board's current nominal target and unit with the current pressure type,
        /// going through the same validation and clamping as a new target.
        /// </summary>
        public virtual XResult SetControl()
        {
            return SetControl(PressureType, Board.TargetParams.NominalTargetPressure, Board.TargetParams.NominalTargetPressureUnit);
        }
        /// <summary>
        /// Public overloads without the flag always start control; SetControlInnerTarget is the
        /// path that leaves IsStartControl false.
        /// </summary>
        public virtual XResult SetControl(PressureType pType, double targetPressure, PressureUnit pUnit)
        {
            return SetControl(pType, targetPressure, pUnit, true);

        }


        /// <summary>
        /// 设置控制压力
        /// </summary>
        /// <param name="targetPressure"></param>
        /// <param name="pUnit"></param>
        /// <returns></returns>
        public XResult SetControl(PressureType pType, double targetPressure, PressureUnit pUnit, bool isStartControl)
        {
            // Fails when exactly one of the configured type and the requested type is absolute;
            // for example, a gauge-configured option with an absolute request is rejected, while
            // gauge with gauge passes.
            if ((ControlOption.PressureType == PressureType.Absolute && pType != PressureType.Absolute) || ControlOption.PressureType != PressureType.Absolute && pType == PressureType.Absolute)
                return XResult.Failed_By_Execute;
            // A NaN target is rejected before any range work.
            if (double.IsNaN(targetPressure))
            {
                return XResult.Failed_By_Execute;
            }
            else
            {
                // Negative absolute targets are rejected, while negative gauge targets go on to
                // range clamping.
                if (pType == PressureType.Absolute && XMath.IsLess(targetPressure, 0))
                {
                    return XResult.Failed_By_Execute;
                }
                else
                {
                    //目前4102版本支持手动输入0和负数，绝对压力下不支持手动输入负数，自动量程一般不会有问题，主要支持手动量程中的手动输入
                    var setpintRangeInfo = CalculateSetpointRangeForSelectedControllingFuncItem();
                    // Range limits are converted from the range's unit into the caller's unit, so
                    // the comparisons below use the same unit as the target.
                    var lrv = Board.UnitConvert(setpintRangeInfo.Lrv, setpintRangeInfo.PUnit, pUnit);
                    var urv = Board.UnitConvert(setpintRangeInfo.Urv, setpintRangeInfo.PUnit, pUnit);

                    // A zero target outside the range is not clamped; it is kept at 0 if the
                    // helper allows zero input for this option and range, and is rejected
                    // otherwise.
                    if (XMath.IsEqual(targetPressure, 0) && (targetPressure < lrv || targetPressure > urv))
                    {
                        if (!ControllerHelper.CheckSetpointRangeInfoSupportZeroInput(ControlOption, setpintRangeInfo))
                        {
                            return XResult.Failed_By_Execute;
                        }
                    }
                    else if (targetPressure < lrv)
                    {
                        // Out-of-range targets are clamped rather than rejected: with a range of
                        // -10 to 100 in the caller's unit, -20 becomes -10 and 150 becomes 100.
                        targetPressure = lrv;
                    }
                    else if (targetPressure > urv)
                    {
                        targetPressure = urv;
                    }

                    // The nominal values keep the caller's unit, while the internal target set
                    // below is always in kPa.
                    TargetSettings targetSettings = new TargetSettings();
                    targetSettings.NominalTargetPressure = targetPressure;
                    targetSettings.NominalTargetPressureUnit = pUnit;
                    targetSettings.IsStartControl = isStartControl;
                   targetSettings.ZeroPointCtrlStrategy = ControlOption.ZeroPointCtrlStrategy;
                    targetSettings.ControlSlewRate = ControlOption.ControlSlewRateOption;


                    // The clamped target is converted to kPa before any correction, so the helper
                    // below works in kPa.
                    var tp = Board.UnitConvertToKPa(targetPressure, pUnit);

                    //具有液柱压力的模块的值也要相应变化
                    if (SelectedControllingFuncItem != null)
                    {
                        // With a selected item, the board receives the reverse liquid-column and
                        // tare corrected value, computed from the kPa target and the board's
                        // absolute atmosphere, rather than the displayed target.
                        var correctedValue = ControllerHelper.CalculateReverseCorrectedValue_kPa_ForHeightAndTare(Board.IsLiquidControl, pType, SelectedControllingFuncItem, tp, Board.GetAtmosphere_kPa_Abs());
                        targetSettings.InternalTargetPressure_kPa = correctedValue;
                    }
                    else
                    {
                        // Without a selected item no correction is possible, so the internal
                        // target equals the nominal target in kPa.
                        targetSettings.InternalTargetPressure_kPa = tp;
                    }

                    VentSettings ventSettings = new VentSettings(ControlOption);
                    // Vent settings built from the same ControlOption go to the board together
                    // with the target.
                    return Board.SetControl(targetSettings, ventSettings);
                }

            }
        }



        /// <summary>
        /// 设置过程变量，用于液体压力控制
        /// </summary>
        /// <param name="pType"></param>
        /// <param name="targetPressure"></param>
        /// <param name="pUnit"></param>
        /// <returns></returns>
        public bool SetControlInnerTarget(PressureType pType, double targetPressure, PressureUnit pUnit, ref ControllerRunningStatus ctrlStatus)
        {
            // Same checks and clamping as SetControl, except that the absolute-type test uses the
            // board's PressureType instead of ControlOption.PressureType, and failures return
            // false instead of an XResult.
            if ((PressureType == PressureType.Absolute && pType != PressureType.Absolute) || PressureType != PressureType.Absolute && pType == PressureType.Absolute)
                return false;
            if (double.IsNaN(targetPressure))
            {
                return false;
            }
            else
            {
                if (pType == PressureType.Absolute && XMath.IsLess(targetPressure, 0))
                {
                    return false;
                }
                else
                {
                    var setpintRangeInfo = CalculateSetpointRangeForSelectedControllingFuncItem();
                    var lrv = Board.UnitConvert(setpintRangeInfo.Lrv, setpintRangeInfo.PUnit, pUnit);
                    var urv = Board.UnitConvert(setpintRangeInfo.Urv, setpintRangeInfo.PUnit, pUnit);

                    if (XMath.IsEqual(targetPressure, 0) && (targetPressure < lrv || targetPressure > urv))
                    {
                        if (!ControllerHelper.CheckSetpointRangeInfoSupportZeroInput(ControlOption, setpintRangeInfo))
                        {
                            return false;
                        }
                    }
                    else if (targetPressure < lrv)
                    {
                        targetPressure = lrv;
                    }
                    else if (targetPressure > urv)
                    {
                        targetPressure = urv;
                    }

                    TargetSettings targetSettings = new TargetSettings();
                    targetSettings.NominalTargetPressure = targetPressure;
                    targetSettings.NominalTargetPressureUnit = pUnit;
                    // Only updates the target without starting control; the board reports the
                    // resulting running status back through ctrlStatus.
                    targetSettings.IsStartControl = false;
                    targetSettings.ZeroPointCtrlStrategy = ControlOption.ZeroPointCtrlStrategy;
                    targetSettings.ControlSlewRate = ControlOption.ControlSlewRateOption;


                    var tp = Board.UnitConvertToKPa(targetPressure, pUnit);

                    //具有液柱压力的模块的值也要相应变化
                    if (SelectedControllingFuncItem != null)
                    {
                        var correctedValue = ControllerHelper.CalculateReverseCorrectedValue_kPa_ForHeightAndTare(Board.IsLiquidControl, pType, SelectedControllingFuncItem, tp, Board.GetAtmosphere_kPa_Abs());
                        targetSettings.InternalTargetPressure_kPa = correctedValue;
                    }
                    else
                    {
                        targetSettings.InternalTargetPressure_kPa = tp;
                    }
                    VentSettings ventSettings = new VentSettings(ControlOption);
                    return Board.SetControlInnerTarget(targetSettings, ventSettings, ref ctrlStatus);
                }

            }
        }

        public virtual bool SetMeasure(bool saveStatus = true)
        {
            // By default the current status is saved; passing false asks the board not to.
            return Board.SetMeasure(saveStatus);
        }

        public virtual bool SetVent()
        {
            // Vent settings are rebuilt from the current ControlOption on each call, so option
            // changes apply to the next vent.
            VentSettings ventSettings = new VentSettings(ControlOption);
            return Board.SetVent(ventSettings);
        }

        public virtual bool SetVentUpdataTargetInfo()
        {
            VentSettings ventSettings = new VentSettings(ControlOption);
            // Uses the same vent settings as SetVent but goes through the board's vent call that
            // also updates target information.
            return Board.SetVentUpdataTargetInfo(ventSettings);
        }

        public virtual bool SetExhaust()
        {
            return Board.SetExhaust();
        }


        /// <summary>
        /// 设置自动量程活动的功能项
        /// </summary>
        /// <param name="pressureFuncItem"></param>
        /// <returns></returns>
        public virtual bool SetSelectedPressureFunctionItem(PressureFunctionalItem pressureFuncItem)
        {
            // Uses the internal-vent preset derived from ControlOption instead of the normal vent
            // settings.
            var ventSettings = VentSettings.CreateVentSettingsForInternalVent(ControlOption);//使用内置设置
            // The first argument tells the board whether automatic range selection is active.
            return Board.SetControllingModuleRange(ControlOption.RangeSelectionMode == RangeSelectionMode.Auto, pressureFuncItem, ventSettings);
        }

        public virtual bool SetPressureUnit(PressureUnit targetUnit)
        {
            var pm = Board.ControllingModule;
            // An offline controlling module refuses any unit change.
            if (!pm.IsOnline)
            {
                return false;
            }

            // The unit must be accepted by the selected item's range; pressure type and digits are
            // passed back unchanged, so only the unit changes.
            if (!SelectedControllingFuncItem.PRange.IsQualifiedPressureUnit(targetUnit))
            {
                return false;
            }
            return SelectedControllingFuncItem.SetParameters(SelectedControllingFuncItem.PType, targetUnit, SelectedControllingFuncItem.Digits);
        }

        public virtual bool Zero()
        {
            // Zeroing is refused in absolute mode; only absolute modules inside auto range are
            // zeroed, through their own branch below.
            if (PressureType == PressureType.Absolute)
            {
                return false;
            }

            // When the selected item's zero limit is not matched, nothing is zeroed and false is
            // returned.
            if (SelectedControllingFuncItem.IsZeroLimitedMatched)
            {
                // All online controllable modules are zeroed only in auto range mode and without
                // liquid control; otherwise only the selected item's module or the board is
                // zeroed.
                if (ControlOption.RangeSelectionMode == RangeSelectionMode.Auto 
                    && !Board.IsLiquidControl) //当液柱压力时长选择手动（llPressureZeroBeforeManual.cs），只有一个模块在线
                {
                    // Every entry is cast to TelveriaPressureModule, so the list may hold only that
                    // type or nulls.
                    foreach (TelveriaPressureModule module in Board.ControllableModules)
                    {
                        // Null and offline entries are skipped, so a board with no online modules
                        // still reaches the final return true.
                        if (module is null || !module.IsOnline)
                        {
                            continue;
                        }
                        //现在Zero的时候，判断是绝对压力的，都本机进行Zero，暂不向上同步Zero状态
                        if (module.Channel.SelectedPressureFunctionalItem.InnerRange.IsAbsolute)
                        {
                            // Absolute modules are zeroed on the controller side: zero is enabled
                            // for the module, its offset is read back, and any failure returns
                            // false at once, leaving earlier modules already zeroed.
                            if (Board.ControlCommands.SetZeroEnableForAbs(true, (byte)(module.PMCommands.Address - 129)))
                            {
                                if (Board.ControlCommands.GetZeroOffsetForAbs((byte)(module.PMCommands.Address - 129), out float zeroOffset))
                                {
                                    foreach (var item in module.Channel.PressureFunctionalItems)
                                    {
                                        // The negated offset becomes the absolute delta of every
                                        // functional item on the channel; for example, an offset
                                        // of 0.12 sets each delta to -0.12 kPa.
                                        item.SetAbsDelta_kPa(zeroOffset * -1);
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // A failed zero on a non-absolute module is retried once after a
                            // reset; only a second failure aborts with false.
                            if (!module.PMCommands.Zero(0))
                            {
                                module.PMCommands.ResetZero();
                                if (!module.PMCommands.Zero(0))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    // True once the loop ends, including when every module was skipped.
                    return true;
                }
                else
                {
                    //增加一层自动量程下的绝对压力模块单次Zero的机制
                    if (SelectedControllingFuncItem.InnerRange.IsAbsolute)
                    {
                        // Fails when the item's channel or module is missing, is not a
                        // TelveriaPressureModule, or is offline.
                        if (SelectedControllingFuncItem?.Channel?.Module is not TelveriaPressureModule module || !module.IsOnline)
                        {
                            return false;
                        }
                        else
                        {
                            if (Board.ControlCommands.SetZeroEnableForAbs(true, (byte)(module.PMCommands.Address - 129)))
                            {
                                if (Board.ControlCommands.GetZeroOffsetForAbs((byte)(module.PMCommands.Address - 129), out float zeroOffset))
                                {
                                    foreach (var item in module.Channel.PressureFunctionalItems)
                                    {
                                        item.SetAbsDelta_kPa(zeroOffset * -1);
                                    }
                                    // Unlike the loop branch, this path handles only the selected
                                    // item's module and returns as soon as its items are updated.
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // A selected item with a non-absolute inner range is zeroed by the board
                        // itself.
                        return Board.Zero(0);
                    }
                }
            }
            else
                return false;
        }

        public virtual bool ResetZero()
        {
            bool ret = false;
            // Uses the same mode condition as Zero, so resets reach the same set of modules that
            // Zero would have zeroed.
            if (ControlOption.RangeSelectionMode == RangeSelectionMode.Auto && !Board.IsLiquidControl)
            {
                foreach (TelveriaPressureModule module in Board.ControllableModules)
                {
                    module.PMCommands.ResetZero();
                }
                // True in this branch no matter what each module's ResetZero returned.
                ret = true;
            }
            else
            {
                // Any missing link in the board, module or command chain gives false instead of
                // throwing.
                ret = Board?.ControllingModule?.PMCommands?.ResetZero() ?? false;
            }
            return ret;
        }

        //主要判断经去皮后的压力值
        /// <summary>
        /// 是否满足0清零条件
        /// </summary>
        /// <returns></returns>
        public bool IsManaualZeroConditionMatched()
        {
            // The decision is left entirely to the board.
            return Board.IsManaualZeroConditionMatched();
        }

        /// <summary>
        /// 计算范围，用于限制用户手动输入
        /// </summary>
        /// <returns></returns>
        public SetpointRangeCalculator.SetpointRangeInfo CalculateSetpointRangeForSelectedControllingFuncItem()
        {
            // Range for the selected item, using the current range selection mode; SetControl and
            // SetControlInnerTarget clamp against this result.
            return CalculateSetpointRangeForFunctionItem(SelectedControllingFuncItem);
        }
        /// <summary>
        /// 计算范围，用于限制用户手动输入
        /// </summary>
        /// <param name="pFuncItem"></param>
        /// <returns></returns>
        public SetpointRangeCalculator.SetpointRangeInfo CalculateSetpointRangeForFunctionItem(PressureFunctionalItem pFuncItem)
        {
            // The auto flag follows ControlOption.RangeSelectionMode.
            return CalculateSetpointRangeForFunctionItem(pFuncItem, ControlOption.RangeSelectionMode == RangeSelectionMode.Auto);
        }

        /// <summary>
        /// 计算范围，用于限制用户手动输入
        /// </summary>
        /// <param name="pFuncItem"></param>
        /// <returns></returns>
        public SetpointRangeCalculator.SetpointRangeInfo CalculateSetpointRangeForFunctionItem(PressureFunctionalItem pFuncItem, bool isAuto)
        {
            /*  考虑当前Nav下setpointlimits等因素   -》NAV量程-》 液柱压力量程 */
            SetpointRangeCalculator.SetpointRangeInfo setpointRangeInfo = new SetpointRangeCalculator.SetpointRangeInfo();
            // The pressure type comes from ControlOption and the unit from the current
            // PressureUnit, so the returned range is expressed in the display unit.
            PressureType pressType = ControlOption.PressureType;
            PressureUnit pUnit = PressureUnit;
            //以自动量程为基础计算
            var supplyAbilityCalculator = new PressureSupplyAbilityCalculator(Board.IsLiquidControl,
                                                          Feature.PressureSupplyAbility_Lower_kPa_Abs,
                                                          Feature.PressureSupplyAbility_Upper_kPa_Abs,
                                                          Board);
            // One atmosphere reading is used for every conversion below, so all bounds agree on
            // the same value.
            double atmosphere = Board.GetAtmosphere_kPa_Abs(); //由绝对压力模块获取大气压力值
            if (isAuto)
            {
                // 计算！出手动检查的范围，
                // 匹配了两种情况，手动时量程+液柱压力的情况和内置绝对压力量程作用的情况
                TPressureRange autoRange = null;
                // ppc is null when the item's channel is not a PressureChannel; that case uses the
                // item's own inner range below.
                var ppc = pFuncItem.Channel as PressureChannel;
                // With liquid control and a pressure channel, the range comes from the union of
                // that channel's ranges at the current atmosphere.
                if (Board.IsLiquidControl && ppc != null)
                {
                    autoRange = SetpointRangeCalculator.CalculateTPRangeSetpointRange(
                         ppc.CalculateUnionRange(atmosphere),
                         pressType, pUnit, Digits, atmosphere);
                }
                else
                {
                    // With exactly two online internal modules, the result spans both: for ranges
                    // of -100 to 200 and -50 to 300, the auto range becomes -100 to 300.
                    if (Board.InternalModules.Count == 2 && Board.InternalModules[0].IsOnline && Board.InternalModules[1].IsOnline)
                    {
                        //主检量程，含静压计算
                        var pr1 = new TPressureRange((Board.InternalModules[0] as PressureModule).Channel.CalculateUnionRange(atmosphere));
                        var setpointRange1 = SetpointRangeCalculator.CalculateTPRangeSetpointRange(pr1,
                                              pressType, pUnit, Digits, atmosphere);
                        var lrv1 = setpointRange1.LRV;
                        var urv1 = setpointRange1.URV;
                        //checker量程，含静压计算
                        var pr2 = new TPressureRange((Board.InternalModules[1] as PressureModule).Channel.CalculateUnionRange(atmosphere));
                        var setpointRange2 = SetpointRangeCalculator.CalculateTPRangeSetpointRange(pr2,
                                              pressType, pUnit, Digits, atmosphere);
                        var lrv2 = setpointRange2.LRV;
                        var urv2 = setpointRange2.URV;

                        //任何采用液柱的功能项一定比checker量程更小
                        var lrv = XMath.IsLess(lrv2, lrv1) ? lrv2 : lrv1;
                        var urv = XMath.IsGreater(urv1, urv2) ? urv1 : urv2;

                        // The combined range is built with an empty name from the widened bounds,
                        // the current type and unit, and Digits.
                        autoRange = new TPressureRange("", pressType, pUnit, lrv, urv, Digits);
                    }
                    else if (ppc != null)
                    {
                        // Otherwise a pressure channel's union range is used; if neither case
                        // applies, autoRange stays null.
                        autoRange = SetpointRangeCalculator.CalculateTPRangeSetpointRange(
                         ppc.CalculateUnionRange(atmosphere),
                         pressType, pUnit, Digits, atmosphere);
                    }
                }

                // When the item's channel is not a PressureChannel, the item's own inner range is
                // used instead of autoRange, and supply ability and setpoint limits are applied in
                // both cases.
                setpointRangeInfo = SetpointRangeCalculator.CalculateSetpointRange(supplyAbilityCalculator,
                    ppc == null ? SetpointRangeCalculator.CalculateTPRangeSetpointRange(pFuncItem.InnerRange,
                                                  pressType, pUnit, Digits, atmosphere)// 给checker使用的传感器量程
                                         : autoRange,
                                     atmosphere, ControlOption.SetpointLimits, Board);
            }
            else
            {
                // Manual mode always starts from the item's inner range.
                setpointRangeInfo = SetpointRangeCalculator.CalculateSetpointRange(supplyAbilityCalculator,
                    SetpointRangeCalculator.CalculateTPRangeSetpointRange(pFuncItem.InnerRange,
                                          pressType, pUnit, Digits, atmosphere),
                    atmosphere, ControlOption.SetpointLimits, Board);
            }
            // Both unlimited bounds are converted to kPa and forward-corrected for liquid column
            // and tare before the setpoint limits are applied.
            var lrvPa_kPa = ControllerHelper.CalculateForwardCorrectedValue_kPa_ForHeightAndTare(Board.IsLiquidControl,
                pressType, pFuncItem, Board.UnitConvertToKPa(setpointRangeInfo.LrvWithoutSetpointLimit, setpointRangeInfo.PUnit), atmosphere);
            var urvPa_kPa = ControllerHelper.CalculateForwardCorrectedValue_kPa_ForHeightAndTare(Board.IsLiquidControl,
              pressType, pFuncItem, Board.UnitConvertToKPa(setpointRangeInfo.UrvWithouSetpointLimit, setpointRangeInfo.PUnit), atmosphere);

            // The correction can reverse the order of the bounds, so they are sorted: corrected
            // values of 120 and 80 give 80 to 120.
            var lrv_kPa = Math.Min(lrvPa_kPa, urvPa_kPa);   // LRV的压力可能大，所以用URV的
            var urv_kPa = Math.Max(lrvPa_kPa, urvPa_kPa);
            // The bounds are converted back into the range's unit and rounded to its decimals, and
            // these values replace the limits computed earlier.
            setpointRangeInfo.LrvWithoutSetpointLimit = Math.Round(Board.UnitConvertFromKPa(lrv_kPa, setpointRangeInfo.PUnit), setpointRangeInfo.Decimals);
            setpointRangeInfo.UrvWithouSetpointLimit = Math.Round(Board.UnitConvertFromKPa(urv_kPa, setpointRangeInfo.PUnit), setpointRangeInfo.Decimals);
            setpointRangeInfo.Lrv = setpointRangeInfo.LrvWithoutSetpointLimit;
            setpointRangeInfo.Urv = setpointRangeInfo.UrvWithouSetpointLimit;

            //此处setpoint和前面ableController计算不一样，注意保留小数
            var setpointLimits = ControlOption.SetpointLimits;
            // Disabled or null setpoint limits leave the range unchanged.
            if (setpointLimits is not null && setpointLimits.Enabled)
            {
                var (lowerLimit, upLimit, unitMinIncrement, controllingInterval) = setpointLimits.GetSetpointLimits(pressType, pUnit, setpointRangeInfo.Decimals, Board);
                // Limits narrow the range only if they overlap it: a range of 0 to 700 with limits
                // of 100 to 500 becomes 100 to 500, while limits of 800 to 900 leave it at 0 to
                // 700.
                if (XMath.IsLess(lowerLimit, setpointRangeInfo.Urv) && XMath.IsGreater(upLimit, setpointRangeInfo.Lrv))
                {
                    setpointRangeInfo.Lrv = Math.Max(lowerLimit, setpointRangeInfo.Lrv);
                    setpointRangeInfo.Urv = Math.Min(upLimit, setpointRangeInfo.Urv);
                }
            }
            return setpointRangeInfo;
        }

        /// <summary>
        /// 上下电自检
        /// </summary>
        /// <param name="setProgress"></param>
        /// <param name="min">进度条下限</param>
        /// <param name="max">进度条上限</param>
        /// <param name="timeoutMilliseconds">超时时长</param>
        public virtual void StartPowerOnDiagnosis(Func<int, int> setProgress, int min, int max, int timeoutMilliseconds)
        {
            // This base version reports 100 at once and ignores min, max and the timeout; derived
            // controllers can override it to run real diagnostics.
            setProgress.Invoke(100);
        }
        
        /// <summary>
        /// First access creates the kPa Statistics instance through the lazy field, and later reads
        /// return that same instance.
        /// </summary>
        public Statistics Statistics { get => _LazyStatistics.Value; }

    }
}
