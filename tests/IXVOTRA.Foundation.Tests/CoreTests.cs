/*
 * Exercises the shared unit and version helpers. Pressure converts through kPa and temperature
 * through Celsius. Conversions between different quantities are refused, units are looked up by id
 * and name, and a custom unit is added to static state and then removed. Gauge and absolute values
 * cross using an atmosphere. The tests also cover XVersion parsing and ordering,
 * PressureTypeConverter, and a DiagnosisManager that keeps polling after one check throws.
 */
using Obdalio.Core;

namespace IXVOTRA.Foundation.Tests;

public class CoreTests
{
    [Fact]
    public void PressureConvertsThroughKPa()
    {
        // 100 kPa is one bar and about 14.504 psi; each conversion goes from kPa to the target
        // unit.
        Assert.Equal(14.503773773, PressureUnit.ConvertFromKPa(100.0, PressureUnit.psi), 8);
        Assert.Equal(1.0, PressureUnit.ConvertFromKPa(100.0, PressureUnit.bar), 12);
        // conventional mmHg (133.322387415 Pa): one atmosphere is 760 mmHg to 0.2 ppm
        Assert.Equal(760.0, PressureUnit.ConvertFromKPa(101.325, PressureUnit.mmHg_0C), 3);
        // The way back is not exact: 760 mmHg reads as 101.3250144354 kPa, the 0.2 ppm offset
        // noted above.
        Assert.Equal(101.3250144354, PressureUnit.ConverttoKPa(760.0, PressureUnit.mmHg_0C), 9);
        // Between two pressure units, Unit.Convert matches going through kPa: 1 bar is 100 kPa,
        // which is 14.504 psi.
        Assert.Equal(14.503773773, Unit.Convert(1.0, PressureUnit.bar, PressureUnit.psi), 8);
    }

    [Fact]
    public void ConvertLeavesEmptyUnitsAloneAndRefusesOtherQuantities()
    {
        // An Empty source unit returns the value unchanged.
        Assert.Equal(5.0, Unit.Convert(5.0, Unit.Empty, PressureUnit.kPa));
        // Pressure to temperature gives NaN, and the out form of Convert returns false for the
        // same pair; volts to milliamps also gives NaN.
        Assert.True(double.IsNaN(Unit.Convert(5.0, PressureUnit.kPa, TemperatureUnit.C)));
        Assert.False(PressureUnit.kPa.Convert(5.0, TemperatureUnit.C, out _));
        Assert.True(double.IsNaN(Unit.Convert(5.0, ElectricUnit.V, ElectricUnit.mA)));
    }

    [Fact]
    public void UnknownIdGivesEmptyAndUnknownNameGivesNull()
    {
        // An unknown id gives the Empty unit, but an unknown name gives null; names match
        // regardless of case, so "KPA" finds kPa.
        Assert.Same(PressureUnit.Empty, Units.GetUnitById(9999));
        Assert.Null(Units.GetUnitByName("furlong"));
        Assert.Same(PressureUnit.kPa, Units.GetUnitByName("KPA"));
    }

    [Fact]
    public void RegisteredCustomUnitConvertsUntilRemoved()
    {
        // 1 kPa = 1000 custom units
        var custom = new PressureUnit(-7, "myP", PressureUnit.kPa, 1000) { IsCustomized = true };
        // Registration changes static state shared across tests, so removal runs in finally and
        // later tests never see the unit.
        PressureUnit.RegisterCustomUnits(new[] { custom });
        try
        {
            Assert.Same(custom, Units.GetUnitById(-7));
            Assert.Same(custom, Units.GetUnitByName("MYP"));
            // A custom unit is found by id and by name but is left out of the default unit list.
            Assert.DoesNotContain(custom, PressureUnit.GetDefaultUnits(false));
            // 2 kPa times 1000 gives 2000, and 2000 converts back to 2.
            Assert.Equal(2000.0, Units.Convert(2.0, PressureUnit.kPa, custom), 9);
            Assert.Equal(2.0, PressureUnit.ConverttoKPa(2000.0, custom), 9);
        }
        finally
        {
            PressureUnit.RemoveCustomUnits();
        }
        // Once the unit is removed, id −7 falls back to Empty.
        Assert.Same(Unit.Empty, Units.GetUnitById(-7));
    }

    [Fact]
    public void GaugeAbsoluteCrossingUsesTheAtmosphere()
    {
        // A kPa unit marked absolute, so converting into it from a gauge source adds the
        // atmosphere.
        var kPaAbs = new PressureUnit(-8, "kPaA", PressureUnit.kPa, 1) { PUnitType = PressureUnitType.Absolute };
        var option = new PressureUnitConvertOption { SourceUnit = PressureUnit.kPa, DestUnit = kPaAbs, PressureType_NormalPressureUnit = PressureType.G, Atmosphere_kPa = 101.325 };
        // 50 kPa gauge + 101.325 = 151.325 kPa absolute; the float overload agrees to three
        // places.
        Assert.Equal(151.325, Units.Convert(50.0, option), 9);
        Assert.Equal(151.325f, Units.Convert(50f, option), 3);

        option.PressureType_NormalPressureUnit = PressureType.A;
        // When the source pressure is already absolute, nothing is added.
        Assert.Equal(50.0, Units.Convert(50.0, option), 9);

        option = new PressureUnitConvertOption { SourceUnit = kPaAbs, DestUnit = PressureUnit.bar, PressureType_NormalPressureUnit = PressureType.G, Atmosphere_kPa = 100 };
        // 150 kPa abs − 100 = 50 kPa gauge, which is 0.5 bar.
        Assert.Equal(0.5, Units.Convert(150.0, option), 9);

        // Between two ordinary units the pressure type changes nothing.
        option = new PressureUnitConvertOption { SourceUnit = PressureUnit.bar, DestUnit = PressureUnit.kPa, PressureType_NormalPressureUnit = PressureType.G, Atmosphere_kPa = 100 };
        Assert.Equal(100.0, Units.Convert(1.0, option), 9);
    }

    [Fact]
    public void TemperatureConvertsThroughCelsiusAndSpansDropTheOffset()
    {
        // 100 °C is 212 °F, 273.15 K is 0 °C, and −40 is the same on both scales.
        Assert.Equal(212.0, TemperatureUnit.ConvertFromCelsius(100.0, TemperatureUnit.F), 9);
        Assert.Equal(0.0, TemperatureUnit.ConvertToCelsius(273.15, TemperatureUnit.K), 9);
        Assert.Equal(-40.0, Unit.Convert(-40.0, TemperatureUnit.C, TemperatureUnit.F), 9);
        // A difference drops the offset: a span of 18 °F is 10 °C.
        Assert.Equal(10.0, TemperatureUnit.ConvertDiffToCelsius(18.0, TemperatureUnit.F), 9);
    }

    [Fact]
    public void XVersionParsesCategoryAndNumbers()
    {
        // The text before " V" is the category, and the numbers after it are read as major, minor
        // and so on.
        var v = new XVersion("IXVOTRA-HPL V1.2.3");
        Assert.Equal("IXVOTRA-HPL", v.Category);
        Assert.Equal(1, v.Major);
        Assert.Equal(2, v.Minor);

        // Without a category, only the numbers are read.
        var plain = new XVersion("4.10.2");
        Assert.Equal("", plain.Category);
        Assert.Equal(10, plain.Minor);
        // An empty text gives a version that IsValid rejects.
        Assert.False(XVersion.IsValid(new XVersion(string.Empty)));
    }

    [Fact]
    public void DefaultIsAFreshVersionWhoseTextReparses()
    {
        // Each read of Default gives a new object, so editing one leaves the next read untouched
        // and still invalid; setting Text parses it again.
        var first = XVersion.Default;
        first.Text = "CDP V3.8";
        Assert.Equal("CDP", first.Category);
        Assert.Equal(3, first.Major);
        Assert.NotSame(first, XVersion.Default);
        Assert.False(XVersion.IsValid(XVersion.Default));
    }

    [Fact]
    public void XVersionComparesNumbersPartByPart()
    {
        // Numbers compare part by part as integers, so 10 beats 9. A V prefix and a trailing zero
        // part change nothing, and any version is greater than null.
        Assert.True(new XVersion("V1.0.5.8").CompareTo(new XVersion("V1.0.5.9")) < 0);
        Assert.True(new XVersion("1.10").CompareTo(new XVersion("1.9")) > 0);
        Assert.Equal(0, new XVersion("V2.1").CompareTo(new XVersion("2.1.0")));
        Assert.True(new XVersion("1.0").CompareTo(null) > 0);
    }

    [Fact]
    public void PressureTypeConverterReadsNamesAndCodes()
    {
        // Both a letter and a numeric code are read; "2" maps to D.
        Assert.Equal(PressureType.A, PressureTypeConverter.Convert("A"));
        Assert.Equal(PressureType.D, PressureTypeConverter.Convert("2"));
        Assert.Equal(PressureType.S, PressureTypeConverter.Convert("S"));
        // Lowercase "a" is not read as A; it gives G.
        Assert.Equal(PressureType.G, PressureTypeConverter.Convert("a"));
        // The name is sent as text and parsed back: one name per value.
        Assert.Equal("A", PressureType.Absolute.ToString());
    }

    /// <summary>
    /// A diagnosis check whose result comes from a replaceable delegate and whose interval is 10
    /// ms.
    /// </summary>
    class Check : Obdalio.Diagnosis.IDiagnosisable
    {
        public Func<List<Obdalio.Diagnosis.XException>?> Run = () => null;
        public List<Obdalio.Diagnosis.XException>? Execute() => Run();
        public int IntervalMilliseconds => 10;
    }

    /// <summary>
    /// A check that keeps throwing does not keep the checks after it from running.
    /// </summary>
    [Fact]
    public void AThrowingCheckLeavesTheOthersRunning()
    {
        var exceptions = new Obdalio.Diagnosis.ExceptionManager();
        var manager = new Obdalio.Diagnosis.DiagnosisManager(exceptions, 10);
        var error = new Obdalio.Diagnosis.XException(301, "leak", Obdalio.Diagnosis.ExceptionLogLevel.User, Obdalio.Diagnosis.ExceptionLevel.I);
        // The throwing check is registered first, so code 301 appears only if the manager keeps
        // going past the exception.
        manager.Register(new Check { Run = () => throw new InvalidOperationException() });
        manager.Register(new Check { Run = () => new List<Obdalio.Diagnosis.XException> { error } });
        manager.Start();
        try
        {
            // Polls every 20 ms, for up to three seconds, until code 301 appears in the exception
            // manager.
            var until = DateTime.Now.AddSeconds(3);
            while (!exceptions.ExceptionDictionary.ContainsKey(301) && DateTime.Now < until) Thread.Sleep(20);
            Assert.True(exceptions.ExceptionDictionary.ContainsKey(301));
        }
        finally
        {
            // Stop runs in finally so the manager stops even when the assertion fails.
            manager.Stop();
        }
    }
}
