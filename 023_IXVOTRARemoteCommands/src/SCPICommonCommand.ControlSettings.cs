/*
 * Handlers that turn parsed SCPI parameter strings into reads and writes of controller settings:
 * extended interface output modes and state bits, pressure switch category and values, tare,
 * FixedATMPV, height correction, slew rate, stability, control mode and pressure type. Most
 * setters follow one path: check the parameter count, parse and validate, fetch the current
 * settings object from ControllerAPI or SystemAPI, change only the requested fields, then pass the
 * object or values to a Set call and map a false result to ExecutionError. Parse and range
 * failures return InvalidParameter before any Set call is made. Getters build comma-separated
 * text, and some use "&" to separate two groups in one reply.
 */
using System;
using System.Collections.Generic;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using Obdalio.Business.Config;
using Obdalio.Core;
using Obdalio.Core.Switch;
using Obdalio.Protocols.Scpi;

namespace IXVOTRA.Remote.Commands
{
    internal static partial class SCPICommonCommand
    {
        /// <summary>
        /// Reads the current output mode of one extended interface and the modes it allows. Only
        /// the first parameter is read and any extra ones are ignored. The reply is the current
        /// mode as an integer, then "&amp;", then the allowed modes as comma-separated integers, so
        /// an interface in mode 2 that allows 0, 1 and 2 replies "2&amp;0,1,2".
        /// </summary>
        private static CommandResponse GetExtendMode(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length < 1)
                return new CommandResponse(ExecutionError.InvalidParameter);

            // Enum.TryParse accepts either a member name or a plain number, and succeeds on any
            // number. IsDefined is what rejects a numeric string such as "99" that names no
            // member.
            if (!Enum.TryParse<ExtendInterfaceType>(request.ParameterInfo.Params[0], out var type) || !Enum.IsDefined(type))
                return new CommandResponse(ExecutionError.InvalidParameter);

            // Every case that reaches the final return overwrites this value, and the default case
            // returns early, so the "0" is never sent.
            string results = "0";
            List<string> output = new List<string>();
            switch (type)
            {
                case  ExtendInterfaceType.CPS:
                    var cpsInfo = SystemAPI.GetExtendInterfaceCPSOption();
                    results = $"{(int)cpsInfo.OutputMode}";
                    foreach (var mode in cpsInfo.OutputModeList)
                    {
                        output.Add(((int)mode).ToString());
                    }
                    break;

                case ExtendInterfaceType.DRV_OUT1:
                case ExtendInterfaceType.DRV_OUT2:
                    // The DRV and DO queries take the type so that they return that particular
                    // output's options, while the CPS query takes no argument.
                    var drvInfo = SystemAPI.GetExtendInterfaceDRVOption(type);
                    results = $"{(int)drvInfo.OutputMode}";
                    foreach (var mode in drvInfo.OutputModeList)
                    {
                        output.Add(((int)mode).ToString());
                    }
                    break;

                case ExtendInterfaceType.DO1_OUT1:
                case ExtendInterfaceType.DO2_OUT1:
                case ExtendInterfaceType.DO3_OUT1:
                    var doInfo = SystemAPI.GetExtendInterfaceDOOption(type);
                    results = $"{(int)doInfo.OutputMode}";
                    foreach (var mode in doInfo.OutputModeList)
                    {
                        output.Add(((int)mode).ToString());
                    }
                    break;

                // Members that are defined in the enum but not handled by any case above end up
                // here and are rejected.
                default:
                    return new CommandResponse(ExecutionError.InvalidParameter);
            }
            return new CommandResponse(results + "&" + String.Join(",", output));
        }

        /// <summary>
        /// Takes exactly two parameters: the interface type and the new mode, each given as a name
        /// or a number. The mode must appear in that interface's own OutputModeList, read fresh on
        /// each call. Otherwise InvalidParameter is returned and nothing is written.
        /// </summary>
        private static CommandResponse SetExtendMode(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length != 2)
            {
                return new CommandResponse(ExecutionError.InvalidParameter);
            }

            if (!Enum.TryParse<ExtendInterfaceType>(request.ParameterInfo.Params[0], out var type) || !Enum.IsDefined(type))
                return new CommandResponse(ExecutionError.InvalidParameter);

            if (!Enum.TryParse<ExtendInterfaceOutputMode>(request.ParameterInfo.Params[1], out var mode) || !Enum.IsDefined(mode))
                return new CommandResponse(ExecutionError.InvalidParameter);

            bool writeSuccess = false;
            switch (type)
            {
                case  ExtendInterfaceType.CPS:
                    var cpsInfo = SystemAPI.GetExtendInterfaceCPSOption();
                    if(!cpsInfo.OutputModeList.Contains(mode))
                        return new CommandResponse(ExecutionError.InvalidParameter);

                    // Only OutputMode is changed on the fetched option object before it is written
                    // back, so every other field is sent with the value just read.
                    cpsInfo.OutputMode = mode; 
                    writeSuccess = SystemAPI.SetExtendInterfaceCPSOption(cpsInfo); 
                    break;
                case ExtendInterfaceType.DRV_OUT1:
                case ExtendInterfaceType.DRV_OUT2:
                    var drvInfo = SystemAPI.GetExtendInterfaceDRVOption(type);
                    if (!drvInfo.OutputModeList.Contains(mode))
                        return new CommandResponse(ExecutionError.InvalidParameter);

                    drvInfo.OutputMode = mode;
                    writeSuccess = SystemAPI.SetExtendInterfaceDRVOption(drvInfo);
                    break;
                case ExtendInterfaceType.DO1_OUT1:
                case ExtendInterfaceType.DO2_OUT1:
                case ExtendInterfaceType.DO3_OUT1:
                    var doInfo = SystemAPI.GetExtendInterfaceDOOption(type);
                    if (!doInfo.OutputModeList.Contains(mode))
                        return new CommandResponse(ExecutionError.InvalidParameter);

                    doInfo.OutputMode = mode;
                    writeSuccess = SystemAPI.SetExtendInterfaceDOOption(doInfo);
                    break;

                default:
                    return new CommandResponse(ExecutionError.InvalidParameter);
            }
            // A mode that is allowed but that the system refuses to store gives ExecutionError,
            // not InvalidParameter.
            return writeSuccess ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// Reports the low eight bits of ExtendInterfaceStatus as "1" or "0" values, most
        /// significant bit first. A status of 0b10100001 replies "1,0,1,0,0,0,0,1". Any higher bits
        /// are not reported, and the request is not read.
        /// </summary>
        private static CommandResponse GetExtendInterfaceState(CommandRequest request)
        {
            var liveData = ControllerAPI.GetNngLiveData();
            var value = liveData.ExtendInterfaceStatus;
            List<int> result = new List<int>();

            if ((value & 0b10000000) == 0b10000000)
                result.Add(1);
            else result.Add(0);

            if ((value & 0b01000000) == 0b01000000)
                result.Add(1);
            else result.Add(0);

            if ((value & 0b00100000) == 0b00100000)
                result.Add(1);
            else result.Add(0);

            if ((value & 0b00010000) == 0b00010000)
                result.Add(1);
            else result.Add(0);

            if ((value & 0b00001000) == 0b00001000)
                result.Add(1);
            else result.Add(0);

            if ((value & 0b00000100) == 0b00000100)
                result.Add(1);
            else result.Add(0);

            if ((value & 0b00000010) == 0b00000010)
                result.Add(1);
            else result.Add(0);

            if ((value & 0b00000001) == 0b00000001)
                result.Add(1);
            else result.Add(0);

            return new CommandResponse(string.Join(",",result));
        }

        /// <summary>
        /// Replies with PressureSwitchCategory from the live data as its integer value; no
        /// parameters are read.
        /// </summary>
        private static CommandResponse GetSwitchType(CommandRequest request)
        {
            var liveData = ControllerAPI.GetNngLiveData();
            
            return new CommandResponse(((int)liveData.PressureSwitchCategory).ToString());
        }

        /// <summary>
        /// The first parameter must parse as an integer, so member names are rejected here even
        /// though the enum parse below would accept them. The integer is turned back into text so
        /// that Enum.TryParse reads it as a number, and IsDefined then rejects numbers with no
        /// SwitchCategory member.
        /// </summary>
        private static CommandResponse SetSwitchType(CommandRequest request)
        {    
            if(request.ParameterInfo.Params.Length==0)
                return new CommandResponse(ExecutionError.InvalidParameter);

            if (!Int32.TryParse(request.ParameterInfo.Params[0], out var index))
                return new CommandResponse(ExecutionError.InvalidParameter);

            if (!Enum.TryParse(index.ToString(), out SwitchCategory parameter) || !Enum.IsDefined(parameter))
                return new CommandResponse(ExecutionError.InvalidParameter);

            // A false result from the service call is reported as ExecutionError.
            if (ServiceAPI.SetPressureSwitchCategory(parameter))
                return CommandResponse.Success;
            else
                return new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// The first parameter, "0" or "1", disables or enables the tare. An optional second
        /// parameter sets a new tare value within -999999 to 999999 inclusive. Without it, the
        /// stored TareValue is sent again. The unit is always the stored TareUnitId, and parameters
        /// after the second are ignored.
        /// </summary>
        private static CommandResponse SetTare(CommandRequest request)
        {
            var inputs = request.ParameterInfo.Params;
            if (inputs.Length < 1 ||
               (inputs[0] != "0" && inputs[0] != "1"))
            {
                return new CommandResponse(ExecutionError.InvalidParameter);
            }

            // Fetched before the optional value is parsed, because a new value is written into
            // this object's Tare and then read back from it in the SetTare call.
            var controlSetup = ControllerAPI.GetControlSetupInfo();
            if (controlSetup is null || controlSetup.Tare is null)
                return new CommandResponse(ExecutionError.ExecutionError);

            if (inputs.Length > 1)
            {
                if (Double.TryParse(inputs[1], out var value))
                {
                    // A value outside the range is rejected, not clamped, so "1,1000000" gives
                    // InvalidParameter and leaves the tare unchanged.
                    if (value >= -999999 && value <= 999999)
                        controlSetup.Tare.TareValue = value;
                    else
                        return new CommandResponse(ExecutionError.InvalidParameter);
                }
                else
                    return new CommandResponse(ExecutionError.InvalidParameter);
            }

            return ControllerAPI.SetTare(inputs[0] == "1", controlSetup.Tare.TareValue, controlSetup.Tare.TareUnitId) ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// Replies with "1" or "0" for Enabled, a comma, then TareValueText as stored. It returns
        /// ExecutionError when the setup or its Tare is missing.
        /// </summary>
        private static CommandResponse GetTare(CommandRequest request)
        {
            var controlSetup = ControllerAPI.GetControlSetupInfo();
            bool results = false;
            if (controlSetup is not null && controlSetup.Tare is not null)
            {
                var enabledText = controlSetup.Tare.Enabled ? "1" : "0";
                return new CommandResponse(enabledText + "," + controlSetup.Tare.TareValueText);
            }
            else
                return new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// Replies with FixedATMPVText and UnitText, separated by a comma. It returns
        /// ExecutionError when the setup or FixedATMPVInfo is missing.
        /// </summary>
        private static CommandResponse GetFixedATMPV(CommandRequest request)
        {
            var controlSetup = ControllerAPI.GetControlSetupInfo();
            if (controlSetup?.FixedATMPVInfo != null)
            {
                return new CommandResponse(controlSetup.FixedATMPVInfo.FixedATMPVText + "," + controlSetup.FixedATMPVInfo.UnitText);
            }
            else
            {
                return new CommandResponse(ExecutionError.ExecutionError);
            }
        }
        /// <summary>
        /// The first parameter is parsed as a double and accepted only inside FixedATMPV_Lower to
        /// FixedATMPV_Upper, inclusive. A value outside that range is rejected rather than clamped.
        /// </summary>
        private static CommandResponse SetFixedATMPV(CommandRequest request)
        {
           
            var result = false;
            if (request.ParameterInfo?.Params?.Length > 0 && double.TryParse(request.ParameterInfo.Params[0], out double value))
            {
             
                var controlSetup = ControllerAPI.GetControlSetupInfo();              
                // When FixedATMPVInfo is null, the null-conditional gives a null bound, so the
                // lifted comparison is false and && skips the upper check. The request then ends
                // as InvalidParameter.
                if (value >= controlSetup.FixedATMPVInfo?.FixedATMPV_Lower && value <= controlSetup.FixedATMPVInfo.FixedATMPV_Upper)
                {
                    result = ControllerAPI.SetFixedATMPV(value);
                    return result ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);
                }
                else
                {
                    return new CommandResponse(ExecutionError.InvalidParameter);
                }
            }
            else
            {
                return new CommandResponse(ExecutionError.InvalidParameter);
            }
        }
        /// <summary>
        /// Takes exactly six parameters in this order: enabled flag, metric flag, height, density,
        /// gravity and temperature, with both flags given as "0" or "1". Unlike tare, the numbers
        /// are clamped into range rather than rejected. The result is ExecutionError when the setup
        /// or its HeightCorrection is missing.
        /// </summary>
        private static CommandResponse SetHeightCorrection(CommandRequest request)
        {
            var inputs = request.ParameterInfo.Params;
            if (inputs.Length != 6)
                return new(ExecutionError.InvalidParameter);

            if (inputs[0] != "0" && inputs[0] != "1")
                return new(ExecutionError.InvalidParameter);

            if (inputs[1] != "0" && inputs[1] != "1")
                return new(ExecutionError.InvalidParameter);

            // All four numbers are parsed before the setup is fetched, so malformed text never
            // reaches the controller.
            if (!double.TryParse(inputs[2], out var height) || !double.TryParse(inputs[3], out var density) || !double.TryParse(inputs[4], out  var gravity) || !double.TryParse(inputs[5], out  var temperature)
                )
                return new(ExecutionError.InvalidParameter);

            bool result = false;
            var controlSetup = ControllerAPI.GetControlSetupInfo();
            if (controlSetup is not null && controlSetup.HeightCorrection is not null)
            {
                bool enabled = inputs[0].Equals("0") ? false : true;
                bool isMetric = inputs[1].Equals("0") ? false : true;
                // Metric bounds are fixed values. Otherwise the same metric bounds are converted
                // with UnitsConverter: height is floored, and density and gravity are rounded to
                // three decimals.
                double lowerHeight = isMetric ? -1000 : Math.Floor(UnitsConverter.ToBIHeight(-1000));
                double upperHeight = isMetric ? 1000 : Math.Floor(UnitsConverter.ToBIHeight(1000));
                double lowerDensity = isMetric ? 0.01 : Math.Round(UnitsConverter.ToBIDensity(0.01),3);
                double upperDensity = isMetric ? 2000 : Math.Round(UnitsConverter.ToBIDensity(2000),3);
                double lowerGravity = isMetric ? 9 : Math.Round(UnitsConverter.ToBIGravity(9), 3);
                double upperGravity = isMetric ? 10: Math.Round(UnitsConverter.ToBIGravity(10), 3);
                // The temperature limits are used as stored and do not depend on the metric flag.
                double lowertemperature = controlSetup.HeightCorrection.TemperatureLowerLimit;
                double uppertemperature = controlSetup.HeightCorrection.TemperatureUpperLimit;

                // Each value is clamped to its lower bound and then its upper bound. In metric, a
                // height of 1500 becomes 1000 and a density of 0 becomes 0.01.
                height = height < lowerHeight ? lowerHeight : height;
                height = height > upperHeight ? upperHeight : height;

                density = density < lowerDensity ? lowerDensity : density;
                density = density > upperDensity ? upperDensity : density;

                gravity = gravity < lowerGravity ? lowerGravity : gravity;
                gravity = gravity > upperGravity ? upperGravity : gravity;

                temperature = temperature < lowertemperature ? lowertemperature : temperature;
                temperature = temperature > uppertemperature ? uppertemperature : temperature;

                // The temperature is always sent with TemperatureUnit.C.Id, whatever the metric
                // flag.
                result = ControllerAPI.SetHeightCorrection(enabled, isMetric, height, density, gravity, temperature, TemperatureUnit.C.Id);
            }
            return result ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// Replies with the six fields in the same order SetHeightCorrection reads them: enabled,
        /// metric, height, density, gravity and Temperature_Celsius. Flags are given as "1" or "0",
        /// and numbers are formatted by string interpolation using the current culture.
        /// </summary>
        private static CommandResponse GetHeightCorrection(CommandRequest request)
        {
            var controlSetup = ControllerAPI.GetControlSetupInfo();
            if (controlSetup is null || controlSetup.HeightCorrection is null)
                return new CommandResponse(ExecutionError.ExecutionError);

            var info = controlSetup.HeightCorrection;
            string enabled = info.Enabled ? "1" : "0";
            string isMetric = info.IsMetric ? "1" : "0";
            double height = info.Height;
            double density = info.Density;
            double gravity = info.Gravity;
            double temperature = info.Temperature_Celsius;
            string result = $"{enabled},{isMetric},{height},{density},{gravity},{temperature}";
            return new CommandResponse(result);
        }

        /// <summary>
        /// Replies as "close,unit&amp;open,unit". Each value is rounded to its own decimal count,
        /// so 12.3456 with 2 decimals gives "12.35". Math.Round here uses its default midpoint
        /// rule, which rounds halves to even. Both groups carry the same UnitCommunicationText.
        /// </summary>
        private static CommandResponse GetSwitchValue(CommandRequest request)
        {
            var liveData = ControllerAPI.GetNngLiveData();
            var switchUpValue = Math.Round(liveData.RealTimeInfo.SwitchCloseValue, liveData.RealTimeInfo.SwitchCloseValueDecimals).ToString();
            var switchLowValue = Math.Round(liveData.RealTimeInfo.SwitchOpenValue, liveData.RealTimeInfo.SwitchOpenValueDecimals).ToString();
            return new CommandResponse($"{switchUpValue},{liveData.UnitCommunicationText}&{switchLowValue},{liveData.UnitCommunicationText}");
        }

        /// <summary>
        /// No parameters are read; a false result from the service call gives ExecutionError.
        /// </summary>
        private static CommandResponse SetSwitchValueRest(CommandRequest request)
        {
            if (ServiceAPI.SetSwitchValueRest())
                return CommandResponse.Success;
            else
                return new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// Replies as "type,value,unit". A SlewRateType of 0 shows "MAX" in the second field, and
        /// any other type shows SlewRateValuePerSecond, giving for example "1,5," followed by the
        /// unit text. A null unit text is sent as an empty field.
        /// </summary>
        private static CommandResponse GetSlewRate(CommandRequest request)
        {
            var controlSetup = ControllerAPI.GetControlSetupInfo();
            if (controlSetup != null )
            {
                string controlSlewRateModestate = controlSetup.ControlSlewRate.SlewRateType.ToString();
                string controlModestate = string.Empty;
                if (controlSetup.ControlSlewRate.SlewRateType == 0)
                {
                    controlModestate = "MAX";
                }
                else
                {
                    controlModestate = controlSetup.ControlSlewRate.SlewRateValuePerSecond.ToString();
                }

                string unitText = controlSetup.PressureUnitCommucationText??"";

                string results = $"{controlSlewRateModestate},{controlModestate},{unitText}";
                return new CommandResponse(results);
            }
            else
                return new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// Writes slew rate type 0, the type GetSlewRate shows as "MAX". It passes the stored upper
        /// per-second limit as the value and keeps the stored pressure and rate unit ids. The
        /// request's parameters are ignored.
        /// </summary>
        private static CommandResponse SetSlewRateMAX(CommandRequest request)
        {
            var controlSetup = ControllerAPI.GetControlSetupInfo();
            if (controlSetup == null)
                return new CommandResponse(ExecutionError.ExecutionError);

            var slewRate = controlSetup.ControlSlewRate;

            bool result = ControllerAPI.SetSlewRate(
                    (byte)0,
                    slewRate.ControlPressureRateUpperPerSecond,
                    slewRate.PressureUnitId,
                    slewRate.RateUnitId);

            return result ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);

        }

        /// <summary>
        /// Writes slew rate type 1 with the first parameter clamped to the stored per-second
        /// limits. With limits 0.1 to 10, a request of 50 sends 10. The setup is fetched before the
        /// parameters are checked, so a missing setup gives ExecutionError even when the parameters
        /// are also bad.
        /// </summary>
        private static CommandResponse SetSlewRateLimit(CommandRequest request)
        {
            var controlSetup = ControllerAPI.GetControlSetupInfo();
            if (controlSetup == null)
                return new CommandResponse(ExecutionError.ExecutionError);

            if (request.ParameterInfo.Params.Length < 1 ||
                !double.TryParse(request.ParameterInfo.Params[0], out double value))
            {
                return new CommandResponse(ExecutionError.InvalidParameter);
            }

            var slewRate = controlSetup.ControlSlewRate;
            if (value < slewRate.ControlPressureRateLowerPerSecond)
                value = slewRate.ControlPressureRateLowerPerSecond;

            if (value > slewRate.ControlPressureRateUpperPerSecond)
                value = slewRate.ControlPressureRateUpperPerSecond;

            // The rate unit is always RateUnit._1_s.Id rather than the stored RateUnitId, so the
            // value is taken as a rate in that unit.
            bool result = ControllerAPI.SetSlewRate(
                            (byte)1,
                            value,
                            slewRate.PressureUnitId,
                            RateUnit._1_s.Id);

            return result ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// Replies with six fields: mode, pressure value, pressure unit text, percent value, "%FS"
        /// and time. Both the pressure and percent values are sent whatever the mode, so a client
        /// picks one by the first field.
        /// </summary>
        private static CommandResponse GetStability(CommandRequest request)
        {
            var controlSetup = ControllerAPI.GetControlSetupInfo();

            // "0" means the value is in percent, the same encoding SetStability reads.
            string stabilityMode = controlSetup.Stability.IsStabilityValueInPercent ? "0" : "1"; //0:Percent  1:Pressure
            string stabilityPressure = controlSetup.Stability.StabilityValue.ToString();
            string stabilityPressureUnit = controlSetup.PressureUnitCommucationText;
            string stabilityPercent = controlSetup.Stability.StabilityValueInPercent.ToString();
            string stabilityPrecentUnit = "%FS";
            string stabilityTime = controlSetup.Stability.StabilityTime.ToString();
            string results = $"{stabilityMode},{stabilityPressure},{stabilityPressureUnit},{stabilityPercent},{stabilityPrecentUnit},{stabilityTime}";
            return new CommandResponse(results);
        }

        /// <summary>
        /// Replies with StabilityValueLower and StabilityValueUpper, separated by a comma.
        /// </summary>
        private static CommandResponse GetStabilityLimit(CommandRequest request)
        {
            var controlSetup = ControllerAPI.GetControlSetupInfo();
            string results = $"{controlSetup.Stability.StabilityValueLower},{controlSetup.Stability.StabilityValueUpper}";
            return new CommandResponse(results);
        }

        /// <summary>
        /// Takes three parameters: mode ("0" percent, "1" pressure), value, and an integer time.
        /// Only the value field that matches the mode is changed, and the other keeps its fetched
        /// value. No range check is made here before the whole stability object is passed to
        /// SetStability.
        /// </summary>
        private static CommandResponse SetStability(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length < 3)
                return new CommandResponse(ExecutionError.InvalidParameter);

            if (request.ParameterInfo.Params[0] != "0" && request.ParameterInfo.Params[0] != "1")
                return new CommandResponse(ExecutionError.InvalidParameter);

            if (!double.TryParse(request.ParameterInfo.Params[1], out var value))
                return new CommandResponse(ExecutionError.InvalidParameter);

            if (!int.TryParse(request.ParameterInfo.Params[2], out var time))
                return new CommandResponse(ExecutionError.InvalidParameter);

            var controlSetup = ControllerAPI.GetControlSetupInfo();
            if (controlSetup == null)
                return new CommandResponse(ExecutionError.ExecutionError);

            var stability = controlSetup.Stability;
            stability.IsStabilityValueInPercent = request.ParameterInfo.Params[0]=="0";
            if (stability.IsStabilityValueInPercent)
                stability.StabilityValueInPercent = value;
            else
                stability.StabilityValue = value;

            stability.StabilityTime = time;

            return ControllerAPI.SetStability(stability) ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);
        }
        /// <summary>
        /// Replies with ControllerMode as its integer value, or ExecutionError when the setup is
        /// missing.
        /// </summary>
        private static CommandResponse GetControlMode(CommandRequest request)
        {
            var controlSetup = ControllerAPI.GetControlSetupInfo();
            string results = string.Empty;
            if(controlSetup is not null)
            {
                return new CommandResponse(((int)controlSetup.ControllerMode).ToString());
            }

            return new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// The first parameter may name a ControlWorkingPattern member or give its number.
        /// IsDefined rejects numbers with no member, and extra parameters are ignored.
        /// </summary>
        private static CommandResponse SetControlMode(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length >= 1
              && Enum.TryParse(request.ParameterInfo.Params[0], out ControlWorkingPattern parameter)
               && Enum.IsDefined(parameter))
            {
                return ControllerAPI.SetControllerMode(parameter) ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);
            }
            else
            {
                return new CommandResponse(ExecutionError.InvalidParameter);
            }
        }
        /// <summary>
        /// Takes exactly one PressureType, given as a name or a number. When EnableSetPType is
        /// false, nothing is written and the reply is ExecutionError, not InvalidParameter.
        /// GetPressureType reports that flag so a client can check it first.
        /// </summary>
        private static CommandResponse SetPressureType(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length != 1)
                return new CommandResponse(ExecutionError.InvalidParameter);

            if(Enum.TryParse(request.ParameterInfo.Params[0], out PressureType parameter) && Enum.IsDefined(parameter))
            {                
                var controlSetup = ControllerAPI.GetControlSetupInfo();
                bool results = false;
                if (controlSetup.EnableSetPType)
                {
                    results = ControllerAPI.SetPressureType(parameter);
                }
                return results ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);
            }
            else
                return new CommandResponse(ExecutionError.InvalidParameter);
        }

        /// <summary>
        /// Replies with the text of PType, a comma, then 1 or 0 for EnableSetPType. It returns
        /// ExecutionError when the setup is missing.
        /// </summary>
        private static CommandResponse GetPressureType(CommandRequest request)
        {
            var controlSetup = ControllerAPI.GetControlSetupInfo();
            if (controlSetup is not null)
            {
                string ptype = controlSetup.PType.ToString();
                int enablesetptype = controlSetup.EnableSetPType ? 1 : 0;
                return new CommandResponse($"{ptype},{enablesetptype}");
            }
            else
                return new CommandResponse(ExecutionError.ExecutionError);
        }
    }
}
