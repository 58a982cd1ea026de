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
    // Names the module commands (008) use.
    FS = Fullspan,
    RD = Reading,
    AbsoluteValue = Absolute,
    Both = Compound,
}
