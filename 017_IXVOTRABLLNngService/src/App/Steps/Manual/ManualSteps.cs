using IXVOTRA.Common.Enum;
using Obdalio.Business.Output;
using Obdalio.Core;

namespace IXVOTRA.BLL.App.Steps.Manual
{
    /// <summary>
    /// A manual step: each call moves the output's target one step up or down.
    /// </summary>
    public interface IManualStep
    {
        bool MoveToTheNext();
        bool MoveToThePrevious();
    }

    /// <summary>
    /// The manual step in use and its mode.
    /// </summary>
    public class ManualStepManager
    {
        public IManualStep ManualStep { get; }
        public StepMode ManualStepMode { get; }

        public ManualStepManager(IManualStep manualStep, StepMode manualStepMode)
        {
            ManualStep = manualStep;
            ManualStepMode = manualStepMode;
        }
    }

    /// <summary>
    /// Steps the target by a fixed value from the current one, in the current unit.
    /// </summary>
    public class ValueStep : IManualStep
    {
        readonly IOutputable _Output;
        public PressureUnit Unit { get; private set; } = PressureUnit.kPa;
        public double Current { get; private set; }
        public double StepValue { get; private set; }

        public ValueStep(IOutputable output)
        {
            _Output = output;
        }

        public ValueStep SetCurrent(PressureUnit unit, double current)
        {
            Unit = unit;
            Current = current;
            return this;
        }

        public ValueStep SetStep(double step)
        {
            StepValue = step;
            return this;
        }

        public bool MoveToTheNext() => MoveTo(Current + StepValue);

        public bool MoveToThePrevious() => MoveTo(Current - StepValue);

        bool MoveTo(double target)
        {
            if (!_Output.StartOuput(Unit, target))
                return false;
            Current = target;
            return true;
        }
    }

    /// <summary>
    /// Steps the target through the user's points (kPa; sealed points are kept without the 100 kPa
    /// that the sealed type adds). PointIndex is the point last set, -1 before the first.
    /// </summary>
    public class CustomStep : IManualStep
    {
        readonly IOutputable _Output;
        readonly List<double> _Points_kPa;
        PressureType _PType;

        public int PointIndex { get; private set; } = -1;
        public int PointCount => _Points_kPa.Count;

        public CustomStep(IOutputable output, List<double> points_kPa, PressureType pType)
        {
            _Output = output;
            _Points_kPa = points_kPa ?? new List<double>();
            _PType = pType;
        }

        public void SetPType(PressureType pType) => _PType = pType;

        double GetPoint(int index) => index < 0 || index >= PointCount ? double.NaN : _Points_kPa[index] + (_PType == PressureType.Sealed ? 100 : 0);

        /// <summary>
        /// The next and previous point in kPa, NaN when there is none.
        /// </summary>
        public double NextPoint => GetPoint(PointIndex + 1);
        public double PreviousPoint => GetPoint(PointIndex - 1);

        public void SetPointIndexNext()
        {
            if (PointIndex + 1 < PointCount)
                PointIndex++;
        }

        public void SetPointIndexPrevious()
        {
            if (PointIndex > 0)
                PointIndex--;
        }

        public bool MoveToTheNext() => MoveTo(PointIndex + 1);

        public bool MoveToThePrevious() => MoveTo(PointIndex - 1);

        bool MoveTo(int index)
        {
            double point = GetPoint(index);
            if (double.IsNaN(point) || !_Output.StartOuput(PressureUnit.kPa, point))
                return false;
            PointIndex = index;
            return true;
        }
    }
}
