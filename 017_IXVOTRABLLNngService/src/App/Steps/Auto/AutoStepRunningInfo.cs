using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.App.Steps.Auto
{
    public class AutoStepPoint
    {
        public double Value { get; set; }
        public bool IsUpProcess { get; set; }
    }

    /// <summary>
    /// Where a program stands: its points (round trip: the points up, then the same points down),
    /// the point index within the cycle and the cycle index, both from 0.
    /// </summary>
    public class AutoStepRunningInfo
    {
        public AutoStepOption Option { get; }
        public List<AutoStepPoint> StepPoints { get; } = new List<AutoStepPoint>();
        public int StepPointsCount => StepPoints.Count;
        public int StepPointsIndex { get; set; }
        public int Cycles => Option?.Cycles ?? 0;
        public int CycleIndex { get; set; }

        public AutoStepRunningInfo(AutoStepOption option)
        {
            Option = option;
            if (option == null)
                return;
            var points = option.GetStepPoints();
            bool up = option.RangeUpper >= option.RangeLower;
            StepPoints.AddRange(points.Select(o => new AutoStepPoint { Value = o, IsUpProcess = up }));
            if (option.TravelMode == TravelMode.RoundTrip)
                StepPoints.AddRange(points.AsEnumerable().Reverse().Select(o => new AutoStepPoint { Value = o, IsUpProcess = !up }));
        }

        /// <summary>
        /// The index after the current one; past the last point of a cycle it is the first point of
        /// the next cycle (0).
        /// </summary>
        public int CalculateMoveToNextIndex() => StepPointsIndex + 1 < StepPointsCount ? StepPointsIndex + 1 : 0;

        /// <summary>
        /// The index before the current one; before the first point it is the last point of the
        /// previous cycle.
        /// </summary>
        public int CalculateMoveToPrevious() => StepPointsIndex > 0 ? StepPointsIndex - 1 : StepPointsCount - 1;

        /// <summary>
        /// Moves to the next point; false when the program is past its last cycle.
        /// </summary>
        public bool MoveToNext()
        {
            int next = CalculateMoveToNextIndex();
            if (next == 0)
            {
                if (Cycles != 0 && CycleIndex + 1 >= Cycles)
                    return false;
                CycleIndex++;
            }
            StepPointsIndex = next;
            return true;
        }

        public bool MoveToPrevious()
        {
            if (StepPointsIndex == 0)
            {
                if (CycleIndex <= 0)
                    return false;
                CycleIndex--;
            }
            StepPointsIndex = CalculateMoveToPrevious();
            return true;
        }
    }
}
