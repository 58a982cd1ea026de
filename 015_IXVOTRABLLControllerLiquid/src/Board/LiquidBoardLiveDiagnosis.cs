using IXVOTRA.BLL.Controller.Board;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    /// <summary>
    /// The liquid board's live diagnosis: the base checks on the board's target and pressure; the
    /// pump source (Pin) is enough while it is at least the target.
    /// </summary>
    public class LiquidBoardLiveDiagnosis : BoardLiveDiagnosis
    {
        public override void Execute(ControlBoard board)
        {
            var lv = ((LiquidControlBoard)board).Livedata;
            var pm = board.ControllingModule;
            double span_kPa = pm?.Channel?.Range == null ? 0 : board.UnitConvertToKPa(pm.Channel.Range.Span, pm.Channel.Range.Unit);
            InternalExecute(new IntExecuteParams
            {
                Calculator = board.PressureChangeCalculator,
                CtrlStatus = board.Status,
                Target_kPa = lv.Target,
                Pressure_kPa = lv.Pressure,
                IsPinPressureEnough = lv.PumpSourcePressure >= lv.Target,
                RangeSpan_kPa = span_kPa,
                Stable = board.IsControllingStabled,
                StableToleranceFS = span_kPa > 0 ? board.ControllingStability.StabilityValue * 100 / span_kPa : 0,
                SlewRatekPaPerSeconds = board.TargetParams.TargetSettings?.ControlSlewRate?.SlewRate_kPa_sec_ForControlCommand ?? 0,
            });
        }
    }
}
