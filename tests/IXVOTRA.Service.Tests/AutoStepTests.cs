/*
 * Tests automatic stepping. It covers the point lists GetStepPoints builds for each step mode and
 * the up-then-down order of a round trip. It also checks how MoveToNext walks that order across
 * cycles, and a full manager run against an output that is stable at once and records each target
 * it is given.
 */
using IXVOTRA.BLL.App.Steps.Auto;
using IXVOTRA.Common.Enum;
using Obdalio.Business.Output;
using Obdalio.Core;

namespace IXVOTRA.Service.Tests;

public class AutoStepTests
{
    [Theory]
    [InlineData(StepMode.StepValue, 0, 10, 3, new[] { 0d, 3, 6, 9, 10 })]
    [InlineData(StepMode.StepValue, 100, 0, 30, new[] { 100d, 70, 40, 10, 0 })]
    [InlineData(StepMode.PointCount, 0, 100, 5, new[] { 0d, 25, 50, 75, 100 })]
    [InlineData(StepMode.PercentValue, 0, 200, 50, new[] { 0d, 100, 200 })]
    [InlineData(StepMode.StepValue, 0, 10, 0, new double[0])]
    [InlineData(StepMode.CustomArray, 0, 10, 1, new double[0])]
    public void StepPoints_CoverTheRangeAndEndOnUpper(StepMode mode, double lower, double upper, double step, double[] expected)
    {
        Assert.Equal(expected, AutoStepOption.GetStepPoints(mode, lower, upper, step));
    }

    [Fact]
    public void RoundTrip_GoesUpThenDown_AndEndsAfterTheLastCycle()
    {
        // Two points over 0 to 10, round trip: the upward pass 0, 10 is followed by the downward
        // pass 10, 0. The move count below shows that two cycles are run.
        var info = new AutoStepRunningInfo(new AutoStepOption(StepMode.PointCount, TravelMode.RoundTrip, 0, 2, 0, 0, 10, PressureUnit.kPa, PressureType.Gauge, 2));
        Assert.Equal(new[] { 0d, 10, 10, 0 }, info.StepPoints.Select(o => o.Value));
        Assert.Equal(new[] { true, true, false, false }, info.StepPoints.Select(o => o.IsUpProcess));
        Assert.False(info.MoveToPrevious());
        int moves = 0;
        // Four points per cycle times two cycles gives eight positions, so seven moves reach the
        // last one: cycle index 1, point index 3.
        while (info.MoveToNext())
            moves++;
        Assert.Equal(7, moves);
        Assert.Equal(1, info.CycleIndex);
        Assert.Equal(3, info.StepPointsIndex);
    }

    [Fact]
    public void Run_SetsEachPointThenCompletes()
    {
        var output = new StableOutput();
        var manager = new AutoStepManager();
        manager.SetOption(new AutoStepOption(StepMode.StepValue, TravelMode.OneWay, 0, 1, 0, 0, 20, PressureUnit.kPa, PressureType.Gauge, 10)).SetOutput(output);
        manager.Start();
        for (int i = 0; i < 100 && manager.RunningState != AutoStepRunningState.Completed; i++)
            Thread.Sleep(100);
        Assert.Equal(AutoStepRunningState.Completed, manager.RunningState);
        Assert.Equal(new[] { 0d, 10, 20 }, output.Targets);
    }

    /// <summary>
    /// Reports its last target as its value and is always stable, so the manager can move on
    /// without waiting. StartOuput records each target in order.
    /// </summary>
    class StableOutput : IOutputable
    {
        public List<double> Targets { get; } = new List<double>();
        public bool IsAutoSource => true;
        public double Value => TargetValue;
        public string ValueText => Value.ToString();
        public Unit Unit => PressureUnit.kPa;
        public string UnitText => "kPa";
        public double TargetValue => Targets.LastOrDefault();
        public string TargetValueText => TargetValue.ToString();
        public bool IsTargetStabled => true;
        public bool StartOuput(Unit targetUnit, double targetValue) { Targets.Add(targetValue); return true; }
        public bool StartOutput(Unit targetUnit, double targetValue, OutputOption option) => StartOuput(targetUnit, targetValue);
        public bool StopOutput() => true;
        public bool ResetOutput() => true;
    }
}
