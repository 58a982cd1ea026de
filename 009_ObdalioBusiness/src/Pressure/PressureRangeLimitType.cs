namespace Obdalio.Business.Pressure;

/// <summary>
/// Over-range limits of a module's ranges: as the range type gives them, or absolute (Pabs).
/// </summary>
public enum PressureRangeLimitType
{
    Normal,
    Pabs,
}
