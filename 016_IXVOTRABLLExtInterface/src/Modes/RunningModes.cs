using System;
using IXVOTRA.BLL.Controller;
using IXVOTRA.Common.Enum;
using Obdalio.Core;
using Obdalio.Core.Switch;

namespace IXVOTRA.BLL.ExtInterface.Modes
{
    /// <summary>
    /// How an output is run. SwitchStatus is the level of a fixed-level mode, or for a mode that follows
    /// the controller the level while active (Off inverts).
    /// </summary>
    public abstract class BaseRunningMode
    {
        public ExtendInterfaceRunningMode Mode { get; }
        public SwitchStatus SwitchStatus { get; }
        public bool IsOn => SwitchStatus == SwitchStatus.On;
        /// <summary>False for fixed-level modes, whose output is set by hand, remotely or by the board.</summary>
        public virtual bool IsAutoExecute => true;

        protected BaseRunningMode(ExtendInterfaceRunningMode mode, SwitchStatus switchStatus)
        {
            Mode = mode;
            SwitchStatus = switchStatus;
        }

        public virtual bool IsActive(BaseController controller) => false;
    }

    public class ManualRunningMode : BaseRunningMode
    {
        public ManualRunningMode(SwitchStatus switchStatus) : base(ExtendInterfaceRunningMode.Manual, switchStatus) { }
        public override bool IsAutoExecute => false;
    }

    /// <summary>Set by remote requests.</summary>
    public class RemoteControlRunningMode : BaseRunningMode
    {
        public RemoteControlRunningMode(SwitchStatus switchStatus) : base(ExtendInterfaceRunningMode.Manual_RemoteControl, switchStatus) { }
        public override bool IsAutoExecute => false;
    }

    /// <summary>The liquid board drives the load volume expander valve.</summary>
    public class LoadVolumeExpanderMode : BaseRunningMode
    {
        public LoadVolumeExpanderMode(SwitchStatus switchStatus) : base(ExtendInterfaceRunningMode.LoadVolumeExpander, switchStatus) { }
        public override bool IsAutoExecute => false;
    }

    /// <summary>Metrology type selection: a fixed level on the DRV outputs.</summary>
    public class MeteorologyTypeMode : BaseRunningMode
    {
        public MeteorologyTypeMode(SwitchStatus switchStatus) : base(ExtendInterfaceRunningMode.Meteorology, switchStatus) { }
        public override bool IsAutoExecute => false;
    }

    /// <summary>Active while any selected system status holds.</summary>
    public class StatusRunningMode : BaseRunningMode
    {
        public bool IsControllingStatusSelected { get; set; }
        public bool IsMeasuringStatusSelected { get; set; }
        public bool IsVentingStatusSelected { get; set; }
        public bool IsStabledStatusSelected { get; set; }
        public bool IsUnStabledStatusSelected { get; set; }
        public bool IsOverrangedStatusSelected { get; set; }
        public bool IsVaccumSupplyPressureOverrangeSelected { get; set; }
        public bool IsPositiveSupplyPressureOverrangeSelected { get; set; }

        public StatusRunningMode(SwitchStatus switchStatus) : base(ExtendInterfaceRunningMode.Status, switchStatus) { }

        public override bool IsActive(BaseController controller)
        {
            var status = controller.Status;
            bool controlling = status == ControllerRunningStatus.Control;
            return (IsControllingStatusSelected && controlling)
                || (IsMeasuringStatusSelected && status == ControllerRunningStatus.Measure)
                || (IsVentingStatusSelected && status == ControllerRunningStatus.Vent)
                || (IsStabledStatusSelected && controlling && controller.IsControlStable)
                || (IsUnStabledStatusSelected && controlling && !controller.IsControlStable)
                || (IsOverrangedStatusSelected && controller.SelectedControllingFuncItem != null && controller.IsOverRange)
                || (IsVaccumSupplyPressureOverrangeSelected && controller.IsVaccumSupplyPressureOverRange)
                || (IsPositiveSupplyPressureOverrangeSelected && controller.IsPositiveSupplyPressureOverRange);
        }
    }

    /// <summary>
    /// Switches on one threshold (no dead band): active while the reference value is below it
    /// (isActiveBelow) or above it. ControllingVacuum reads the target while controlling.
    /// </summary>
    public class SwitchWithoutDeadbandRunningMode : BaseRunningMode
    {
        public ExtendInterfaceRefProcessVariable RefProcessVariable { get; }
        public double Threshold_kPa { get; }
        public bool IsActiveBelow { get; }

        public SwitchWithoutDeadbandRunningMode(SwitchStatus switchStatus, ExtendInterfaceRefProcessVariable refProcessVariable, double threshold_kPa, bool isActiveBelow)
            : base(ExtendInterfaceRunningMode.SwitchWithouDeadband, switchStatus)
        {
            RefProcessVariable = refProcessVariable;
            Threshold_kPa = threshold_kPa;
            IsActiveBelow = isActiveBelow;
        }

        public override bool IsActive(BaseController controller)
        {
            var board = controller.Board;
            double value;
            switch (RefProcessVariable)
            {
                case ExtendInterfaceRefProcessVariable.VSupply: value = board.BoardLiveData?.VSupply_kPa ?? double.NaN; break;
                case ExtendInterfaceRefProcessVariable.Supply: value = board.BoardLiveData?.Supply_kPa ?? double.NaN; break;
                case ExtendInterfaceRefProcessVariable.Target: value = controller.TargetPresssure_kPa; break;
                case ExtendInterfaceRefProcessVariable.ControllingVacuum:
                    if (controller.Status != ControllerRunningStatus.Control) return false;
                    value = controller.IsAbsolute ? controller.TargetPresssure_kPa - board.GetAtmosphere_kPa_Abs() : controller.TargetPresssure_kPa;
                    break;
                default: value = controller.PressurekPa; break;
            }
            if (double.IsNaN(value)) return false;
            return IsActiveBelow ? value < Threshold_kPa : value > Threshold_kPa;
        }
    }

    /// <summary>Active while controlling to a target above atmosphere.</summary>
    public class PositiveSupplyRunningMode : BaseRunningMode
    {
        public PositiveSupplyRunningMode() : base(ExtendInterfaceRunningMode.PositiveSupply, SwitchStatus.On) { }

        public override bool IsActive(BaseController controller)
        {
            if (controller.Status != ControllerRunningStatus.Control) return false;
            double target = controller.TargetPresssure_kPa;
            return (controller.IsAbsolute ? target - controller.Board.GetAtmosphere_kPa_Abs() : target) > 0;
        }
    }

    /// <summary>Gas controllers: the separator's drain valve opens while venting or exhausting.</summary>
    public class GasLiquidSeparatorRunningMode : BaseRunningMode
    {
        public GasLiquidSeparatorRunningMode() : base(ExtendInterfaceRunningMode.GasLiquidSeparator, SwitchStatus.On) { }

        public override bool IsActive(BaseController controller)
            => controller.Status == ControllerRunningStatus.Vent || controller.Status == ControllerRunningStatus.Exhaust;
    }

    /// <summary>
    /// Liquid controllers: the zero-returner valve may open while the gauge pressure is within the option's
    /// limit and, where a change-rate limit is set, changes no faster than it.
    /// </summary>
    public class ZeroReturnerRunningMode : BaseRunningMode
    {
        public ZeroReturnerOption Option { get; }

        public ZeroReturnerRunningMode(ZeroReturnerOption option) : base(ExtendInterfaceRunningMode.ZeroReturner, SwitchStatus.On) => Option = option;

        public override bool IsActive(BaseController controller)
        {
            var board = controller.Board;
            double p_kPa_G = board.FilteredPressure_kPa_G;
            if (double.IsNaN(p_kPa_G) || p_kPa_G > Option.OpenedLimitPressurekPa)
                return false;
            if (Option.PressureChangeRateCalcTimeSeconds <= 0)
                return true;
            double rate = board.PressureChangeCalculator.CalculatePeaktoPeakPressurekPa(Option.PressureChangeRateCalcTimeSeconds) / Option.PressureChangeRateCalcTimeSeconds;
            return rate <= Option.PressureChangeRateLimit_kPaPerSecond;
        }
    }

    public class ZeroReturnerOption
    {
        /// <summary>Gauge pressure in kPa at or below which the valve may open.</summary>
        public double OpenedLimitPressurekPa { get; set; }
        public int OpenedHoldingTimeSeconds { get; set; }
        public int PressureChangeRateCalcTimeSeconds { get; set; }
        public double PressureChangeRateLimit_kPaPerSecond { get; set; }
        public PressureMedium Medium { get; set; }

        /// <summary>Gas media also get a change-rate limit of 1 kPa/s over 3 s; all hold the valve 120 s.</summary>
        public static ZeroReturnerOption GetDefaultOption(PressureMedium medium, double openedLimitPressurekPa)
        {
            var option = new ZeroReturnerOption { Medium = medium, OpenedLimitPressurekPa = openedLimitPressurekPa, OpenedHoldingTimeSeconds = 120 };
            if (medium == PressureMedium.Gas)
            {
                option.PressureChangeRateLimit_kPaPerSecond = 1;
                option.PressureChangeRateCalcTimeSeconds = 3;
            }
            return option;
        }
    }
}
