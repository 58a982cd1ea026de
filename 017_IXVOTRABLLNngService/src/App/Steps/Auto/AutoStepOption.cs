using IXVOTRA.Common.Enum;
using Obdalio.Core;

namespace IXVOTRA.BLL.App.Steps.Auto
{
    /// <summary>
    /// What an auto-step program runs: the range (in RangeUnit) cut into points by StepMode, with
    /// StepValue a point count, a percentage of the span or a pressure step; the dwell at each point,
    /// the number of cycles (0: until stopped) with a pause between them, and one-way or round-trip
    /// travel.
    /// </summary>
    public class AutoStepOption
    {
        public StepMode StepMode { get; }
        public TravelMode TravelMode { get; }
        public int DwellTimeSeconds { get; }
        public int Cycles { get; }
        public int CyclesIntervalTimeSeconds { get; }
        public double RangeLower { get; }
        public double RangeUpper { get; }
        public Unit RangeUnit { get; }
        public PressureType PType { get; }
        public double StepValue { get; }

        public AutoStepOption(StepMode stepMode, TravelMode travelMode, int dwellTimeSeconds, int cycles, int cyclesIntervalTimeSeconds,
            double rangeLower, double rangeUpper, Unit rangeUnit, PressureType pType, double stepValue)
        {
            StepMode = stepMode;
            TravelMode = travelMode;
            DwellTimeSeconds = dwellTimeSeconds;
            Cycles = cycles;
            CyclesIntervalTimeSeconds = cyclesIntervalTimeSeconds;
            RangeLower = rangeLower;
            RangeUpper = rangeUpper;
            RangeUnit = rangeUnit;
            PType = pType;
            StepValue = stepValue;
        }

        public virtual List<double> GetStepPoints() => GetStepPoints(StepMode, RangeLower, RangeUpper, StepValue);

        /// <summary>
        /// Points from lower to upper (either may be the larger): PointCount spreads stepValue points
        /// evenly, PercentValue and StepValue step by that part of the span or that pressure, the
        /// last step ending on upper. Custom points are not computed: none.
        /// </summary>
        public static List<double> GetStepPoints(StepMode stepMode, double lower, double upper, double stepValue)
        {
            var points = new List<double>();
            double span = upper - lower;
            switch (stepMode)
            {
                case StepMode.PointCount:
                    int count = (int)stepValue;
                    for (int i = 0; i < count; i++)
                        points.Add(count == 1 ? lower : lower + span * i / (count - 1));
                    break;
                case StepMode.PercentValue:
                case StepMode.StepValue:
                    double step = stepMode == StepMode.PercentValue ? Math.Abs(span) * stepValue / 100 : stepValue;
                    if (step <= 0 || double.IsNaN(step) || double.IsNaN(span))
                        break;
                    int steps = (int)Math.Ceiling(Math.Round(Math.Abs(span) / step, 9));
                    for (int i = 0; i < steps; i++)
                        points.Add(lower + Math.Sign(span) * step * i);
                    points.Add(upper);
                    break;
            }
            return points;
        }
    }

    /// <summary>
    /// An auto-step program over points the user entered.
    /// </summary>
    public class CustomAutoStepOption : AutoStepOption
    {
        public List<double> Points { get; }

        public CustomAutoStepOption(TravelMode travelMode, int dwellTimeSeconds, int cycles, int cyclesIntervalTimeSeconds,
            double rangeLower, double rangeUpper, Unit rangeUnit, PressureType pType, List<double> points)
            : base(StepMode.CustomArray, travelMode, dwellTimeSeconds, cycles, cyclesIntervalTimeSeconds, rangeLower, rangeUpper, rangeUnit, pType, 0)
        {
            Points = points ?? new List<double>();
        }

        public override List<double> GetStepPoints() => Points.ToList();
    }
}
