using Obdalio.Business;
using Obdalio.Business.Config;
using Obdalio.Business.ProcessFunctions;

/// <summary>
/// Other spellings callers use for Obdalio.Business enum members whose names are stored as text (config
/// files, module keys): static extension members, so that each value keeps one name (see CoreAliases.cs
/// in Obdalio.Core). One class per enum.
/// </summary>
public static class ModuleCategoryAliases
{
    extension(ModuleCategory)
    {
        public static ModuleCategory PressureModule => ModuleCategory.Pressure;
    }
}

public static class UnitsTypeAliases
{
    extension(UnitsType)
    {
        public static UnitsType Metric => UnitsType.SI;
        public static UnitsType Imperial => UnitsType.BI;
        public static UnitsType US => UnitsType.BI;
        public static UnitsType Inch => UnitsType.BI;
    }
}

public static class FilterTypeAliases
{
    extension(FilterType)
    {
        // Exponential smoothing is the first-order filter.
        public static FilterType Exponential => FilterType.FirstOrder;
        // The filter for which the max delta matters: an average restarted by a larger step.
        public static FilterType MaxDelta => FilterType.Average;
        // 017 maps NngFilterType (FirstOrder, Average) onto these two in that order.
        public static FilterType FilterType_GenericFilter => FilterType.FirstOrder;
        public static FilterType FilterType_ModbusFilter => FilterType.Average;
    }
}

public static class StabilityTypeAliases
{
    extension(StabilityType)
    {
        // The span of the values in the window.
        public static StabilityType Span => StabilityType.PeakToPeak;
        // The deviation from the moving average.
        public static StabilityType Dynamic => StabilityType.Average;
    }
}

public static class FilterRemoveExtremumModeAliases
{
    extension(FilterRemoveExtremumMode)
    {
        // Both are set with a ratio (0.3), which only the Custom mode takes.
        public static FilterRemoveExtremumMode MinMaxAbort => FilterRemoveExtremumMode.Custom;
        public static FilterRemoveExtremumMode FilterRemoveExtremumMode_DiffLimit => FilterRemoveExtremumMode.Custom;
    }
}
