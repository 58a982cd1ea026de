/*
 * Checks range arithmetic. A range and its option limits are converted to another unit and
 * pressure type. Limits are held in kPa but reported in the range's unit. A channel builds the
 * union of its item ranges shifted by a given atmosphere. Auto-ranging switches between two items
 * with hysteresis.
 */
using Obdalio.Business;
using Obdalio.Business.Pressure;
using Obdalio.Business.PressureModule;
using Obdalio.Core;

namespace IXVOTRA.Business.Tests;

public class RangeTests
{
    [Fact]
    public void ARangeConvertsToAnotherUnitAndPressureType()
    {
        var option = new TPressureRangeOption(4, 6);
        option.SetRangeLimit(PressureType.G, PressureUnit.kPa, -150, 770);
        var range = new TPressureRange("r", PressureType.G, PressureUnit.kPa, -100, 700, 6, TTextualAccuracy.Empty, option);
        Assert.Equal(("-100~700 kPa", 3), (range.RangeText, range.Decimals));

        // Gauge to absolute at 100 kPa: -100~700 kPa is 0~8 bar.a, the low limit stops at 0.
        range.Update(range, PressureType.A, PressureUnit.bar, 6);

        // Adding 100 kPa turns -100~700 kPa gauge into 0~800 kPa absolute, which is 0~8 bar. The
        // decimal count also changes, from 3 to 5.
        Assert.Equal(("0~8 bar.a", 5), (range.RangeText, range.Decimals));
        // The limits go from -150 to -50 kPa absolute, clamped at 0, and from 770 to 870 kPa,
        // which is 8.7 bar.
        Assert.Equal((0, 8.7), (range.Option.LowLimit, Math.Round(range.Option.HighLimit, 9)));
    }

    [Fact]
    public void RangeLimitsAreKeptInKPaAndShownInTheUnit()
    {
        var option = new TPressureRangeOption(4, 6);
        option.SetRangeLimit(PressureType.G, PressureUnit.bar, -150, 770);
        // The limits are given as -150 and 770 kPa and read back in bar.
        Assert.Equal((-1.5, 7.7), (option.LowLimit, option.HighLimit));

        option.Convert(PressureUnit.kPa, PressureType.A);

        // Converting to absolute kPa adds 100 kPa to each limit: -50 and 870.
        Assert.Equal((-50, 870), (option.LowLimit, option.HighLimit));
    }

    [Fact]
    public void TheUnionRangeOfAChannelShiftsByTheGivenAtmosphere()
    {
        var pm = new PressureModule("PM", false);
        pm.Channel.SetFunctionalItems(new IFunctionalItem[]
        {
            new PressureFunctionalItem(Guid.NewGuid(), pm.Channel, new TPressureRange("a", PressureType.G, PressureUnit.kPa, -100, 200, 6)),
            new PressureFunctionalItem(Guid.NewGuid(), pm.Channel, new TPressureRange("b", PressureType.G, PressureUnit.kPa, 0, 700, 6)),
        });
        pm.Channel.ORANPType = PressureType.A;

        // The union of -100~200 and 0~700 is -100~700 kPa gauge. Because the channel reports A,
        // adding 101.325 gives 1.325~801.325.
        var union = pm.Channel.CalculateUnionRange(101.325);

        Assert.Equal((1.325, 801.325), (Math.Round(union.LRV, 9), Math.Round(union.URV, 9)));
        Assert.Equal(PressureType.A, union.PType);
    }

    [Fact]
    public void AutoRangingSwitchesRangesWithHysteresis()
    {
        var pm = new PressureModule("PM", false, AutoRangeType.NoFunctionalItem);
        pm.Channel.SetFunctionalItems(new IFunctionalItem[]
        {
            new PressureFunctionalItem(Guid.NewGuid(), pm.Channel, new TPressureRange("a", PressureType.G, PressureUnit.kPa, -100, 200, 6)),
            new PressureFunctionalItem(Guid.NewGuid(), pm.Channel, new TPressureRange("b", PressureType.G, PressureUnit.kPa, 0, 700, 6)),
        });
        pm.Channel.InitializeProcessVariableManager();
        pm.Channel.SetIsAutoRangeEnabled(true);

        // Up above 200 + 5 %, down below 200 + 2 %.
        var ranges = new[] { 150, 250, 205, 150 }.Select(v =>
        {
            pm.Channel.SetProcessValues(PressureType.G, PressureUnit.kPa, v);
            return pm.Channel.Range.RangeText;
        });

        // The two thresholds are 210 and 204. 250 passes 210 and switches to 0~700, 205 is not
        // below 204 so that range holds, and 150 switches back. The lazy `Select` feeds the values
        // only when `ToArray` runs.
        Assert.Equal(new[] { "-100~200 kPa", "0~700 kPa", "0~700 kPa", "-100~200 kPa" }, ranges.ToArray());
    }
}
