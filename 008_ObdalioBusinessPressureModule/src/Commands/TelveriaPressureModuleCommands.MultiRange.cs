/*
 * Writes the two sub-ranges of a multi-range module, one command each, then sends a reload
 * command. The first command without an OK reply ends the method with false, so the module may
 * keep the first range written without the second.
 */
using Obdalio.Comm.Dispatcher;
using Obdalio.Core;
using Obdalio.Protocols.Ascii;

namespace Obdalio.Business.PressureModule.Commands;

partial class TelveriaPressureModuleCommands
{
    /// <summary>
    /// Writes both sub-ranges of a multi-range (DPS_EX) module in the form R:RANGE reads them,
    /// "W:RANGE:{n}:{lower}:{upper}:{UNIT}:{type}:{accuracy code}", then reloads the ranges (W:OSRAN:1).
    /// </summary>
    public virtual bool TransferMultiRange(float lower0, float upper0, float lower1, float upper1, PressureUnit pUnit, PressureType pType, byte accuracy0, byte accuracy1)
    {
        // The unit is mapped to its command name once and shared by both sub-ranges.
        string unit = TelveriaPressureModuleUnitMap.GetCommandsPUnitNameByPUnit(pUnit);
        var ranges = new[] { (lower0, upper0, accuracy0), (lower1, upper1, accuracy1) };
        for (int i = 0; i < ranges.Length; i++)
        {
            // Index i gives sub-range number i + 1, so the tuples go out as ranges 1 and 2; the
            // floats are formatted by interpolation under the current culture.
            var cmd = new AsciiCommand(this.Address, $"W:RANGE:{i + 1}:{ranges[i].Item1}:{ranges[i].Item2}:{unit}:{pType}:{ranges[i].Item3}", this.IsProxied) as ICommand;
            if (!AsciiResponse.ResponsedDataIsOK(this.Dispatcher.Execute(cmd) as AsciiResponse))
                return false;
        }
        // The reload is sent only after both writes got an OK reply.
        var reload = new AsciiCommand(this.Address, "W:OSRAN:1", this.IsProxied) as ICommand;
        return AsciiResponse.ResponsedDataIsOK(this.Dispatcher.Execute(reload) as AsciiResponse);
    }
}
