/*
 * Holds stability-check settings: whether the check is on, peak-to-peak or average evaluation, a
 * threshold given as a percentage or as an absolute value with a unit, and a time window in
 * seconds. The defaults are off, peak-to-peak, 0.5 percent and 30 seconds.
 */
using Obdalio.Business.ProcessFunctions;
using Obdalio.Core;

namespace Obdalio.Business.Config;

public class StabilityConfig
{
    public bool Enable { get; set; } = false;
    public StabilityType StabilityType { get; set; } = StabilityType.PeakToPeak;
    /// <summary>
    /// Picks the threshold that applies: StabilityValueInPercent when true, or StabilityValue with
    /// StabilityUnit when false. Both values are stored, so switching the flag keeps the other one.
    /// </summary>
    public bool IsStabilityValueInPercent { get; set; } = true;
    public double StabilityValueInPercent { get; set; } = 0.5;
    public double StabilityValue { get; set; } = 0;
    public Unit StabilityUnit { get; set; } = Unit.Empty;
    public int StabilityTimeSeconds { get; set; } = 30;

    public StabilityConfig()
    {
    }

    public StabilityConfig(bool enable, StabilityType stabilityType, bool isStabilityValueInPercent, double stabilityValueInPercent, double stabilityValue, Unit stabilityUnit, int stabilityTimeSeconds)
    {
        Enable = enable;
        StabilityType = stabilityType;
        IsStabilityValueInPercent = isStabilityValueInPercent;
        StabilityValueInPercent = stabilityValueInPercent;
        StabilityValue = stabilityValue;
        StabilityUnit = stabilityUnit;
        StabilityTimeSeconds = stabilityTimeSeconds;
    }

    public StabilityConfig(StabilityConfig config) : this()
    {
        Enable = config.Enable;
        StabilityType = config.StabilityType;
        IsStabilityValueInPercent = config.IsStabilityValueInPercent;
        StabilityValueInPercent = config.StabilityValueInPercent;
        StabilityValue = config.StabilityValue;
        StabilityUnit = config.StabilityUnit;
        StabilityTimeSeconds = config.StabilityTimeSeconds;
    }
}
