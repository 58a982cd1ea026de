namespace Obdalio.Business.ProcessFunctions;

/// <summary>
/// Where a value lies relative to the alarm limits.
/// </summary>
public enum AlarmStatus
{
    Normal,
    BelowLowerLimit,
    AboveUpperLimit
}
