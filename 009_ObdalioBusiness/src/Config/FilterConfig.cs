/*
 * Holds filter settings: whether filtering is on, which FilterType to use, a maximum delta with
 * its unit, a first-order factor and a filter time in seconds. The defaults are off, first-order,
 * a NaN delta with an empty unit, factor 1 and 10 seconds.
 */
using Obdalio.Business.ProcessFunctions;
using Obdalio.Core;

namespace Obdalio.Business.Config;

public class FilterConfig
{
    public bool Enable { get; set; } = false;
    public FilterType FilterType { get; set; } = FilterType.FirstOrder;
    public double MaxDelta { get; set; } = double.NaN;
    public Unit MaxDeltaUnit { get; set; } = Unit.Empty;
    public double FirstOrderFilterFactor { get; set; } = 1;
    public int FilterTimeSeconds { get; set; } = 10;

    public FilterConfig()
    {
    }
    public FilterConfig(FilterType filterType)
    {
        FilterType = filterType;
    }
    public FilterConfig(bool enable, FilterType filterType, double maxDelta, Unit maxDeltaUnit, double firstOrderFilterFactor, int filterTimeSeconds)
    {
        Enable = enable;
        FilterType = filterType;
        MaxDelta = maxDelta;
        MaxDeltaUnit = maxDeltaUnit;
        FirstOrderFilterFactor = firstOrderFilterFactor;
        FilterTimeSeconds = filterTimeSeconds;
    }
    /// <summary>
    /// Copies every property from the given config; a null config throws when its first property is
    /// read.
    /// </summary>
    public FilterConfig(FilterConfig config) : this()
    {
        Enable = config.Enable;
        FilterType = config.FilterType;
        MaxDelta = config.MaxDelta;
        MaxDeltaUnit = config.MaxDeltaUnit;
        FirstOrderFilterFactor = config.FirstOrderFilterFactor;
        FilterTimeSeconds = config.FilterTimeSeconds;
    }
}
