/*
 * Reads and sets the pressure type a quartz-sensor module works in by sending ASCII commands
 * through the inherited Dispatcher to this module's Address, proxied or not as IsProxied says.
 * Each method builds one AsciiCommand, runs it with its own AsciiPolicy and reports success as a
 * bool.
 */
using Obdalio.Comm.Dispatcher;
using Obdalio.Core;
using Obdalio.Protocols.Ascii;

namespace Obdalio.Business.PressureModule.Commands
{
    /// <summary>
    /// Commands of the quartz sensor modules (CDP), which also have a sensor work mode: R:OMODE answers
    /// the pressure type (G/A/D/S), W:OMODE:{type} sets it.
    /// </summary>
    public class CDPMCommands : TelveriaPressureModuleCommands
    {
        public CDPMCommands(TelveriaPressureModuleFeature feature, PMCommParams commParams) : base(feature, commParams)
        {
        }

        public bool GetSensorWorkMode(out PressureType type)
        {
            // The out value is set before any return, so a failed read leaves the caller with
            // Unknown.
            type = PressureType.Unknown;
            var cmd = new AsciiCommand(this.Address, "R:OMODE::", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(500)) as AsciiResponse;
            // A null reply, a reply that is not normal and a reply with empty data all count as
            // failure.
            if (AsciiResponse.IsNullOrNotNormalResponse(response) || string.IsNullOrEmpty(response.Data))
                return false;
            // Trailing spaces and colons are stripped before conversion, so "G: " is converted as
            // "G".
            type = PressureTypeConverter.Convert(response.Data.TrimEnd(' ', ':'));
            return true;
        }

        public bool SetSensorWorkMode(PressureType type)
        {
            // Interpolation sends the enum member's name as ToString gives it, not its number.
            var cmd = new AsciiCommand(this.Address, $"W:OMODE:{type}", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
            return AsciiResponse.ResponsedDataIsOK(response);
        }
    }
}
