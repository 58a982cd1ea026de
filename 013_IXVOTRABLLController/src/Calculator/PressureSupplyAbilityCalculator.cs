/*
 * Computes the lowest and highest pressure a pump can supply, in the caller's unit and pressure
 * type. The inputs are two absolute kPa abilities and a liquid-or-gas flag, all fixed at
 * construction. The first GetPressureSupplyAbility overload converts through UnitConvertHelper and
 * shifts the vacuum bound by the current atmosphere. The second overload hands off, by the flag,
 * to a gas or a liquid routine; each picks bounds by a calculation type and converts them through
 * the stored ControlBoard. Every path first sets both outputs to NaN, returns false on a null unit
 * or Unknown type, and swaps the bounds so lower never exceeds upper.
 */
using Obdalio.Core;
using Obdalio.DotNetEx;
using IXVOTRA.Common.Helper;
using IXVOTRA.BLL.Controller.Board;

namespace IXVOTRA.BLL.Controller.Calculator
{
    public class PressureSupplyAbilityCalculator
    {
        /// <summary>
        /// Vacuum ability in absolute kPa; the Standard calculations and the first overload take
        /// the lower bound from it.
        /// </summary>
        public double InternalpumpVacuumabilityAbs_kPa { get; private set; }
        /// <summary>
        /// High ability in absolute kPa; gauge results subtract a fixed 100 from it, so 700 gives
        /// an upper bound of 600 kPa gauge.
        /// </summary>
        public double InternalpumpHighabilityAbs_kPa { get; private set; }
        /// <summary>
        /// True selects the liquid formulas in both overloads; false selects the gas formulas.
        /// </summary>
        public bool IsLiquidBoard { get; private set; }
        /// <summary>
        /// Only the second overload's routines use this board, to convert kPa values; the first
        /// overload converts through UnitConvertHelper instead.
        /// </summary>
        public IXVOTRA.BLL.Controller.Board.ControlBoard Board { get; private set; }

        /// <summary>Construct a PressureSupplyAbilityCalculator
        /// </summary>
        /// <param name="isLiquidBoard">true = liquid board;false = gas board</param>
        /// <param name="internalpumpVacuumabilityAbs_kPa">the Absolute value of internalpump vacuumability,kPa</param>
        /// <param name="internalpumpHighabilityAbs_kPa">the Absolute value of internalpump high ability,kPa</param>
        public PressureSupplyAbilityCalculator(bool isLiquidBoard, double internalpumpVacuumabilityAbs_kPa, double internalpumpHighabilityAbs_kPa, ControlBoard board)
        {
            this.IsLiquidBoard = isLiquidBoard;
            this.InternalpumpVacuumabilityAbs_kPa = internalpumpVacuumabilityAbs_kPa;
            this.InternalpumpHighabilityAbs_kPa = internalpumpHighabilityAbs_kPa;
            Board = board;
        }

        /// <summary>一般情况下根据内部气源，设定范围约束（软件原有机制）
        /// </summary>
        public bool GetPressureSupplyAbility(PressureUnit targetUnit, PressureType targetPType, double atmosphere_kPa_abs, out double pumpAbilityLower, out double pumpAbilityUpper)
        {
            // Both bounds start as NaN, so an early false return leaves no usable range.
            pumpAbilityLower = pumpAbilityUpper = double.NaN;

            if (targetUnit == null || targetPType == PressureType.Unknown) return false;

            // For an absolute target, a liquid board moves the vacuum bound from a 100 kPa
            // reference onto the current atmosphere: vacuum 5 with atmosphere 101.3 gives 5 - 100
            // + 101.3 = 6.3 kPa. A gas board uses 5 as it is.
            if (targetPType == PressureType.A)//绝压类型设置范围
            {
                if (IsLiquidBoard)
                {
                    pumpAbilityLower = UnitConvertHelper.UnitConvert(InternalpumpVacuumabilityAbs_kPa - 100 + atmosphere_kPa_abs, PressureUnit.kPa, targetUnit, PressureType.A, atmosphere_kPa_abs);
                }
                else
                {
                    pumpAbilityLower = UnitConvertHelper.UnitConvert(InternalpumpVacuumabilityAbs_kPa, PressureUnit.kPa, targetUnit, PressureType.A, atmosphere_kPa_abs);
                }
                pumpAbilityUpper = UnitConvertHelper.UnitConvert(InternalpumpHighabilityAbs_kPa, PressureUnit.kPa, targetUnit, PressureType.A, atmosphere_kPa_abs);
            }
            else
            {
                // For a gauge target, the liquid vacuum bound is taken against a fixed 100 kPa, so
                // 5 gives -95. The gas bound is taken against the actual atmosphere, so 5 at 101.3
                // gives -96.3. The upper bound uses 100 in both cases, so 700 gives 600.
                if (IsLiquidBoard)
                {
                    pumpAbilityLower = UnitConvertHelper.UnitConvert(InternalpumpVacuumabilityAbs_kPa - 100, PressureUnit.kPa, targetUnit, PressureType.G, atmosphere_kPa_abs);
                }
                else
                {
                    pumpAbilityLower = UnitConvertHelper.UnitConvert(InternalpumpVacuumabilityAbs_kPa - atmosphere_kPa_abs, PressureUnit.kPa, targetUnit, PressureType.G, atmosphere_kPa_abs);
                }
                pumpAbilityUpper = UnitConvertHelper.UnitConvert(InternalpumpHighabilityAbs_kPa - 100, PressureUnit.kPa, targetUnit, PressureType.G, atmosphere_kPa_abs);
            }

            // This swap puts the bounds in order whatever values the two stored abilities hold.
            if (pumpAbilityLower > pumpAbilityUpper)
            {
                var t = pumpAbilityUpper;
                pumpAbilityUpper = pumpAbilityLower;
                pumpAbilityLower = t;
            }

            // Absolute results are clamped at zero after the swap, so a negative bound becomes 0
            // and the order still holds.
            if (targetPType == PressureType.A)
            {
                if (pumpAbilityLower < 0) pumpAbilityLower = 0;
                if (pumpAbilityUpper < 0) pumpAbilityUpper = 0;
            }

            return true;
        }

        /// <summary>根据压力测试模块的压力类型设置范围约束
        ///  需求文档中：请参看气源能力通用原则.xlsx
        /// </summary>
        public bool GetPressureSupplyAbility(PressureSupplyAbilityCalcType pumpAbilityCalcType, PressureUnit targetUnit, PressureType targetPType, double atmosphere_kPa_abs, out double pumpAbilityLower, out double pumpAbilityUpper)
        {
            // Unlike the first overload, the bounds here depend on the calculation type. They are
            // converted with Board.UnitConvertFromKPa, and negative absolute results are not
            // clamped at zero.
            if (this.IsLiquidBoard)
            {
                return InternalGetPressureSupplyAbilityForLiquid(pumpAbilityCalcType, targetUnit, targetPType, atmosphere_kPa_abs, out pumpAbilityLower, out pumpAbilityUpper);
            }
            else
            {
                return InternalGetPressureSupplyAbilityForGas(pumpAbilityCalcType, targetUnit, targetPType, atmosphere_kPa_abs, out pumpAbilityLower, out pumpAbilityUpper);
            }
        }

        /// <summary>
        /// Gas-board bounds for each calculation type. atmosphere_kPa affects only the gauge lower
        /// bound, and only in Standard and Extend.
        /// </summary>
        private bool InternalGetPressureSupplyAbilityForGas(PressureSupplyAbilityCalcType pumpAbilityCalcType, PressureUnit targetUnit, PressureType targetPType, double atmosphere_kPa, out double pressureSupplyAbilityLower, out double pressureSupplyAbilityUpper)
        {
            pressureSupplyAbilityLower = pressureSupplyAbilityUpper = double.NaN;

            if (targetUnit == null || targetPType == PressureType.Unknown) return false;

            bool ret = true;

            switch (pumpAbilityCalcType)
            {
                case PressureSupplyAbilityCalcType.Standard:
                    if (targetPType == PressureType.A)
                    {
                        pressureSupplyAbilityLower = this.Board.UnitConvertFromKPa(InternalpumpVacuumabilityAbs_kPa, targetUnit);
                        pressureSupplyAbilityUpper = this.Board.UnitConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                    }
                    else
                    {
                        // The gauge vacuum bound scales the 100 kPa-referenced value by
                        // atmosphere/100. Vacuum 5 with atmosphere 101.3 gives 101.3 * (5 - 100) /
                        // 100 = -96.235 kPa.
                        pressureSupplyAbilityLower = this.Board.UnitConvertFromKPa(((atmosphere_kPa * (InternalpumpVacuumabilityAbs_kPa - 100)) / 100), targetUnit);
                        pressureSupplyAbilityUpper = this.Board.UnitConvertFromKPa((InternalpumpHighabilityAbs_kPa - 100), targetUnit);
                    }
                    break;
                // Extend ignores the vacuum ability: the lower bound is 0 absolute, or minus the
                // current atmosphere in gauge (-101.3 at 101.3 kPa).
                case PressureSupplyAbilityCalcType.Extend:
                    if (targetPType == PressureType.A)
                    {
                        pressureSupplyAbilityLower = 0;
                        pressureSupplyAbilityUpper = this.Board.UnitConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                    }
                    else
                    {
                        pressureSupplyAbilityLower = this.Board.UnitConvertFromKPa(-atmosphere_kPa, targetUnit);
                        pressureSupplyAbilityUpper = this.Board.UnitConvertFromKPa((InternalpumpHighabilityAbs_kPa - 100), targetUnit);
                    }
                    break;
                // Norminal matches Extend for absolute targets, but its gauge lower bound is a
                // fixed -100 kPa rather than minus the atmosphere.
                case PressureSupplyAbilityCalcType.Norminal:
                    if (targetPType == PressureType.A)
                    {
                        pressureSupplyAbilityLower = 0;
                        pressureSupplyAbilityUpper = this.Board.UnitConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                    }
                    else
                    {
                        pressureSupplyAbilityLower = this.Board.UnitConvertFromKPa(-100, targetUnit);
                        pressureSupplyAbilityUpper = this.Board.UnitConvertFromKPa(InternalpumpHighabilityAbs_kPa - 100, targetUnit);
                    }
                    break;
                default:
                    ret = false;
                    break;
            }

            // Comparisons with NaN are false, so the NaN bounds left by the default case pass
            // through unchanged.
            if (pressureSupplyAbilityLower > pressureSupplyAbilityUpper)
            {
                var an = pressureSupplyAbilityLower;
                pressureSupplyAbilityLower = pressureSupplyAbilityUpper;
                pressureSupplyAbilityUpper = an;
            }

            return ret;
        }

        /// <summary>
        /// Liquid-board bounds. Standard uses the same formulas as the gas routine. Extend and
        /// Norminal give the same range: from 100 kPa absolute (0 gauge) up to the high ability.
        /// </summary>
        private bool InternalGetPressureSupplyAbilityForLiquid(PressureSupplyAbilityCalcType pumpAbilityCalcType, PressureUnit targetUnit, PressureType targetPType, double atmosphere_kPa, out double pumpAbilityLower, out double pumpAbilityUpper)
        {
            pumpAbilityLower = pumpAbilityUpper = double.NaN;

            if (targetUnit == null || targetPType == PressureType.Unknown) return false;

            bool ret = true;

            switch (pumpAbilityCalcType)
            {
                case PressureSupplyAbilityCalcType.Standard:
                    if (targetPType == PressureType.A)
                    {
                        pumpAbilityLower = this.Board.UnitConvertFromKPa(InternalpumpVacuumabilityAbs_kPa, targetUnit);
                        pumpAbilityUpper = this.Board.UnitConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                    }
                    else
                    {
                        // Same atmosphere-scaled gauge vacuum bound as in the gas Standard case.
                        pumpAbilityLower = this.Board.UnitConvertFromKPa(((atmosphere_kPa * (InternalpumpVacuumabilityAbs_kPa - 100)) / 100), targetUnit); ;
                        pumpAbilityUpper = this.Board.UnitConvertFromKPa((InternalpumpHighabilityAbs_kPa - 100), targetUnit);
                    }
                    break;
                case PressureSupplyAbilityCalcType.Extend:
                    if (targetPType == PressureType.A)
                    {
                        // This 100 kPa is converted to targetUnit.
                        pumpAbilityLower = this.Board.UnitConvertFromKPa(100, targetUnit);
                        pumpAbilityUpper = this.Board.UnitConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                    }
                    else
                    {
                        // atmosphere_kPa is unused here, so the gauge lower bound is 0 whatever
                        // the atmosphere.
                        pumpAbilityLower = this.Board.UnitConvertFromKPa(0, targetUnit);
                        pumpAbilityUpper = this.Board.UnitConvertFromKPa((InternalpumpHighabilityAbs_kPa - 100), targetUnit);
                    }
                    break;
                case PressureSupplyAbilityCalcType.Norminal:
                    if (targetPType == PressureType.A)
                    {
                        pumpAbilityLower = this.Board.UnitConvertFromKPa(100, targetUnit);
                        pumpAbilityUpper = this.Board.UnitConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                    }
                    else
                    {
                        pumpAbilityLower = this.Board.UnitConvertFromKPa(0, targetUnit);
                        pumpAbilityUpper = this.Board.UnitConvertFromKPa((InternalpumpHighabilityAbs_kPa - 100), targetUnit);
                    }
                    break;
                default:
                    ret = false;
                    break;
            }

            if (pumpAbilityLower > pumpAbilityUpper)
            {
                var an = pumpAbilityLower;
                pumpAbilityLower = pumpAbilityUpper;
                pumpAbilityUpper = an;
            }

            // Returns false only for a null unit, an Unknown type or an unrecognised calculation
            // type.
            return ret;
        }
    }
}
