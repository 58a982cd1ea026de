/*
 * Computes the pressure range an internal pump can reach, in the caller's unit and pressure type,
 * from the pump's absolute vacuum and high abilities in kPa. GetPumpAbility picks gas or liquid
 * rules by the flag set at construction. Each rule set switches on the calculation type, converts
 * kPa results with PressureUnit.ConvertFromKPa, and swaps the outputs when lower exceeds upper.
 * Atmosphere comes from an optional delegate, with 100 kPa as the fallback. A null unit, an
 * Unknown pressure type or an unlisted calculation type returns false with NaN outputs.
 */
using System;
using Obdalio.Core;
using Obdalio.DotNetEx;

namespace IXVOTRA.BLL.Controller.Calculator
{
    /// <summary>
    /// Standard bounds come from the pump abilities; Extend and Norminal replace the lower bound
    /// with fixed or atmosphere-based values.
    /// </summary>
    public enum PumpAbilityCalcType
    {
        Standard = 0,
        Extend = 1,
        Norminal = 2
    }

    public class PumpAbilityCalculator
    {
        /// <summary>
        /// 获取当前的大气压kPa
        /// </summary>
        public Func<double> GetAtmospherekPaHandle = null;

        /// <summary>
        /// 获取当前的大气压kPa
        /// </summary>
        public double Atmosphere_kPa
        {
            // The handler is called on each read, so values may differ between reads; with no
            // handler the result is a fixed 100 kPa.
            get
            {
                //这里开发时是没有注册的，因此会报空，屏蔽
                if (GetAtmospherekPaHandle != null)
                    return GetAtmospherekPaHandle();
                else
                {
                    return 100;
                }
            }
        }

        public double InternalpumpVacuumabilityAbs_kPa { get; private set; }

        public double InternalpumpHighabilityAbs_kPa { get; private set; }

        public bool IsGasBoard { get; private set; }

        /// <summary>
        /// Values are stored as given, with no sign or ordering checks.
        /// </summary>
        public PumpAbilityCalculator(bool isGasBoard, double internalpumpVacuumabilityAbs_kPa, double internalpumpHighabilityAbs_kPa)
        {
            IsGasBoard = isGasBoard;
            InternalpumpVacuumabilityAbs_kPa = internalpumpVacuumabilityAbs_kPa;
            InternalpumpHighabilityAbs_kPa = internalpumpHighabilityAbs_kPa;
        }

        /// <summary>
        /// Atmosphere_kPa is read once here and passed on; the gas rules also read the property
        /// directly, which calls the handler again.
        /// </summary>
        public bool GetPumpAbility(PumpAbilityCalcType pumpAbilityCalcType, PressureUnit targetUnit, PressureType targetPType, out double pumpAbilityLower, out double pumpAbilityUpper)
        {
            if (IsGasBoard)
                return InternalGetPumpAbilityForGas(pumpAbilityCalcType, targetUnit, targetPType, Atmosphere_kPa, out pumpAbilityLower, out pumpAbilityUpper);
            else
                return InternalGetPumpAbilityForLiquid(pumpAbilityCalcType, targetUnit, targetPType, Atmosphere_kPa, out pumpAbilityLower, out pumpAbilityUpper);
        }

        private bool InternalGetPumpAbilityForGas(PumpAbilityCalcType pumpAbilityCalcType, PressureUnit targetUnit, PressureType targetPType, double atmosphere_kPa, out double pumpAbilityLower, out double pumpAbilityUpper)
        {
            pumpAbilityLower = pumpAbilityUpper = double.NaN;
            bool result = true;

            // Both outputs are already NaN, so an early false leaves callers with NaN bounds.
            if (targetUnit == null || targetPType == PressureType.Unknown)
                return false;

            switch (pumpAbilityCalcType)
            {
                case PumpAbilityCalcType.Standard: // M300 校准源对齐
                    if (targetPType == PressureType.Abs)
                    {
                        pumpAbilityLower = PressureUnit.ConvertFromKPa(InternalpumpVacuumabilityAbs_kPa, targetUnit);
                        pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                    }
                    else
                    {
                        // The gauge lower bound scales the vacuum ability by atmosphere relative
                        // to 100 kPa: 10 kPa abs at 95 kPa atmosphere gives 95*(10-100)/100 =
                        // -85.5 kPa. The upper bound subtracts a fixed 100 kPa, so 100000 becomes
                        // 99900.
                        pumpAbilityLower = PressureUnit.ConvertFromKPa(Atmosphere_kPa * (InternalpumpVacuumabilityAbs_kPa - 100) / 100.0, targetUnit);
                        pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa - 100, targetUnit);
                    }
                    break;
                case PumpAbilityCalcType.Extend: // 扩展范围，将真空下限扩大到绝压0，气体的绝压正则输出上限适应Device性能
                    if (targetPType == PressureType.Abs)
                    {
                        // The absolute lower bound is the literal 0, assigned without unit
                        // conversion.
                        pumpAbilityLower = 0;
                        pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                    }
                    else
                    {
                        // The gauge lower bound is minus the current atmosphere, so it tracks
                        // barometric pressure.
                        pumpAbilityLower = PressureUnit.ConvertFromKPa(-Atmosphere_kPa, targetUnit);
                        pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa - 100, targetUnit);
                    }
                    break;
                case PumpAbilityCalcType.Norminal://标称能力, 气体的绝压正则输出上限适应Device性能
                    if (targetPType == PressureType.Abs)
                    {
                        pumpAbilityLower = 0;
                        pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                    }
                    else
                    {
                        // Unlike Extend, the gauge lower bound is a fixed -100 kPa whatever the
                        // atmosphere reads.
                        pumpAbilityLower = PressureUnit.ConvertFromKPa(-100, targetUnit);
                        pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa - 100, targetUnit);
                    }
                    break;
                // Unlisted types leave both outputs NaN and return false.
                default:
                    result = false;
                    break;
            }


            // NaN comparisons are false, so NaN outputs are never swapped. Otherwise this keeps
            // lower at or below upper, for example when the vacuum ability given to the
            // constructor exceeds the high ability.
            if (pumpAbilityLower > pumpAbilityUpper)
            {
                var q = pumpAbilityLower;
                pumpAbilityLower = pumpAbilityUpper;
                pumpAbilityUpper = q;
            }

            return result;
        }

        /// <summary>
        /// Liquid rules never use atmosphere, and Extend and Norminal yield identical bounds.
        /// </summary>
        private bool InternalGetPumpAbilityForLiquid(PumpAbilityCalcType pumpAbilityCalcType, PressureUnit targetUnit, PressureType targetPType, double atmosphere_kPa, out double pumpAbilityLower, out double pumpAbilityUpper)
        {
            pumpAbilityLower = pumpAbilityUpper = double.NaN;
            bool result = true;

            if (targetUnit == null || targetPType == PressureType.Unknown)
                return false;

            switch (pumpAbilityCalcType)
            {
                case PumpAbilityCalcType.Standard://标称能力，液体的绝压正则输出下限>10适应Device性能
                    if (targetPType == PressureType.Abs)
                    {
                        pumpAbilityLower = PressureUnit.ConvertFromKPa(InternalpumpVacuumabilityAbs_kPa, targetUnit);
                        pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                    }
                    else
                    {
                        // The gauge lower bound is the vacuum ability minus a fixed 100 kPa, so 10
                        // kPa abs gives -90 kPa.
                        pumpAbilityLower = PressureUnit.ConvertFromKPa(InternalpumpVacuumabilityAbs_kPa - 100, targetUnit);
                        pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa - 100, targetUnit);
                    }
                    break;
                case PumpAbilityCalcType.Extend://扩展范围， 液体的绝压正则输出下限>0适应Device性能
                    if (targetPType == PressureType.Abs)
                    {
                        // The absolute lower bound is fixed at 100 kPa here and the gauge lower
                        // bound at 0, so liquid Extend and Norminal never go below 100 kPa
                        // absolute.
                        pumpAbilityLower = PressureUnit.ConvertFromKPa(100, targetUnit);
                        pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                    }
                    else
                    {
                        pumpAbilityLower = PressureUnit.ConvertFromKPa(0, targetUnit);
                        pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa - 100, targetUnit);
                    }
                    break;
                case PumpAbilityCalcType.Norminal://标称能力， 液体的绝压正则输出下限>100适应Device性能
                    if (targetPType == PressureType.Abs)
                    {
                        pumpAbilityLower = PressureUnit.ConvertFromKPa(100, targetUnit);
                        pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa, targetUnit);
                    }
                    else
                    {
                        pumpAbilityLower = PressureUnit.ConvertFromKPa(0, targetUnit);
                        pumpAbilityUpper = PressureUnit.ConvertFromKPa(InternalpumpHighabilityAbs_kPa - 100, targetUnit);
                    }
                    break;
                default:
                    result = false;
                    break;
            }

            // Same ordering rule as the gas method.
            if (pumpAbilityLower > pumpAbilityUpper)
            {
                var q = pumpAbilityLower;
                pumpAbilityLower = pumpAbilityUpper;
                pumpAbilityUpper = q;
            }

            return result;
        }
    }
}
