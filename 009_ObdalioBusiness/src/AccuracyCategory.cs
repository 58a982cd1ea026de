namespace Obdalio.Business;

/// <summary>
/// Categories a module's accuracy specification can take.
/// </summary>
public enum AccuracyCategory
{
    Fullspan,
    Reading,
    Compound,
    Textual,
    Absolute,
    Segment,
}
