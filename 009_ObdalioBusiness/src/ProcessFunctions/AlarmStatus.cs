namespace Obdalio.Business.ProcessFunctions;

/// <summary>
/// Where a value lies relative to the alarm limits.
/// </summary>
public enum AlarmStatus
{
    Normal,
    BelowLowerLimit,
    AboveUpperLimit,
    // Without an alarm function a value counts as within its limits.
    Qualified = Normal,
    None = Normal,
    Discharged = Normal,
}
