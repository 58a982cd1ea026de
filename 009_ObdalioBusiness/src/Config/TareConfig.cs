/*
 * Holds a tare setting: an on flag and a tare value with its unit, which default to off, 0 and an
 * empty unit.
 */
using Obdalio.Core;

namespace Obdalio.Business.Config;

public class TareConfig
{
    public bool Enable { get; set; } = false;
    public double TareValue { get; set; } = 0;
    public Unit Unit { get; set; } = Unit.Empty;

    public TareConfig()
    {
    }

    public TareConfig(bool enable, double tareValue, Unit unit)
    {
        Enable = enable;
        TareValue = tareValue;
        Unit = unit;
    }

    /// <summary>
    /// The copy goes through the three-argument constructor; a null config throws.
    /// </summary>
    public TareConfig(TareConfig config) : this(config.Enable, config.TareValue, config.Unit)
    {
    }
}
