/*
 * Derives setpoint ranges. CalculateTPRangeSetpointRange widens a sensor range by 5% of each
 * bound's magnitude and expresses it in another unit and pressure type. CalculateSetpointRange
 * intersects a setpoint range with the pump ability from PressureSupplyAbilityCalculator. It then
 * narrows the result further by any enabled SetpointLimits and returns both versions in a
 * SetpointRangeInfo.
 */
using System;
using Obdalio.Business;
using Obdalio.Business.Pressure;
using Obdalio.Core;
using Obdalio.DotNetEx;
using IXVOTRA.Common;
using IXVOTRA.Common.Helper;

namespace IXVOTRA.BLL.Controller.Calculator
{
    public static partial class SetpointRangeCalculator
    {
        public const double SetpointRange_Limit_Ratio = 1.05;

        /// <summary>
        /// Each bound is pushed outward by this fraction of its own magnitude, so LRV and URV widen
        /// by different amounts.
        /// </summary>
        public const double TPressureRange_SetpointRange_Limit_Ratio = 0.05;

        /// <summary>由传感器量程具体值计算设定值量程范围
        /// </summary>
        public static TPressureRange CalculateTPRangeSetpointRange(TPressureRange srcRange,
            PressureType newPType,
            PressureUnit newPUnit,
            int newDigits,
            double atmosphere_kPa_Abs = 100)
        {
            double newLrv = 0;
            double newUrv = 0;

            double lrv_kPa = 0;
            double urv_kPa = 0;

            lrv_kPa = UnitConvertHelper.UnitConvert(srcRange.LRV, srcRange.Unit, PressureUnit.kPa, srcRange.PType, atmosphere_kPa_Abs);
            urv_kPa = UnitConvertHelper.UnitConvert(srcRange.URV, srcRange.Unit, PressureUnit.kPa, srcRange.PType, atmosphere_kPa_Abs);

            // The widening happens in kPa: -100..700 kPa becomes -105..735, and a bound of 0 does
            // not move.
            lrv_kPa -= Math.Abs(lrv_kPa) * TPressureRange_SetpointRange_Limit_Ratio;
            urv_kPa += Math.Abs(urv_kPa) * TPressureRange_SetpointRange_Limit_Ratio;

            // A change of type shifts both bounds by the given atmosphere. Going from non-absolute
            // to absolute adds it; going from absolute to gauge subtracts it. So -105..735 gauge
            // at 100 kPa becomes -5..835 absolute. Other combinations are not shifted.
            if (srcRange.PType != PressureType.A && newPType == PressureType.A)
            {
                lrv_kPa += atmosphere_kPa_Abs;
                urv_kPa += atmosphere_kPa_Abs;
            }
            else if (srcRange.PType == PressureType.A && newPType == PressureType.G)
            {
                lrv_kPa -= atmosphere_kPa_Abs;
                urv_kPa -= atmosphere_kPa_Abs;
            }

            newLrv = UnitConvertHelper.UnitConvert(lrv_kPa, PressureUnit.kPa, newPUnit, newPType, atmosphere_kPa_Abs);
            newUrv = UnitConvertHelper.UnitConvert(urv_kPa, PressureUnit.kPa, newPUnit, newPType, atmosphere_kPa_Abs);

            if (newLrv > newUrv)
            {
                var ar = newUrv;
                newUrv = newLrv;
                newLrv = ar;
            }

            // Negative values are raised to 0 only for absolute FSU units; for such a unit,
            // -5..835 becomes 0..835.
            if (newPType == PressureType.A && newPUnit.PUnitType == PressureUnitType.FSU)
            {
                if (newLrv < 0)
                {
                    newLrv = 0;
                }
                if (newUrv < 0)
                {
                    newUrv = 0;
                }
            }

            return new TPressureRange("", newPType, newPUnit, newLrv, newUrv, newDigits); ;
        }

        public static SetpointRangeInfo CalculateSetpointRange(
            PressureSupplyAbilityCalculator pressureSupplyAbilityCalculator,
            TPressureRange pM_SetPoint_Range,
            double atmosphere_kPa_abs,
            SetpointLimits setpointLimits,
            IXVOTRA.BLL.Controller.Board.ControlBoard board)
        {
            var digits = pM_SetPoint_Range.Decimals;
            var pUnit = pM_SetPoint_Range.PUnit;
            var pType = pM_SetPoint_Range.PType;

            var lrv = Math.Round(pM_SetPoint_Range.LRV, digits);
            var urv = Math.Round(pM_SetPoint_Range.URV, digits);

            // This uses the first GetPressureSupplyAbility overload, so the pump bounds are
            // shifted by the atmosphere and clamped at zero for absolute types.
            pressureSupplyAbilityCalculator.GetPressureSupplyAbility(pUnit, pType, atmosphere_kPa_abs, out double abilityLower, out double abilityUpper);

            if (abilityLower > abilityUpper)
            {
                var ab = abilityLower;
                abilityLower = abilityUpper;
                abilityUpper = ab;
            }

            abilityLower = XMath.Ceiling(abilityLower, digits);
            abilityUpper = XMath.Floor(abilityUpper, digits);
            //根据：传感器量程 与 气源范围对设定范围进行约束

            var lrv_WithSetpointLimit = abilityLower > lrv ? abilityLower : lrv;
            // lrv and urv become the overlap of the setpoint range and the pump ability; for
            // example, -100..700 with an ability of -96.3..600 gives -96.3..600.
            lrv = lrv_WithSetpointLimit;

            var urv_WithSetpointLimit = abilityUpper < urv ? abilityUpper : urv;
            urv = urv_WithSetpointLimit;

            var alarm_Lrv = Double.NegativeInfinity;
            var alarm_Urv = Double.PositiveInfinity;
            // Limits apply only when present and Enabled. Each limit is used only if it does not
            // cross the opposite bound; a lower limit of 650 against a urv of 600 is ignored.
            // Otherwise the lower becomes max(limit, lrv) and the upper min(limit, urv).
            if (setpointLimits != null && setpointLimits.Enabled)
            {
                var setpointSpan = setpointLimits.GetSetpointLimits(pType, pUnit, digits, board);

                if (XMath.IsLessEqual(setpointSpan.Lower, urv))
                {
                    lrv_WithSetpointLimit = setpointSpan.Lower < lrv ? lrv : setpointSpan.Lower;
                }

                if (XMath.IsGreaterEqual(setpointSpan.Upper, lrv))
                {
                    urv_WithSetpointLimit = setpointSpan.Upper > urv ? urv : setpointSpan.Upper;
                }
                alarm_Lrv = setpointSpan.Alarm_Lower;
                alarm_Urv = setpointSpan.Alarm_Upper;
            }
            // Lrv and Urv receive the limited range; the WithoutSetpointLimit pair receives the
            // range narrowed only by the pump ability.
            return new SetpointRangeInfo(pType, pUnit, digits, lrv_WithSetpointLimit, urv_WithSetpointLimit, lrv, urv, alarm_Lrv, alarm_Urv);
        }
    }
}
