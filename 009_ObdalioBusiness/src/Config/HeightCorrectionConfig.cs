/*
 * Holds height-correction settings and converts density, gravity and height from the chosen unit
 * system into SI. Values are stored in whichever system UnitsType names, SI by default. Each
 * GetX_SI method passes its value through UnitsConverter with SI as the target. UnitsConverter is
 * stateless and converts each quantity in either direction by multiplying by a fixed factor.
 */
using Obdalio.Core;

namespace Obdalio.Business.Config;

public class HeightCorrectionConfig
{
    public bool Enable { get; set; } = false;
    public UnitsType UnitsType { get; set; } = UnitsType.SI;
    /// <summary>
    /// The defaults are SI values, matching the default UnitsType; changing UnitsType alone does
    /// not rescale them.
    /// </summary>
    public double Density { get; set; } = 1.293;
    public double Gravity { get; set; } = 9.8;
    public double Height { get; set; } = 1;
    public double TemperatureValue { get; set; } = 25;
    public Unit TemperatureUnit { get; set; } = Obdalio.Core.TemperatureUnit.C;

    public HeightCorrectionConfig()
    {
    }

    /// <summary>
    /// This shorter form sets the temperature to NaN with an empty unit instead of keeping the 25
    /// and TemperatureUnit.C defaults, and leaves UnitsType at SI.
    /// </summary>
    public HeightCorrectionConfig(bool enable, double density, double gravity, double height) : this(enable, density, gravity, height, double.NaN, Unit.Empty)
    {
    }

    public HeightCorrectionConfig(bool enable, double density, double gravity, double height, double temperatureValue, Unit temperatureUnit)
    {
        Enable = enable;
        Density = density;
        Gravity = gravity;
        Height = height;
        TemperatureValue = temperatureValue;
        TemperatureUnit = temperatureUnit;
    }

    public HeightCorrectionConfig(HeightCorrectionConfig config) : this()
    {
        Enable = config.Enable;
        UnitsType = config.UnitsType;
        Density = config.Density;
        Gravity = config.Gravity;
        Height = config.Height;
        TemperatureValue = config.TemperatureValue;
        TemperatureUnit = config.TemperatureUnit;
    }

    public double GetDensity_SI()
    {
        // Example: with UnitsType BI and Density 2 this gives 2 × 16.02 = 32.04; with UnitsType SI
        // the stored value comes back unchanged.
        return UnitsConverter.ToDensity(Density, UnitsType, UnitsType.SI);
    }

    public double GetGravity_SI()
    {
        return UnitsConverter.ToGravity(Gravity, UnitsType, UnitsType.SI);
    }

    public double GetHeight_SI()
    {
        return UnitsConverter.ToHeight(Height, UnitsType, UnitsType.SI);
    }
}

public class UnitsConverter
{
    /// <summary>
    /// The factors in each ToSI/ToBI pair multiply to 1 (2.54 × 0.3937007874016 ≈ 1), so converting
    /// one way and back restores the value up to rounding.
    /// </summary>
    public static double ToSIHeight(double biHeight)
    {
        return biHeight * 2.54;
    }

    public static double ToBIHeight(double siHeight)
    {
        return siHeight * 0.3937007874016;
    }

    public static double ToHeight(double value, UnitsType srcUnitsType, UnitsType destUnitsType)
    {
        // When both systems match, the value comes back untouched; otherwise the destination picks
        // the factor, so ToHeight(10, BI, SI) gives 25.4. The last branch returns 0 for a
        // destination that is neither SI nor BI.
        if (srcUnitsType == destUnitsType)
            return value;
        else if (destUnitsType == UnitsType.BI)
            return ToBIHeight(value);
        else if (destUnitsType == UnitsType.SI)
            return ToSIHeight(value);
        else
            return 0;
    }

    // --------------------------------------------------------------------------

    public static double ToSIDensity(double biDensity)
    {
        return biDensity * 16.02;  // lb/ft3 = 16.02 kg/m3
    }

    public static double ToBIDensity(double siDensity)
    {
        return siDensity * 0.062421972534;
    }

    public static double ToDensity(double value, UnitsType srcUnitsType, UnitsType destUnitsType)
    {
        if (srcUnitsType == destUnitsType)
            return value;
        else if (destUnitsType == UnitsType.BI)
            return ToBIDensity(value);
        else if (destUnitsType == UnitsType.SI)
            return ToSIDensity(value);
        else
            return 0;
    }

    // ----------------------------------------------------------------------------

    public static double ToSIGravity(double biGravity)
    {
        return biGravity * 0.3048;
    }

    public static double ToBIGravity(double siGravity)
    {
        return siGravity * 3.280839895013;
    }

    public static double ToGravity(double value, UnitsType srcUnitsType, UnitsType destUnitsType)
    {
        if (srcUnitsType == destUnitsType)
            return value;
        else if (destUnitsType == UnitsType.BI)
            return ToBIGravity(value);
        else if (destUnitsType == UnitsType.SI)
            return ToSIGravity(value);
        else
            return 0;
    }
}
