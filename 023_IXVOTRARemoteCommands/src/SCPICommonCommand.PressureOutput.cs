/*
 * Registers the pressure-related SCPI command patterns and implements a set of their handlers,
 * each of which turns one request into one CommandResponse. Read handlers take a snapshot from
 * GetNngLiveData or GetControlSetupInfo and format it as text, usually as value or range followed
 * by a unit name. Write handlers check the parameter count and values, then call a ControllerAPI
 * or SystemAPI setter and turn its boolean or IsSuccess result into Success or
 * command_not_executed. Initialize_PressureOutput has to run after s_SCPIEntity exists, because
 * the handlers can only be reached through the patterns it registers. Several readers share one
 * unit rule: a gauge pressure type shown in an absolute unit gets ".a" appended to the unit's
 * communication name.
 */
using System;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using Obdalio.Core;
using Obdalio.Protocols.Scpi;
using static IXVOTRA.NngClient.API.ControllerAPI;
using static IXVOTRA.NngClient.API.SystemAPI;

namespace IXVOTRA.Remote.Commands
{
    internal static partial class SCPICommonCommand
    {
        /// <summary>Get the measurement pressure value where the module is located
        /// <para>
        ///     <para><c>Param: 1 - Pressure value;</c></para>
        ///     <para><c>Param: 2 - IPM_H Pressure value;</c></para>
        ///     <para><c>Param: 3 - IPM_L Pressure value;</c></para>
        ///     <para><c>Param: 4 - EXTPM Pressure value;</c></para>
        ///     <para><c>Param: 6 - Baro Pressure;</c></para>
        /// </para>
        /// </summary>
        /// <returns>SCPI response result</returns>
        private static CommandResponse GetModulePressure(CommandRequest request)
        {
            //第一步，判断传入的参数是否符合要求
            if (!CheckModuleIdParam(request.ParameterInfo.Params, out int moduleId, out CommandError commandError))
                return new CommandResponse(commandError);

            //第二步，获取压力值
            var liveData = GetNngLiveData();
            // Each accepted module id sets resValue below, and any other id returns early, so the
            // empty start value never reaches the final response.
            var resValue = string.Empty;
            // Module 1 reads the top-level live value, while 2, 3, 4 and 6 each read their own
            // fields under RealTimeInfo; id 5 is not handled here.
            if (moduleId == 1)
            {
                // The cast assumes the unit id from live data resolves to a PressureUnit; any
                // other unit type would make the cast throw.
                var unit = (PressureUnit)Units.GetUnitById(liveData.UnitID);
                var pType = liveData.PType;
                // Example: with a pressure type of Gauge and a unit whose PUnitType is Absolute
                // and whose CommunicationName is "X", the unit text becomes "X.a"; with any other
                // combination it stays "X".
                string stringType = PressureType.Gauge == pType && PressureUnitType.Absolute == unit.PUnitType ? $"{unit.CommunicationName}.a" : unit.CommunicationName;
                // The response has the form "value,unit", with a comma and no space, unlike the
                // range readers further down, which put a space before the unit.
                resValue = liveData.ValueText + "," + stringType;
            }
            //IPM_H
            else if (moduleId == 2)
            {
                // IPM_H branch: it applies the same unit and suffix rule to the IPMH_ fields of
                // RealTimeInfo.
                var unit = (PressureUnit)Units.GetUnitById(liveData.RealTimeInfo.IPMH_UnitId);
                var pType = liveData.RealTimeInfo.IPMH_PType;
                string stringType = PressureType.Gauge == pType && PressureUnitType.Absolute == unit.PUnitType ? $"{unit.CommunicationName}.a" : unit.CommunicationName;
                resValue = liveData.RealTimeInfo.IPMH_PValueText + "," + stringType;
            }
            //IPM_L
            else if (moduleId == 3)
            {
                // IPM_L branch: it applies the same rule to the IPML_ fields.
                var unit = (PressureUnit)Units.GetUnitById(liveData.RealTimeInfo.IPML_UnitId);
                var pType = liveData.RealTimeInfo.IPML_PType;
                string stringType = PressureType.Gauge == pType && PressureUnitType.Absolute == unit.PUnitType ? $"{unit.CommunicationName}.a" : unit.CommunicationName;
                resValue = liveData.RealTimeInfo.IPML_PValueText + "," + stringType;
            }
            //APM
            else if (moduleId == 4)
            {
                // External module branch: it applies the same rule to the ExtPM_ fields.
                var unit = (PressureUnit)Units.GetUnitById(liveData.RealTimeInfo.ExtPM_UnitId);
                var pType = liveData.RealTimeInfo.ExtPM_Ptype;
                string stringType = PressureType.Gauge == pType && PressureUnitType.Absolute == unit.PUnitType ? $"{unit.CommunicationName}.a" : unit.CommunicationName;
                resValue = liveData.RealTimeInfo.ExtPM_PValueText + "," + stringType;
            }
            //BaroPressure
            else if (moduleId == 6)
            {
                // Barometric branch: it applies the same rule to the Baro_ fields.
                var unit = (PressureUnit)Units.GetUnitById(liveData.RealTimeInfo.Baro_UnitId);
                var pType = liveData.RealTimeInfo.Baro_PType;
                string stringType = PressureType.Gauge == pType && PressureUnitType.Absolute == unit.PUnitType ? $"{unit.CommunicationName}.a" : unit.CommunicationName;
                resValue = liveData.RealTimeInfo.Baro_PValueText + "," + stringType;
            }
            else
            {
                // This catches any id that CheckModuleIdParam lets through but that has no branch
                // above, for example 5.
                return new CommandResponse(CommandError.parameter_not_allowed);
            }
            // Trim only strips whitespace at the two ends of the combined string, not whitespace
            // next to the comma.
            return new CommandResponse(resValue.Trim());
        }

        /// <summary>初始化压力校准接口</summary>
        public static void Initialize_PressureOutput()
        {
            // Because of the null-conditional call, nothing is registered and no error is raised
            // if s_SCPIEntity is still null. Some handlers sit behind more than one pattern:
            // MODule:CONTrol and MODE share a getter and a setter, and SLEWrate:LIMIt <Value> and
            // SLEWrate <Value> both call SetSlewRateLimit.
            s_SCPIEntity?.Commands.AddCommands(
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure?", GetPressure),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:STABle?", GetPressureStable),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:MODule:CONTrol?", GetPressureModuleControl),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:MODule:CONTrol <Value>", SetPressureModuleControl),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:SETPoint:LIMit?", GetSetPointLimitRange),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:MODE?", GetPressureModuleControl),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:MODE <Value>", SetPressureModuleControl),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:TARGet:RANGe?", GetPressureTargetRange),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:TARGet?", GetPressureTarget),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:TARGet <Value>", SetPressureTarget),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:RANGe?", GetPressureRange),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:AZERo?", GetPressureAutoZero),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:AZERo <Value>", SetPressureAutoZero),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:ZERO:POINt:STRAtegy?", GetZeroPointCtrlStrategy),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:ZERO:POINt:STRAtegy <value>", SetZeroPointCtrlStrategy),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:MODule?", GetModuleIndex),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:MODule <Index>", SetModuleIndex),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:PLIMit:ENABle <Value>", SetSetPointLimitEnable),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:PLIMit:ENABle?", GetSetPointLimitEnable),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:PLIMit <Lv>,<Uv>", SetSetPointLimit),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:PLIMit?", GetSetPointLimit),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:CONTrol:INFO?", GetControlInfo),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:TYPE?", GetPressureType),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:TYPE <Type>", SetPressureType),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:CONTrol:MODE?", GetControlMode),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:CONTrol:MODE <Value>", SetControlMode),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:CONTrol:STABility?", GetStability),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:CONTrol:STABility:LIMit?", GetStabilityLimit),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:CONTrol:STABility <Value1>,<Value2>,<Value3>", SetStability),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:CONTrol:SLEWrate?", GetSlewRate),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:CONTrol:SLEWrate:LIMIt?", GetSlewRateLimit),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:CONTrol:SLEWrate:MAX", SetSlewRateMAX),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:CONTrol:SLEWrate:LIMIt <Value>", SetSlewRateLimit),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:CONTrol:SLEWrate <Value>", SetSlewRateLimit),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:CONTrol:HEIGht:CORRection?", GetHeightCorrection),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:CONTrol:HEIGht:CORRection <Enable>,<UnitType>,<Height>,<Density>,<Gravity>,<Temp>", SetHeightCorrection),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:CONTrol:TARE?", GetTare),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:CONTrol:TARE <Enable>,<Tare>", SetTare),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:FIXEd:ATM?", GetFixedATMPV),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:FIXEd:ATM <value>", SetFixedATMPV),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:SWITch:TYPE?", GetSwitchType),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:SWITch:TYPE <value>", SetSwitchType),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:SWITch:VALUe?", GetSwitchValue),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:SWITch:VALUe:RESEt", SetSwitchValueRest),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:Vent?", GetVentPressure),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:Vent <value>", SetVentPressure),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:Vent:LIMit?", GetVentPressureLimit),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:EXTEnd:INTErface:STATe?", GetExtendInterfaceState),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:EXTEnd:INTErface:Remote <type>,<value>", SetExtendRemodeState),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:EXTEnd:INTErface:MODE <type>,<mode>", SetExtendMode),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:EXTEnd:INTErface:MODE? <type>", GetExtendMode),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:STEP?", GetPressureStep),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:STEP <Value>", SetPressureStep),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:STEP:UP", PressureStepUp),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:STEP:DOWN", SetPressureDown),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:STEP:RANGe?", GetPressureStepRange), 
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:METeorology:MODe?", GetMeteorologyMode),
                                               new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:METeorology:MODe <Value>", SetMeteorologyMode)
                                              );
        }

        /// <summary>Get pressure setpoint limit range</summary>
        private static CommandResponse GetSetPointLimitRange(CommandRequest request)
        {
            // A null setup or a null TargetLimit both end in command_not_executed.
            var set = GetControlSetupInfo();
            if (set?.TargetLimit != null)
            {
                var limit = set.TargetLimit;
                var unit = (PressureUnit)Units.GetUnitById(limit.UnitId);
                var pType = limit.PType;
                // The same gauge-to-absolute ".a" rule is used here, with the unit and type both
                // taken from the limit record.
                var stringType = PressureType.Gauge == pType && PressureUnitType.Absolute == unit.PUnitType ? $"{unit.CommunicationName}.a" : unit.CommunicationName;

                // Each bound is trimmed on its own before joining. Example: the bounds "0" and
                // "100" with unit text "U" give "0~100 U".
                var response = $"{limit.LowerLimitText.Trim()}~{limit.UpperLimitText.Trim()} {stringType}";
                return new CommandResponse(response);
            }
            // A missing setup or limit is reported as an execution error, not as a parameter
            // error, because this query takes no parameters.
            return new CommandResponse(ExecutionError.command_not_executed);
        }

        /// <summary>Obtain the vent pressure range</summary>
        private static CommandResponse GetVentPressureLimit(CommandRequest request)
        {
            // Result stays empty only when the setup is null, and that case is turned into an
            // error below.
            string result = string.Empty;
            var set = GetControlSetupInfo();
            if (set != null)
            {
                // The unit comes from the vent settings, while the pressure type used for the
                // suffix comes from the setup as a whole.
                var unit = (PressureUnit)Units.GetUnitById(set.VentPressure.UnitId);
                var pType = set.PType;
                var stringType = PressureType.Gauge == pType && PressureUnitType.Absolute == unit.PUnitType ? $"{unit.CommunicationName}.a" : unit.CommunicationName;
                // Both bounds are written with their default numeric formatting, so the output has
                // the form "lower~upper unit".
                result = $"{set.VentPressure.VentPressureLower}~{set.VentPressure.VentPressureUpper} {stringType}";
            }

            // An empty result can only mean that no setup was returned.
            if (string.IsNullOrEmpty(result)) return new CommandResponse(ExecutionError.command_not_executed);

            return new CommandResponse(result);
        }

        /// <summary>Get slew rate limit</summary>
        private static CommandResponse GetSlewRateLimit(CommandRequest request)
        {
            string result = string.Empty;
            var set = GetControlSetupInfo();
            if (set != null)
            {
                // The unit text comes ready-made from ControlSlewRate, so the ".a" rule is not
                // applied here.
                result = $"{set.ControlSlewRate.ControlPressureRateLowerPerTime}~{set.ControlSlewRate.ControlPressureRateUpperPerTime} {set.ControlSlewRate.UnitCommunicationText}";
            }
            // As in the vent limit query, an empty result means the setup was null.
            if (string.IsNullOrEmpty(result)) return new CommandResponse(ExecutionError.command_not_executed);

            return new CommandResponse(result);
        }

        /// <summary>Obtain the Setpoint output range in stepwise mode</summary>
        private static CommandResponse GetPressureStepRange(CommandRequest request)
        {
            string result = string.Empty;
            // If no range is returned, this handler answers with an empty string marked as success
            // rather than with an error.
            var range = GetValueStepModeRange();
            if (range != null)
            {
                // The step range uses a comma between the bounds, for example "LRV,URV unit",
                // while the other limit queries use "~".
                result = $"{range.LRV},{range.URV} {range.UnitCommunicationText}";
            }
            return new CommandResponse(result);
        }

        /// <summary>Set the emergency discharge pressure value
        /// <para>
        ///     <para><c>request.ParameterInfo.Params[0] Pressure value</c></para>
        /// </para>
        /// </summary>
        private static CommandResponse SetVentPressure(CommandRequest request)
        {
            // Only the first parameter is read, and any extra parameters are ignored.
            var vals = request.ParameterInfo.Params;
            if (vals.Length < 1)
            {
                return new CommandResponse(CommandError.missing_parameter);
            }
            try
            {
                // double.Parse throws on text that is not a number; the catch below turns that
                // into illegal_parameter_value.
                double val = double.Parse(vals[0]);
                var setInfo = GetControlSetupInfo();
                // When the setup is null, control skips the check and reaches the
                // missing_parameter return at the end, even though a parameter was given.
                if (setInfo != null)
                {
                    // The bounds are inclusive. Example: with a lower bound of 0 and an upper
                    // bound of 10, the values 0 and 10 are accepted, while 10.5 goes to the else
                    // branch.
                    if (val >= setInfo.VentPressure.VentPressureLower && val <= setInfo.VentPressure.VentPressureUpper)
                    {
                        // The value is sent with the vent settings' own UnitId and PType, so the
                        // number is read in the vent's configured unit.
                        return ControllerAPI.SetVentPressure(val, setInfo.VentPressure.UnitId, setInfo.VentPressure.PType) ?
                            CommandResponse.Success :
                            new CommandResponse(ExecutionError.command_not_executed);
                    }
                    else
                    {
                        // Throwing here sends an out-of-range value to the same catch as a parse
                        // failure, so both give illegal_parameter_value.
                        throw new ArgumentException();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception in the try block, including one from the setter call, ends up as
                // illegal_parameter_value.
                return new CommandResponse(CommandError.illegal_parameter_value);
            }
            return new CommandResponse(CommandError.missing_parameter);
        }

        /// <summary>Obtain the pressure value of emergency discharge
        /// <para>
        ///     <para><c>Config:  "Pressure value,Pressure Type"</c></para>
        /// </para>
        /// </summary>
        private static CommandResponse GetVentPressure(CommandRequest request)
        {
            var set = GetControlSetupInfo();
            if (set != null)
            {
                var vent = set.VentPressure;
                // The result is "value,unit", with the unit text taken as is from the vent
                // settings.
                string value = $"{vent.VentPressureValue},{vent.UnitCommunicationText}";
                return new CommandResponse(value);
            }
            else
            {
                return new CommandResponse(ExecutionError.command_not_executed);
            }
        }

        /// <summary>Gets the Setpoint output of the Stepwise mode
        /// <para>
        ///     <para><c>Config:  "Current value"</c></para>
        /// </para>
        /// </summary>
        private static CommandResponse GetPressureStep(CommandRequest request)
        {
            var liveData = GetNngLiveData();
            // The current step output is read straight from the live snapshot, with no check that
            // ManualStepInfo or ValueStep is present.
            return new CommandResponse(liveData.ManualStepInfo.ValueStep.ValueStepText);
        }

        /// <summary>Set the Setpoint output of the Stepwise mode
        /// <para>
        ///     <para><c>param: Pressure value Value</c></para>
        /// </para>
        /// </summary>
        private static CommandResponse SetPressureStep(CommandRequest request)
        {
            var vals = request.ParameterInfo.Params;
            // Exactly one numeric parameter is required. A wrong count, a parse failure and a
            // value out of range all fall through to settings_conflict.
            if (vals.Length == 1 && double.TryParse(vals[0], out double value))
            {
                var range = GetValueStepModeRange();
                // Inclusive bounds: LRV and URV themselves are accepted.
                if (value >= range.LRV && value <= range.URV)
                {
                    // The step is sent in the unit of the range it was checked against.
                    return SetValueStepModeStep(value, range.UnitId) ?
                        CommandResponse.Success :
                        new CommandResponse(ExecutionError.command_not_executed);
                }
            }
            return new CommandResponse(ExecutionError.settings_conflict);
        }

        /// <summary>Command response argument "Increase one step value
        /// </summary>
        private static CommandResponse PressureStepUp(CommandRequest request)
        {
            // Moves the stepwise setpoint one step forward; only IsSuccess of the returned result
            // is checked.
            var res = SetMoveToTheNext();
            return res.IsSuccess ?
                CommandResponse.Success :
                new CommandResponse(ExecutionError.command_not_executed);
        }

        /// <summary>Command response argument "Decrease one step value
        /// </summary>
        private static CommandResponse SetPressureDown(CommandRequest request)
        {
            // Moves the stepwise setpoint one step back, mapped to a response in the same way as
            // the step up.
            var res = SetMoveToThePrevious();
            return res.IsSuccess ?
                   CommandResponse.Success :
                   new CommandResponse(ExecutionError.command_not_executed);
        }

        /// <summary>Obtain the control mode of the zero compensation value
        /// <para>
        ///     <para><c>Config:  "Current value"</c></para>
        /// </para>
        /// </summary>
        private static CommandResponse GetZeroPointCtrlStrategy(CommandRequest request)
        {
            var config = GetControlSetupInfo();
            if (config != null)
            {
                // The strategy is reported as its integer value, which the matching setter accepts
                // back because Enum.TryParse also parses numeric strings.
                return new CommandResponse($"{(int)config.ZeroPointCtrlStrategy}");
            }
            return new CommandResponse(ExecutionError.command_not_executed);
        }

        /// <summary>Set the control mode of the zero compensation value</summary>
        /// <param name="request">
        /// <para>
        ///     <para><c>param: control strategy</c></para>
        /// </para>
        /// </param>
        private static CommandResponse SetZeroPointCtrlStrategy(CommandRequest request)
        {
            // A missing parameter is reported as settings_conflict here, not as missing_parameter;
            // extra parameters are ignored.
            if (request.ParameterInfo.Params.Length < 1)
            {
                return new CommandResponse(ExecutionError.settings_conflict);
            }
            // Enum.TryParse accepts either a member name (case-sensitive) or a number. IsDefined
            // rejects numbers that parse but match no member, for example "99".
            if (Enum.TryParse(request.ParameterInfo.Params[0], out ZeroPointControlStrategy strategy) &&
                Enum.IsDefined(strategy))
            {
                return ControllerAPI.SetZeroPointControlStrategy(strategy) ?
                        CommandResponse.Success :
                        new CommandResponse(ExecutionError.command_not_executed);
            }
            else
            {
                return new CommandResponse(ExecutionError.settings_conflict);
            }
        }

        /// <summary>Turn the switch on or off
        /// <para>
        ///     <para><c>param: on/off condition</c></para>
        /// </para>
        /// </summary>
        private static CommandResponse SetPressureAutoZero(CommandRequest request)
        {
            var vals = request.ParameterInfo.Params;
            // Only the exact strings "0" and "1" are accepted, so "ON", "true" or " 1" give
            // settings_conflict.
            if (vals.Length == 1 &&
                (vals[0] == "0" || vals[0] == "1")
               )
            {
                // "1" switches auto-zero on and "0" switches it off.
                bool val = vals[0].Equals("1");
                return ControllerAPI.SetAutoZero(val) ?
                    CommandResponse.Success :
                    new CommandResponse(ExecutionError.command_not_executed);
            }
            return new CommandResponse(ExecutionError.settings_conflict);
        }

        /// <summary>Gets the switch status</summary>
        private static CommandResponse GetPressureAutoZero(CommandRequest request)
        {
            var config = GetControlSetupInfo();
            // The flag is reported as "1" or "0", in the same form the setter accepts.
            string val = config.IsAutoZero ? "1" : "0";
            return new CommandResponse(val);
        }

        /// <summary>Open or close the state of the expansion interface relay
        /// <para>
        ///     <para><c>Param 1: Interface type
        ///     (0 Invalid,
        ///     1 DO1,
        ///     2 DO2,
        ///     3 Alert Output,
        ///     4 IN1-1 fills -up,
        ///     5 IN1-2 fills -down,
        ///     6 IN2-1 fills -up,
        ///     7 IN2-2 fills -down,
        ///     8 signal output,
        ///     9 remote override,
        ///     10 Output override)</c></para>
        ///     <para><c>Param 2: Relay state (0 Closed, 1 Open)</c></para>
        /// </para>
        /// </summary>
        private static CommandResponse SetExtendRemodeState(CommandRequest request)
        {
            // Exactly two parameters are required: the interface type and the relay state.
            if (request.ParameterInfo.Params.Length != 2)
            {
                return new CommandResponse(ExecutionError.settings_conflict);
            }

            // As with the zero-point strategy, a numeric string outside the defined
            // ExtendInterfaceType members is rejected.
            if (!Enum.TryParse(request.ParameterInfo.Params[0], out ExtendInterfaceType type) ||
               !Enum.IsDefined(type))
            {
                return new CommandResponse(ExecutionError.settings_conflict);
            }

            //Only DO1, DO2 can be modified
            if (type != ExtendInterfaceType.DO1 && type != ExtendInterfaceType.DO2)
            {
                // Every defined interface type other than DO1 and DO2 is refused here.
                return new CommandResponse(ExecutionError.settings_conflict);
            }
            //Current mode: RemoteDO on;
            var live = ControllerAPI.GetNngLiveData();

            // The DO mode list is indexed by output number, 1 for DO1 and 2 for DO2. A null list
            // makes the indexed value null, which is not RemoteDO, so the request is refused.
            if (type == ExtendInterfaceType.DO1 && live.ExtendInterfaceDOMode?[1] != ExtendInterfaceOutputMode.RemoteDO)
                return new CommandResponse(ExecutionError.command_not_executed);
            // The mode is checked before the state value, so an invalid state sent to an output
            // that is not in RemoteDO mode gets command_not_executed rather than
            // settings_conflict.
            if (type == ExtendInterfaceType.DO2 && live.ExtendInterfaceDOMode?[2] != ExtendInterfaceOutputMode.RemoteDO)
                return new CommandResponse(ExecutionError.command_not_executed);

            // Following the summary, "1" opens the relay and "0" closes it; any other text is
            // rejected.
            if (request.ParameterInfo.Params[1] != "0" && request.ParameterInfo.Params[1] != "1")
            {
                return new CommandResponse(ExecutionError.settings_conflict);
            }

            // The string state is turned into a boolean, true for "1", and the setter's boolean
            // result becomes the response.
            return SetExtendInterfaceRemoteModeDOIsOn(type, request.ParameterInfo.Params[1] == "1") ?
                   CommandResponse.Success :
                   new CommandResponse(ExecutionError.command_not_executed);
        }
    }
}
