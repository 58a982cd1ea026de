/*
 * Keeps the two limits as gauge kPa, so a value set in one pressure type reads back correctly in
 * the other; the conversion uses a fixed offset, not a measured atmosphere. GetSetpointLimits
 * converts the stored limits and the option bounds to the requested type and unit and packs them
 * into a SetpointSpan. Clone also copies Option, so the copy does not share it.
 */
using System;
using IXVOTRA.BLL.Controller.Board;
using Obdalio.Core;

namespace IXVOTRA.BLL.Controller
{
    /// <summary>
    /// User limits on the setpoint, kept in kPa gauge; absolute values are taken 100 kPa above gauge,
    /// as TargetParams does.
    /// </summary>
    public class SetpointLimits
    {
        /// <summary>
        /// For example, 150 kPa absolute is stored as 50 kPa gauge and read back as 50 gauge or 150
        /// absolute.
        /// </summary>
        public const double NominalAtmosphere_kPa = 100.0;
        /// <summary>
        /// NaN until set; NaN passes unchanged through the offset, the unit conversion and the
        /// rounding.
        /// </summary>
        double _Lower_kPa_G = double.NaN, _Upper_kPa_G = double.NaN;

        public bool Enabled { get; set; }
        /// <summary>The bounds the limits may be set within.</summary>
        public SetpointLimitsOption Option { get; set; } = new SetpointLimitsOption();

        /// <summary>
        /// Gauge values pass unchanged in both directions.
        /// </summary>
        internal static double ToGauge(double value_kPa, PressureType pType) => pType == PressureType.Absolute ? value_kPa - NominalAtmosphere_kPa : value_kPa;
        internal static double FromGauge(double value_kPa_G, PressureType pType) => pType == PressureType.Absolute ? value_kPa_G + NominalAtmosphere_kPa : value_kPa_G;

        public void SetLowerValue(double value_kPa, PressureType pType) => _Lower_kPa_G = ToGauge(value_kPa, pType);
        public void SetUpperValue(double value_kPa, PressureType pType) => _Upper_kPa_G = ToGauge(value_kPa, pType);
        public double GetLowerValue(PressureType pType) => FromGauge(_Lower_kPa_G, pType);
        public double GetUpperValue(PressureType pType) => FromGauge(_Upper_kPa_G, pType);

        /// <summary>The limits in pType and pUnit, rounded to decimals; alarms are the option bounds.</summary>
        public SetpointSpan GetSetpointLimits(PressureType pType, PressureUnit pUnit, int decimals, ControlBoard board)
        {
            // Converts from kPa and then rounds, so the bounds and the interval use the displayed
            // precision.
            double Convert(double v_kPa) => Math.Round(Units.Convert(v_kPa, PressureUnit.kPa, pUnit), decimals);
            var lower = Convert(GetLowerValue(pType));
            var upper = Convert(GetUpperValue(pType));
            // The increment is 10^-decimals, e.g. 0.001 for 3 decimals; the interval is taken from
            // the already rounded bounds.
            return new SetpointSpan(lower, upper, Convert(Option.GetLowerLimitValue(pType)), Convert(Option.GetUpperLimitValue(pType)),
                Math.Pow(10, -decimals), upper - lower);
        }

        public SetpointLimits Clone()
        {
            // MemberwiseClone copies Enabled and both stored limits; only Option is a reference,
            // so it gets its own copy.
            var copy = (SetpointLimits)MemberwiseClone();
            copy.Option = Option.Clone();
            return copy;
        }
    }

    public class SetpointLimitsOption
    {
        /// <summary>
        /// Defaults in gauge kPa: -110 below and no upper bound, which read as -10 and +infinity in
        /// absolute.
        /// </summary>
        public double LowerLimit_kPa { get; set; } = -110;
        public double UpperLimit_kPa { get; set; } = double.PositiveInfinity;
        public double GetLowerLimitValue(PressureType pType) => SetpointLimits.FromGauge(LowerLimit_kPa, pType);
        public double GetUpperLimitValue(PressureType pType) => SetpointLimits.FromGauge(UpperLimit_kPa, pType);
        /// <summary>
        /// Every member is a double, so a memberwise copy is complete.
        /// </summary>
        public SetpointLimitsOption Clone() => (SetpointLimitsOption)MemberwiseClone();
    }

    /// <summary>Setpoint limits in one type and unit; deconstructs to (lower, upper, unit increment, controlling interval).</summary>
    public readonly struct SetpointSpan
    {
        public double Lower { get; }
        public double Upper { get; }
        public double Alarm_Lower { get; }
        public double Alarm_Upper { get; }
        public double UnitMinIncrement { get; }
        public double ControllingInterval { get; }

        public SetpointSpan(double lower, double upper, double alarmLower, double alarmUpper, double unitMinIncrement, double controllingInterval)
        {
            Lower = lower; Upper = upper; Alarm_Lower = alarmLower; Alarm_Upper = alarmUpper;
            UnitMinIncrement = unitMinIncrement; ControllingInterval = controllingInterval;
        }

        /// <summary>
        /// The alarm bounds are not part of the deconstruction.
        /// </summary>
        public void Deconstruct(out double lower, out double upper, out double unitMinIncrement, out double controllingInterval)
        {
            lower = Lower; upper = Upper; unitMinIncrement = UnitMinIncrement; controllingInterval = ControllingInterval;
        }
    }
}
