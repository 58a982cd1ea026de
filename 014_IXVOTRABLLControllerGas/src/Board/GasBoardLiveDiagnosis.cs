/*
 * Converts the live target and pressure to gauge, runs the base checks, then splits their results
 * by supply adequacy and by the side of ambient, and adds the supply and venting checks. It must
 * be called on every diagnosis cycle: _VentStartTick keeps the start of the current venting
 * between calls, and any other status clears it.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Controller.Gas.Board
{
    /// <summary>
    /// The gas board's live diagnosis: the base checks (unstable control, target unreachable, over
    /// target) split by the supplies (S1 positive, S2 vacuum) and the side of ambient, plus the
    /// supply and vent checks. Pressures are compared as gauge kPa.
    /// </summary>
    public class GasBoardLiveDiagnosis : BoardLiveDiagnosis
    {
        public bool IsControlUnstableWithSupplyEnough { get; private set; }
        public bool IsControlUnstableWithS1NotEnough { get; private set; }
        public bool IsControlUnstableWithS2NotEnough { get; private set; }
        public bool IsHPMAndLPMPositonMismatch { get; private set; }
        public bool IsPSupplyInsufficient { get; private set; }
        public bool IsVSupplyInsufficient { get; private set; }
        public bool IsSupplyOverPressure { get; private set; }
        public bool IsTargetUnreachableInPressureRiseWithS1Enough { get; private set; }
        public bool IsTargetUnreachableInPressureRiseWithS1NotEnough { get; private set; }
        public bool IsTargetUnreachableInPressureRiseWithNegative { get; private set; }
        public bool IsTargetUnreachableInPressureDropWithS2Enough { get; private set; }
        public bool IsTargetUnreachableInPressureDropWithS2NotEnough { get; private set; }
        public bool IsTargetUnreachableInPressureDropWithPositive { get; private set; }
        public bool IsTargetUnreachedProtection { get; private set; }
        public bool IsVentAbnormal_PressureDropSlow { get; private set; }
        public bool IsVentAbnormal_VentValveAbnormal { get; private set; }

        /// <summary>
        /// -1 means no venting is being timed.
        /// </summary>
        long _VentStartTick = -1;

        public override void Execute(ControlBoard board)
        {
            var gasBoard = (GasControlBoard)board;
            var lv = gasBoard.Livedata;
            // In absolute mode the barometric reading is subtracted; for example a target of 150
            // with BPM at 101 gives 49 kPa gauge.
            double atm = lv.CtrllingPressureType == Obdalio.Core.PressureType.Absolute ? lv.BPMPressure_kPa_Abs : 0;
            double target_G = lv.Target - atm, pressure_G = lv.Pressure - atm;
            // For example, a target of -30 gauge with the vacuum supply online at -80 makes
            // s2Enough true.
            bool s1Enough = lv.PSupplyOnline && lv.PSupply_kPa > target_G;
            bool s2Enough = lv.VSupplyOnline && lv.VSupply_kPa < target_G;
            var pm = board.ControllingModule;
            // 0 when there is no controlling module or it has no range.
            double span_kPa = pm?.Channel?.Range == null ? 0 : board.UnitConvertToKPa(pm.Channel.Range.Span, pm.Channel.Range.Unit);

            // The base checks must run first; the base flags read below are the results of this
            // call.
            InternalExecute(new IntExecuteParams
            {
                Calculator = board.PressureChangeCalculator,
                CtrlStatus = board.Status,
                Target_kPa = lv.Target,
                Pressure_kPa = lv.Pressure,
                IsPinPressureEnough = s1Enough,
                RangeSpan_kPa = span_kPa,
                Stable = board.IsControllingStabled,
                StableToleranceFS = span_kPa > 0 ? board.ControllingStability.StabilityValue * 100 / span_kPa : 0,
                SlewRatekPaPerSeconds = board.TargetParams.TargetSettings?.ControlSlewRate?.SlewRate_kPa_sec_ForControlCommand ?? 0,
            });

            // Combines both base rise results, so the negative-pressure case does not depend on
            // the supply.
            bool rise = IsTargetUnreachableInPressureRiseWithPinEnough || IsTargetUnreachableInPressureRiseWithPinNoEnough;
            // The unstable cases do not overlap: a short S1 takes precedence, and S2 counts only
            // when S1 is enough.
            IsControlUnstableWithSupplyEnough = IsControlUnstable && s1Enough && s2Enough;
            IsControlUnstableWithS1NotEnough = IsControlUnstable && !s1Enough;
            IsControlUnstableWithS2NotEnough = IsControlUnstable && s1Enough && !s2Enough;
            // At exactly 0 gauge, a rise case falls on the non-negative side and a drop case on
            // the non-positive side.
            IsTargetUnreachableInPressureRiseWithS1Enough = IsTargetUnreachableInPressureRiseWithPinEnough && pressure_G >= 0;
            IsTargetUnreachableInPressureRiseWithS1NotEnough = IsTargetUnreachableInPressureRiseWithPinNoEnough && pressure_G >= 0;
            IsTargetUnreachableInPressureRiseWithNegative = rise && pressure_G < 0;
            IsTargetUnreachableInPressureDropWithPositive = IsTargetUnreachableInPressureDrop && pressure_G > 0;
            IsTargetUnreachableInPressureDropWithS2Enough = IsTargetUnreachableInPressureDrop && pressure_G <= 0 && s2Enough;
            IsTargetUnreachableInPressureDropWithS2NotEnough = IsTargetUnreachableInPressureDrop && pressure_G <= 0 && !s2Enough;
            IsHPMAndLPMPositonMismatch = gasBoard.IsHPMAndLPMRangeMismatch;
            IsSupplyOverPressure = board.IsPositiveSupplyPressureOverRange;
            bool controlling = board.Status == ControllerRunningStatus.Control;
            // Counts only while controlling and only for the supply on the target's side: target
            // 200 gauge with PSupply online at 150 gives true.
            IsPSupplyInsufficient = controlling && target_G > 0 && lv.PSupplyOnline && lv.PSupply_kPa < target_G;
            IsVSupplyInsufficient = controlling && target_G < 0 && lv.VSupplyOnline && lv.VSupply_kPa > target_G;

            // Venting for a whole statistics window while still away from ambient, with the pressure
            // hardly moving: with the vent valve open the valve is at fault, else the drop is slow.
            bool stuck = false;
            // Timing starts on the first venting call, and any other status clears it, so each
            // venting is timed from its own start.
            if (board.Status != ControllerRunningStatus.Vent)
                _VentStartTick = -1;
            else if (_VentStartTick < 0)
                _VentStartTick = Environment.TickCount64;
            else if (Environment.TickCount64 - _VentStartTick >= Option.PressureChangingTimeSeconds * 1000 && Math.Abs(pressure_G) > Option.PressureMoreThanTarget_KPa)
                stuck = board.PressureChangeCalculator.CalculatePeaktoPeakPressurekPa((int)Option.PressureChangingTimeSeconds, ControllerRunningStatus.Vent) < Option.PressureMoreThanTarget_KPa * Option.ControlSlewRateRatio;
            // stuck stays false until the window has elapsed; for example, with a 10 s window, a 2
            // kPa threshold and a 0.5 ratio, venting at 30 gauge with under 1 kPa peak to peak
            // sets it, and the vent valve bit chooses the flag.
            IsVentAbnormal_VentValveAbnormal = stuck && lv.VVentState;
            IsVentAbnormal_PressureDropSlow = stuck && !lv.VVentState;
        }
    }
}
