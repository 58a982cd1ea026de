/*
 * Holds scaling settings: whether scaling is on, the transfer-function types inside and outside
 * the input range, the input range and unit, the output range and unit, and the number of output
 * decimals. The ranges default to NaN with empty units, and the decimals default to 4. The
 * constructors chain toward the ten-argument one, so every parameterised path ends in the same
 * assignments.
 */
using Obdalio.Business.XferFunction;
using Obdalio.Core;

namespace Obdalio.Business.Config;

public class ScaleConfig
{
    public bool Enable { get; set; } = false;
    public XferFunType InsideFunType { get; set; } = XferFunType.Linear;
    public XferFunType OutsideFunType { get; set; } = XferFunType.Linear;
    public double InputLrv { get; set; } = double.NaN;
    public double InputUrv { get; set; } = double.NaN;
    public Unit InputUnit { get; set; } = Unit.Empty;
    public double OutputLrv { get; set; } = double.NaN;
    public double OutputUrv { get; set; } = double.NaN;
    public Unit OutputUnit { get; set; } = Unit.Empty;
    public int OutputDecimals { get; set; } = 4;

    public ScaleConfig()
    {
    }

    /// <summary>
    /// Passes insideFunType twice, so the outside type equals the inside type unless it is set
    /// later.
    /// </summary>
    public ScaleConfig(bool enable, XferFunType insideFunType, double inputLrv, double inputUrv, Unit inputUnit, double outputLrv, double outputUrv, Unit outputUnit, int outputDecimals) : this(enable, insideFunType, insideFunType, inputLrv, inputUrv, inputUnit, outputLrv, outputUrv, outputUnit, outputDecimals)
    {
    }

    public ScaleConfig(bool enable, XferFunType insideFunType, XferFunType outsideFunType, double inputLrv, double inputUrv, Unit inputUnit, double outputLrv, double outputUrv, Unit outputUnit, int outputDecimals)
    {
        Enable = enable;
        InsideFunType = insideFunType;
        OutsideFunType = outsideFunType;
        InputLrv = inputLrv;
        InputUrv = inputUrv;
        InputUnit = inputUnit;
        OutputLrv = outputLrv;
        OutputUrv = outputUrv;
        OutputUnit = outputUnit;
        OutputDecimals = outputDecimals;
    }

    public ScaleConfig(bool enable, XferFunType insideFunType, TRange inRange, TRange outRange) : this(enable, insideFunType, insideFunType, inRange, outRange)
    {
    }

    /// <summary>
    /// Unpacks both TRange values; the output range's Digits becomes OutputDecimals, and the input
    /// range's Digits is not kept.
    /// </summary>
    public ScaleConfig(bool enable, XferFunType insideFunType, XferFunType outsideFunType, TRange inRange, TRange outRange) : this(enable, insideFunType, outsideFunType, inRange.LRV, inRange.URV, inRange.Unit, outRange.LRV, outRange.URV, outRange.Unit, outRange.Digits)
    {
    }

    /// <summary>
    /// Copies all ten properties; a null config throws on the first read.
    /// </summary>
    public ScaleConfig(ScaleConfig config) : this()
    {
        Enable = config.Enable;
        InsideFunType = config.InsideFunType;
        OutsideFunType = config.OutsideFunType;
        InputLrv = config.InputLrv;
        InputUrv = config.InputUrv;
        InputUnit = config.InputUnit;
        OutputLrv = config.OutputLrv;
        OutputUrv = config.OutputUrv;
        OutputUnit = config.OutputUnit;
        OutputDecimals = config.OutputDecimals;
    }
}
