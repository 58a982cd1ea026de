/*
 * Checks how SetpointRangeCalculator narrows a setpoint range from the sensor range, the supply's
 * ability and user limits, and how SetpointLimits reports stored limits in another type and unit.
 */
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Calculator;
using Obdalio.Business.Pressure;
using Obdalio.Core;

namespace IXVOTRA.Controller.Tests;

public class SetpointTests
{
    [Fact]
    public void TheSensorRangeGetsFivePercentEachSideAndAbsoluteStopsAtZero()
    {
        // -105..210 kPa gauge, plus 100 kPa atmosphere; -5 kPa absolute cannot be.
        var r = SetpointRangeCalculator.CalculateTPRangeSetpointRange(new TPressureRange("r", PressureType.G, PressureUnit.kPa, -100, 200, 6), PressureType.A, PressureUnit.kPa, 6, 100);
        Assert.Equal((0d, 310d), (r.LRV, r.URV));
    }

    [Fact]
    public void SupplyAbilityAndUserLimitsNarrowTheSetpointRange()
    {
        // Gas board: vacuum to 20 kPa abs, supply to 900 kPa abs, so -80..800 kPa gauge.
        var supply = new PressureSupplyAbilityCalculator(false, 20, 900, null);
        var limits = new SetpointLimits { Enabled = true };
        limits.SetLowerValue(50, PressureType.Absolute);
        limits.SetUpperValue(150, PressureType.G);
        var range = new TPressureRange("", PressureType.G, PressureUnit.kPa, -105, 210, 6);

        // The sensor's −105..210 meets the supply's −80..800, which leaves −80..210. The limits
        // then give 50 abs − 100 = −50 and 150 gauge.
        var info = SetpointRangeCalculator.CalculateSetpointRange(supply, range, 100, limits, null);

        Assert.Equal((-80d, 210d), (info.LrvWithoutSetpointLimit, info.UrvWithouSetpointLimit));
        Assert.Equal((-50d, 150d), (info.Lrv, info.Urv));
        Assert.Equal(-110, info.Alarm_Lrv);

        limits.Enabled = false;
        info = SetpointRangeCalculator.CalculateSetpointRange(supply, range, 100, limits, null);
        // With limits off, the range falls back to the supply and sensor bounds, and the lower
        // alarm bound is negative infinity.
        Assert.Equal((-80d, 210d, double.NegativeInfinity), (info.Lrv, info.Urv, info.Alarm_Lrv));
    }

    [Fact]
    public void LimitsReadInTheRequestedTypeAndUnit()
    {
        var limits = new SetpointLimits();
        limits.SetLowerValue(-50, PressureType.G);
        limits.SetUpperValue(300, PressureType.Absolute);

        // With no atmosphere given, the results match 100 kPa. −50 gauge is 50 kPa abs, or 0.5
        // bar, and 300 abs is 3.0 bar. Two decimals give a 0.01 increment, and the interval is 3.0
        // − 0.5.
        var (lower, upper, increment, interval) = limits.GetSetpointLimits(PressureType.Absolute, PressureUnit.bar, 2, null);

        Assert.Equal((0.5, 3.0, 0.01, 2.5), (lower, upper, increment, interval));
        // The 300 kPa absolute upper limit reads as 200 gauge.
        Assert.Equal(200, limits.GetUpperValue(PressureType.G));
    }
}
