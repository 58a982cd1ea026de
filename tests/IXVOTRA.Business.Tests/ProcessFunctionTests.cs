/*
 * Exercises each process function on its own against a bare `PressureModule` with one 0~700 kPa
 * gauge range. A test enables a function through `item.FuncMgr.configHelper`, pushes gauge kPa
 * readings through `Channel.SetProcessValues`, and reads either the referenced PV or the
 * function's own variable. `Module` sets the functional items before it initialises the variable
 * manager and then the process function manager.
 */
using Obdalio.Business;
using Obdalio.Business.Config;
using Obdalio.Business.Pressure;
using Obdalio.Business.ProcessFunctions;
using Obdalio.Business.PressureModule;
using Obdalio.Business.XferFunction;
using Obdalio.Core;

namespace IXVOTRA.Business.Tests;

/// <summary>
/// Each process function on the reading path of a module's channel, configured as the service does
/// (FuncMgr.configHelper) and fed as the board does (Channel.SetProcessValues).
/// </summary>
public class ProcessFunctionTests
{
    // A module with one 0~700 kPa gauge range, set up as Initialize does.
    static (PressureModule pm, PressureFunctionalItem item) Module()
    {
        var pm = new PressureModule("PM", false);
        var item = new PressureFunctionalItem(Guid.NewGuid(), pm.Channel, new TPressureRange("InnerRange", PressureType.G, PressureUnit.kPa, 0, 700, 6));
        // Both managers are initialised after the items are in place, so they are built for this
        // single item.
        pm.Channel.SetFunctionalItems(new IFunctionalItem[] { item });
        pm.Channel.InitializeProcessVariableManager();
        pm.Channel.InitializeProcessFunctionManager();
        return (pm, item);
    }

    // The PV after the readings (kPa, gauge).
    static double Feed(PressureModule pm, params double[] readings_kPa)
    {
        foreach (var v in readings_kPa)
            pm.Channel.SetProcessValues(PressureType.G, PressureUnit.kPa, v);
        // Only the PV after the last reading is returned; earlier readings matter through the
        // filter, stability and statistics state they leave behind.
        return pm.Channel.VarMgr.Ref.PV.Value;
    }

    [Fact]
    public void WithNoFunctionEnabledThePVIsTheReading()
    {
        var (pm, _) = Module();
        Assert.Equal(123.4, Feed(pm, 123.4), 9);
    }

    [Fact]
    public void TheFirstOrderFilterBlendsEachReadingIntoThePrevious()
    {
        var (pm, item) = Module();
        // NaN is passed where the next test passes a maximum step of 5 kPa. With a factor of 0.5
        // each reading moves the PV halfway: 10, then (10 + 20) / 2 = 15, then (15 + 20) / 2 =
        // 17.5.
        item.FuncMgr.configHelper.SetFilterConfig(new FilterConfig(true, FilterType.FirstOrder, double.NaN, PressureUnit.kPa, 0.5, 10));

        Assert.Equal(17.5, Feed(pm, 10, 20, 20), 9);
        Assert.Equal(17.5, item.VarMgr["Filtered"].Value, 9);
    }

    [Fact]
    public void AStepAboveTheMaxDeltaRestartsTheFilter()
    {
        var (pm, item) = Module();
        item.FuncMgr.configHelper.SetFilterConfig(new FilterConfig(true, FilterType.FirstOrder, 5, PressureUnit.kPa, 0.5, 10));

        // The step from 10 to 12 is under 5, so the two readings are blended to 11. The step from
        // 11 to 30 is 19, so the filter restarts at 30.
        Assert.Equal(11, Feed(pm, 10, 12), 9);
        Assert.Equal(30, Feed(pm, 30), 9);
    }

    [Fact]
    public void TheAverageFilterLeavesOutTheExtremes()
    {
        var (pm, item) = Module();
        // For the data fed below, the values 2..10 sum to 54, and 54 / 9 = 6.
        item.FuncMgr.configHelper.SetFilterConfig(new FilterConfig(true, FilterType.Average, double.NaN, PressureUnit.kPa, 1, 10));

        // 11 samples: the lowest and the highest are dropped, 2..10 averaged.
        Assert.Equal(6, Feed(pm, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 100), 9);
    }

    [Fact]
    public void TheTareIsSubtracted()
    {
        var (pm, item) = Module();
        item.FuncMgr.configHelper.SetTareConfig(new TareConfig(true, 5, PressureUnit.kPa));

        // 105 − 5 = 100, and the tare also appears in the item's statistics.
        Assert.Equal(100, Feed(pm, 105), 9);
        Assert.Equal(5, item.Statistics!.TareValue);
    }

    [Fact]
    public void ScalingMapsTheRangeAndBecomesThePV()
    {
        var (pm, item) = Module();
        item.FuncMgr.configHelper.SetScaleConfig(new ScaleConfig(true, XferFunType.Linear, 0, 100, PressureUnit.kPa, 4, 20, Unit.Empty, 3));

        // A linear map of 0~100 kPa onto 4~20 sends 50 to 4 + 0.5 × 16 = 12.
        Assert.Equal(12, Feed(pm, 50), 9);
        // Once scaling is enabled, PV refers to the `Scaled` variable instead of the reading.
        Assert.Equal("Scaled", item.VarMgr.Ref.GetReferedName("PV"));
        item.FuncMgr.configHelper.SetScaleConfig(new ScaleConfig(true, XferFunType.Linear, 100, 0, PressureUnit.kPa, 4, 20, Unit.Empty, 3));
        // With the input ends swapped (100~0), 25 lies 0.75 of the way along, giving 4 + 0.75 × 16
        // = 16.
        Assert.Equal(16, Feed(pm, 25), 9);
    }

    [Fact]
    public void StabilityIsReachedOverItsTimeAndLostOnAStep()
    {
        var (pm, item) = Module();
        int stabled = 0, lost = 0;
        // The fifth and sixth delegates count the stable and lost events.
        pm.Sounds = new BusinessSounds(null, null, null, null, () => stabled++, () => lost++);
        item.FuncMgr.configHelper.SetStabilityConfig(new StabilityConfig(true, StabilityType.PeakToPeak, false, 0, 0.5, PressureUnit.kPa, 1), item.Range);

        // Readings alternate between 50 and 50.8 every 100 ms for about 1.2 s, long enough to
        // become stable. The jump to 60 afterwards loses stability, and each event fires exactly
        // once.
        for (int i = 0; i < 12; i++)
        {
            Feed(pm, 50 + (i % 2) * 0.8);
            Thread.Sleep(100);
        }
        Assert.True(pm.Channel.IsStabled);
        Feed(pm, 60);

        Assert.False(pm.Channel.IsStabled);
        Assert.Equal((1, 1), (stabled, lost));
    }

    [Fact]
    public void TheAlarmTellsWhichLimitIsPassed()
    {
        var (pm, item) = Module();
        item.FuncMgr.configHelper.SetAlarmConfig(new AlarmConfig(true, 0, 100, PressureUnit.kPa));

        // `Select` is lazy, so the readings are fed in order only when `ToArray` runs in the
        // assertion: 150 is above 100, -5 is below 0, and 50 is inside.
        var states = new[] { 150, -5, 50 }.Select(v => { Feed(pm, v); return item.AlarmStatus; });

        Assert.Equal(new[] { AlarmStatus.AboveUpperLimit, AlarmStatus.BelowLowerLimit, AlarmStatus.Normal }, states.ToArray());
    }

    [Fact]
    public void StatisticsKeepMinimumMaximumAndAverageOfThePV()
    {
        var (pm, item) = Module();
        // No function is enabled, yet statistics still follow the PV: minimum 10, maximum 30, mean
        // of the three readings 20.
        Feed(pm, 10, 30, 20);

        Assert.Equal((10d, 30d, 20d), (item.Statistics!.MinValue, item.Statistics.MaxValue, item.Statistics.Average));
    }

    [Fact]
    public void HeightCorrectionTakesOffTheLiquidColumn()
    {
        var (pm, item) = Module();
        // Water, 10 m (heights are in cm): 98.0665 kPa.
        item.FuncMgr.configHelper.SetHeightCorrectionConfig(new HeightCorrectionConfig(true, 1000, 9.80665, 1000), false);

        // 98.0665 kPa comes off the 200 kPa reading, leaving 101.9335 kPa.
        Assert.Equal(200 - 98.0665, Feed(pm, 200), 6);
    }
}
