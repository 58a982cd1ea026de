namespace Obdalio.Business.Pressure;

/// <summary>
/// Whether automatic ranging is a separate functional item.
/// </summary>
public enum AutoRangeType
{
    /// <summary>
    /// 无
    /// </summary>
    NoFunctionalItem,
    /// <summary>
    /// 独立功能项
    /// </summary>
    IndependentFunctionalItem,
    // Names the module constructors (008, 014, 015) use.
    Disabled = NoFunctionalItem,
    single = NoFunctionalItem,
    OneChannel = NoFunctionalItem,
    QuickGear = IndependentFunctionalItem,
}
