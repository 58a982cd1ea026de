/*
 * Implements remote-command handlers that read and write device personalization settings (alert
 * tones, volume, date and time formats, clock, pressure medium), run hardware test commands and
 * drive a two-step update flow. Each handler parses the request's string parameters, calls a
 * static client API, and turns a false or null API result into HardwareError; bad input usually
 * becomes BadParameters or OutOfRange. InitializeTest and InitializeUpdates register the test and
 * update handlers on the shared s_SCPIEntity command table. The update handlers share static flags
 * and a progress value: the extract command unpacks a package from the update directory on a
 * background task, the state query reports progress, and the start command launches the upgrade
 * with a string describing the device.
 */
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Obdalio.Core;
using Obdalio.Log;
using Obdalio.Protocols.Scpi;
using Obdalio.Protocols.Scpi.Command;
using IXVOTRA.Scripts.Python;
using IXVOTRA.Platform;
using IXVOTRA.Common;
using System.Windows.Forms;
using System.IO;

namespace IXVOTRA.Remote.Commands
{
    /// <summary>
    /// Common Command
    /// </summary>
    internal static partial class SCPICommonCommand
    {
        #region Base
        /// <summary>
        /// Turns the over-range tone on or off: exactly one parameter, 0 (off) or 1 (on), is
        /// accepted; anything else, including extra parameters or a non-integer, returns
        /// BadParameters without calling the API.
        /// </summary>
        private static CommandResponse SetSystemVolumeOverrage(CommandRequest request)
        {
            bool result = false;

            if ((request.ParameterInfo.Params.Length == 1))
            {
                int volume;
                if (int.TryParse(request.ParameterInfo.Params[0], out volume)
                    && (volume == 0 || volume == 1))
                {
                    bool isEnable = volume == 0 ? false : true;
                    // A false return from the API is treated as a device failure, not as bad
                    // input, so the caller can tell validation errors from execution errors.
                    result = PersonalizationAPI.SetOverrangeToneEnable(isEnable);

                    return result ? CommandResponse.Success
                        : new CommandResponse(ExecutionError.HardwareError);
                }
            }
            return new CommandResponse(CommandError.BadParameters);
        }

        /// <summary>
        /// Reports the over-range tone switch as "1" or "0"; a null volume info from the API means
        /// the device could not be read and yields HardwareError.
        /// </summary>
        private static CommandResponse GetSystemVolumeOverrage(CommandRequest request)
        {
            NngVolumeInfo info = PersonalizationAPI.GetVolumeInfo();
            int volume = 0;
            if (info != null)
            {
                volume = info.OverrangeToneEnable ? 1 : 0;
                return new CommandResponse(volume.ToString());
            }
            else
            {
                return new CommandResponse(ExecutionError.HardwareError);
            }
        }

        /// <summary>
        /// Same 0/1 contract as the over-range setter, but for the prompt tone; exactly one
        /// parameter is required.
        /// </summary>
        private static CommandResponse SetSystemVolumePrompt(CommandRequest request)
        {
            bool result = false;

            if ((request.ParameterInfo.Params.Length == 1))
            {
                int volume;
                if (int.TryParse(request.ParameterInfo.Params[0], out volume)
                    && (volume == 0 || volume == 1))
                {
                    bool isEnable = volume == 0 ? false : true;
                    result = PersonalizationAPI.SetPromptToneEnable(isEnable);

                    return result ? CommandResponse.Success
                        : new CommandResponse(ExecutionError.HardwareError);
                }
            }
            return new CommandResponse(CommandError.BadParameters);
        }

        /// <summary>
        /// Reads the prompt tone flag from the same volume info object the other tone getters use
        /// and returns it as "1" or "0".
        /// </summary>
        private static CommandResponse GetSystemVolumePrompt(CommandRequest request)
        {
            NngVolumeInfo info = PersonalizationAPI.GetVolumeInfo();
            int volume = 0;
            if (info != null)
            {
                volume = info.PromptToneEnable ? 1 : 0;
                return new CommandResponse(volume.ToString());
            }
            else
            {
                return new CommandResponse(ExecutionError.HardwareError);
            }
        }

        /// <summary>
        /// Touch tone switch; unlike the over-range and prompt setters, this accepts one or more
        /// parameters and silently ignores everything after the first.
        /// </summary>
        private static CommandResponse SetSystemTouch(CommandRequest request)
        {
            bool result = false;

            if ((request.ParameterInfo.Params.Length >= 1))
            {
                int volume;
                if (int.TryParse(request.ParameterInfo.Params[0], out volume)
                    && (volume == 0 || volume == 1))
                {
                    bool isEnable = volume == 0 ? false : true;
                    result = PersonalizationAPI.SetTouchToneEnable(isEnable);

                    return result ? CommandResponse.Success
                        : new CommandResponse(ExecutionError.HardwareError);
                }
            }
            return new CommandResponse(CommandError.BadParameters);
        }

        /// <summary>
        /// Returns the touch tone flag as "1" or "0", or HardwareError when the volume info cannot
        /// be read.
        /// </summary>
        private static CommandResponse GetSystemTouch(CommandRequest request)
        {
            NngVolumeInfo info = PersonalizationAPI.GetVolumeInfo();
            int volume = 0;
            if (info != null)
            {
                volume = info.TouchToneEnable ? 1 : 0;
                return new CommandResponse(volume.ToString());
            }
            else
            {
                return new CommandResponse(ExecutionError.HardwareError);
            }
        }

        /// <summary>
        /// Sets the volume level; the first parameter must be an integer from 0 to 100 inclusive,
        /// so "100" is accepted and "101" or "-1" returns BadParameters. Extra parameters are
        /// ignored.
        /// </summary>
        private static CommandResponse SetSystemVolume(CommandRequest request)
        {
            bool result = false;
            if (request.ParameterInfo.Params.Length >= 1)
            {
                int volume;
                if (int.TryParse(request.ParameterInfo.Params[0], out volume)
                    && volume >= 0 && volume <= 100)
                {
                    result = PersonalizationAPI.SetVolumeValue(volume);

                    return result ? CommandResponse.Success
                        : new CommandResponse(ExecutionError.HardwareError);
                }
            }
            return new CommandResponse(CommandError.BadParameters);
        }

        /// <summary>
        /// Returns the raw volume number from the volume info, for example "35", with no percent
        /// sign.
        /// </summary>
        private static CommandResponse GetSystemVolume(CommandRequest request)
        {
            NngVolumeInfo info = PersonalizationAPI.GetVolumeInfo();
            int volume = 0;
            if (info != null)
            {
                volume = info.Volume;
                return new CommandResponse(volume.ToString());
            }
            else
            {
                return new CommandResponse(ExecutionError.HardwareError);
            }
        }

        /// <summary>
        /// Switches between 12-hour and 24-hour time by rewriting only the TimeFormat of the
        /// current date/time format and writing the whole object back, so the date format is
        /// preserved.
        /// </summary>
        private static CommandResponse SetSystemTimeFormat(CommandRequest request)
        {
            bool result = false;
            NngDateTimeFormat format = PersonalizationAPI.GetDateTimeFormat();
            // A parameter count other than one, or a first parameter that is not an integer,
            // leaves result false, so the reply is HardwareError rather than BadParameters.
            if (request.ParameterInfo.Params.Length == 1)
            {
                int type;
                if (int.TryParse(request.ParameterInfo.Params[0], out type))
                {
                    if (type == 0)
                    {
                        // Type 0 selects a 12-hour clock with an AM/PM marker; type 1 below
                        // selects a 24-hour clock. GetSystemTimeFormat maps these back by checking
                        // the "hh" or "HH" prefix.
                        format.TimeFormat = "hh:mm:ss tt";
                    }
                    else if (type == 1)
                    {
                        format.TimeFormat = "HH:mm:ss";
                    }
                    else
                    {
                        return new CommandResponse(CommandError.BadParameters);
                    }
                    result = PersonalizationAPI.SetDateTimeFormat(format);
                }
            }
            return result ? CommandResponse.Success
                : new CommandResponse(ExecutionError.HardwareError);
        }

        /// <summary>
        /// Maps the stored time format back to the code used by SetSystemTimeFormat: a prefix of
        /// "HH" gives "1" and "hh" gives "0". The check is case-sensitive because the two prefixes
        /// differ only in case.
        /// </summary>
        private static CommandResponse GetSystemTimeFormat(CommandRequest request)
        {
            NngDateTimeFormat format = PersonalizationAPI.GetDateTimeFormat();
            string result = string.Empty;
            var rst = false;
            // A null format, or a format starting with neither prefix, leaves the reply as an
            // empty string instead of an error.
            if (format != null)
            {
                if (format.TimeFormat.Trim().StartsWith("HH"))
                {
                    result = "1";
                }
                else if (format.TimeFormat.Trim().StartsWith("hh"))
                {
                    result = "0";
                }
                // Writes the unchanged format back; the returned flag is stored in rst and does
                // not affect the reply.
                rst = PersonalizationAPI.SetDateTimeFormat(format);
            }
            return new CommandResponse(result);
        }

        /// <summary>
        /// Selects one of three date orders by its code: "1" is year-first, "2" is month-first, "3"
        /// is day-first. The parameter is compared as a string, so " 1" or "01" returns
        /// BadParameters.
        /// </summary>
        private static CommandResponse SetSystemDateFormat(CommandRequest request)
        {
            bool result = false;
            string dateFormat = string.Empty;
            NngDateTimeFormat format = PersonalizationAPI.GetDateTimeFormat();
            if (request.ParameterInfo.Params.Length == 1)
            {
                if (request.ParameterInfo.Params[0].Equals("1"))
                {
                    dateFormat = "yyyy/MM/dd";
                }
                else if (request.ParameterInfo.Params[0].Equals("2"))
                {
                    dateFormat = "MM/dd/yyyy";
                }
                else if (request.ParameterInfo.Params[0].Equals("3"))
                {
                    dateFormat = "dd/MM/yyyy";
                }
                else
                {
                    return new CommandResponse(CommandError.BadParameters);
                }
                // Only DateFormat is replaced on the object read earlier, so the current time
                // format is kept when it is written back.
                format.DateFormat = dateFormat;
                result = PersonalizationAPI.SetDateTimeFormat(format);
            }
            return result ? CommandResponse.Success
                : new CommandResponse(ExecutionError.HardwareError);
        }

        /// <summary>
        /// Classifies the stored date format by its leading field, ignoring case, so "MM/dd/yyyy"
        /// and "mm/dd/yyyy" both give "2"; a null or unrecognized format gives an empty reply.
        /// </summary>
        private static CommandResponse GetSystemDateFormat(CommandRequest request)
        {
            NngDateTimeFormat format = PersonalizationAPI.GetDateTimeFormat();
            string result = string.Empty;

            if (format != null)
            {
                if (format.DateFormat.StartsWith("yyyy", true, CultureInfo.CurrentCulture))
                {
                    result = "1";
                }
                else if (format.DateFormat.StartsWith("MM", true, CultureInfo.CurrentCulture))
                {
                    result = "2";
                }
                else if (format.DateFormat.StartsWith("dd", true, CultureInfo.CurrentCulture))
                {
                    result = "3";
                }
            }
            return new CommandResponse(result);
        }

        /// <summary>
        /// Sets the calendar date from three integers: year, month and day. A parse failure returns
        /// BadParameters, but a parameter count other than three leaves result false and returns
        /// HardwareError.
        /// </summary>
        private static CommandResponse SetSystemDate(CommandRequest request)
        {
            NngSystemDate dateTime = new NngSystemDate();
            bool result = false;
            if (request.ParameterInfo.Params.Length == 3)
            {
                if (!int.TryParse(request.ParameterInfo.Params[0], out int year) || !int.TryParse(request.ParameterInfo.Params[1], out int month) || !int.TryParse(request.ParameterInfo.Params[2], out int day))
                    return new CommandResponse(CommandError.BadParameters);
                dateTime.Year = year;
                dateTime.Month = month;
                dateTime.Day = day;
                // Range checks only: the year must be 1980 to 2099, month 0 to 12 and day 0 to 31.
                // Day-of-month validity, such as the 31st of a 30-day month, is left to the API
                // call.
                if (dateTime.Year < 1980 || dateTime.Year > 2099 ||
                    dateTime.Month < 0 || dateTime.Month > 12 ||
                    dateTime.Day < 0 || dateTime.Day > 31)
                {
                    return new CommandResponse(CommandError.BadParameters);
                }
                result = PersonalizationAPI.SetSystemDate(dateTime);
            }
            return result ? CommandResponse.Success
                : new CommandResponse(ExecutionError.HardwareError);
        }

        /// <summary>
        /// Returns the current date as "year,month,day" with no zero padding, so month 3 and day 7
        /// are sent as 3 and 7, not 03 and 07.
        /// </summary>
        private static CommandResponse GetSystemDate(CommandRequest request)
        {
            NngDateTimeInfo date = SystemAPI.GetDateTime();
            return new CommandResponse($"{date.DateTimeNow.Year},{date.DateTimeNow.Month},{date.DateTimeNow.Day}");
        }

        /// <summary>
        /// Returns the current time in the user's chosen time format, split into three
        /// comma-separated fields.
        /// </summary>
        private static CommandResponse GetSystemTime(CommandRequest request)
        {
            NngDateTimeInfo date = SystemAPI.GetDateTime();
            NngDateTimeFormat format = PersonalizationAPI.GetDateTimeFormat();
            if (format != null && date != null)
            {
                // Formatting with the en-US culture keeps ':' as the time separator and AM/PM as
                // the designators, so the split below finds three parts whatever the system
                // culture is.
                string datetime = date.DateTimeNow.ToString(format.TimeFormat, CultureInfo.GetCultureInfo("en-US"));
                string[] timeInfo = datetime.Split(':');
                if (timeInfo.Length >= 3)
                {
                    // With the 12-hour format the AM/PM marker stays attached to the third field,
                    // so 3:05:09 in the afternoon is returned as "03,05,09 PM"; with the 24-hour
                    // format it is "15,05,09".
                    return new CommandResponse($"{timeInfo[0]},{timeInfo[1]},{timeInfo[2]}");
                }
            }
            return new CommandResponse(ExecutionError.HardwareError);
        }

        /// <summary>
        /// Sets the clock from three integers: hour, minute and second. As with SetSystemDate, a
        /// wrong parameter count gives HardwareError and a parse failure gives BadParameters.
        /// </summary>
        private static CommandResponse SetSystemTime(CommandRequest request)
        {
            NngSystemTime time = new NngSystemTime();
            bool result = false;
            if (request.ParameterInfo.Params.Length == 3)
            {
                if (!int.TryParse(request.ParameterInfo.Params[0], out int hour) || !int.TryParse(request.ParameterInfo.Params[1], out int minute) || !int.TryParse(request.ParameterInfo.Params[2], out int second))
                    return new CommandResponse(CommandError.BadParameters);
                time.Hour = hour;
                time.Minute = minute;
                time.Second = second;
                // Hour is accepted from 0 to 24 and minute and second from 0 to 60 inclusive;
                // stricter checking is left to SetSystemTime.
                if (time.Hour < 0 || time.Hour > 24 ||
                    time.Minute < 0 || time.Minute > 60 ||
                    time.Second < 0 || time.Second > 60)
                {
                    return new CommandResponse(CommandError.BadParameters);
                }
                result = PersonalizationAPI.SetSystemTime(time);
            }
            return result ? CommandResponse.Success
                : new CommandResponse(ExecutionError.HardwareError);
        }

        /// <summary>
        /// Sets the pressure medium by index; only a single integer from 0 to 2 reaches the API,
        /// and anything else returns BadParameters.
        /// </summary>
        private static CommandResponse SetPressureMedium(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length == 1)
            {
                if (int.TryParse(request.ParameterInfo.Params[0], out int pressureMedium) && pressureMedium >= 0 && pressureMedium <= 2)
                {
                    return SystemAPI.SetPressureMedium(pressureMedium) ? CommandResponse.Success : new CommandResponse(ExecutionError.HardwareError);
                }
            }
            return new CommandResponse(CommandError.BadParameters);
        }

        /// <summary>
        /// Returns whatever SystemAPI.GetPressureMedium yields, converted with ToString and without
        /// any null or error check.
        /// </summary>
        private static CommandResponse GetPressureMedium(CommandRequest request)
        {
            var medium = SystemAPI.GetPressureMedium();
            return new CommandResponse(medium.ToString());
        }
        #endregion
        #region Test
        /// <summary>
        /// Registers the test commands on the shared command table; if s_SCPIEntity is null, the
        /// null-conditional call skips registration and no error is raised. The text in angle
        /// brackets names each command's parameters.
        /// </summary>
        public static void InitializeTest()
        {
            s_SCPIEntity?.Commands.AddCommands(new SCPICommand[]
            {
                new SCPICommand("TEST:FAN?", GetFanInfo),
                new SCPICommand("TEST:FAN <Mode>,<Ratio>", SetFanInfo),
                new SCPICommand("TEST:DiagnosisTest <IsOpen>,<byte1>,<byte2>,<byte3>,<byte4>,<byte5>,<byte6>",SetDiagnosisTest),
                new SCPICommand("SWITch:MODE <Numeric>,<Numeric>,<Numeric>,<Numeric>", SwitchModeTest),
                new SCPICommand("TEST:BOARd:FAN <ishost>,<ratio>", SetBoardFan),
                new SCPICommand("TEST:AAEOn:BOARd:INFO?", GetAaeonInfo),
            });
        }

        /// <summary>
        /// Sets a board fan: the first parameter picks the target (1 sets the flag passed to the
        /// API, 0 clears it), and the second is a ratio from 0 to 1 inclusive, for example "1,0.5".
        /// </summary>
        private static CommandResponse SetBoardFan(CommandRequest request)
        {
            int ishost;
            float ratio;
            // Because && binds tighter than ||, "ishost != 0 && ishost != 1" is evaluated as one
            // term, so any value other than 0 or 1 rejects the request. Every validation failure,
            // including a wrong parameter count, returns OutOfRange rather than BadParameters.
            if (request.ParameterInfo.Params.Length != 2
                || !int.TryParse(request.ParameterInfo.Params[0], out ishost)
                || ishost != 0 && ishost != 1
                || !float.TryParse(request.ParameterInfo.Params[1], out ratio)
                || ratio < 0 || ratio > 1)
            {
                return new CommandResponse(ExecutionError.OutOfRange);
            }

            return SystemAPI.SetBoardFan(ishost == 1, ratio)
            ? CommandResponse.Success
            : new CommandResponse(ExecutionError.HardwareError);
        }

        /// <summary>
        /// Starts a switch test with four parameters: setpoint index (0 or 1), control-signal index
        /// (0 to 3) and the low and high control-signal limits as floats.
        /// </summary>
        private static CommandResponse SwitchModeTest(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length == 4)
            {
                if (byte.TryParse(request.ParameterInfo.Params[0], out byte setpointIndex) && byte.TryParse(request.ParameterInfo.Params[1], out byte controlSignalIndex)
                    && setpointIndex <= (byte)1 && controlSignalIndex <= (byte)3
                    && float.TryParse(request.ParameterInfo.Params[2], out float controlSignalLowLimit) && float.TryParse(request.ParameterInfo.Params[3], out float controlSignalHighLimit))
                {
                    // The controller's target range and unit are read so the requested limits can
                    // be clipped to the range the controller can reach.
                    NngTargetInfo controllerInfo = ControllerAPI.GetTargetInfo();
                    Unit SelectUnit = Units.GetUnitById(controllerInfo.UnitId);

                    // 获取目标压力的上下限。
                    double target_lrv_withou_setpoint_limit     = ServiceAPI.UnitConvert(controllerInfo.LrvWithoutSetpointLimit, SelectUnit, Obdalio.Core.PressureUnit.kPa);
                    // Both target limits are converted from the controller's selected unit to kPa
                    // before being compared with the requested limits, so the requested limits are
                    // treated as kPa values.
                    double target_urv_withouSetpoint_limit      = ServiceAPI.UnitConvert(controllerInfo.UrvWithouSetpointLimit , SelectUnit, Obdalio.Core.PressureUnit.kPa);

                    #region 切换测试的上下限问题。
                    // 上下限的约束：与目标范围有交集时，取两者的交集。
                    if( target_lrv_withou_setpoint_limit < controlSignalHighLimit  // 当前上限大于目标下限。
                     && target_urv_withouSetpoint_limit > controlSignalLowLimit) // 当前的下限小于目标的上限。
                    {
                        // 一定要有两个条件控制。
                        controlSignalLowLimit   = Convert.ToSingle(Math.Max( target_lrv_withou_setpoint_limit, controlSignalLowLimit));
                        // When the ranges overlap, the limits are narrowed to their intersection:
                        // a target range of 0 to 200 with a requested 100 to 300 becomes 100 to
                        // 200. With no overlap, the requested limits are sent unchanged.
                        controlSignalHighLimit  = Convert.ToSingle(Math.Min( target_urv_withouSetpoint_limit , controlSignalHighLimit));
                    }
                    #endregion

                    // The clipped limits go to the controller together with the two indices.
                    bool result = IXVOTRA.NngClient.API.ControllerAPI.SetSwitchTest(setpointIndex, controlSignalIndex, 
                                    controlSignalLowLimit, controlSignalHighLimit);
                    //SwitchMode为0时是测量模式，需要额外发送VENT指令
                    if ((int)setpointIndex == 0)
                        result = IXVOTRA.NngClient.API.ControllerAPI.SetVent();
                    // For setpoint index 0 the reply reflects only the SetVent result, because it
                    // overwrites the SetSwitchTest result; for index 1 it reflects SetSwitchTest.
                    return result 
                        ? CommandResponse.Success 
                            : new CommandResponse(ExecutionError.HardwareError);
                }
            }
            return new CommandResponse(CommandError.BadParameters);
        }

        /// <summary>
        /// Sets fan mode and ratio: a first parameter of exactly "0" selects auto mode and any
        /// other text selects manual mode. The ratio only has to parse as a float; its range is not
        /// checked here.
        /// </summary>
        static private CommandResponse SetFanInfo(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length == 2)
            {
                NngFanRunningMode mode = request.ParameterInfo.Params[0].Equals("0")
                     ? NngFanRunningMode.AutoMode : NngFanRunningMode.ManualMode;
                if (!float.TryParse(request.ParameterInfo.Params[1], out float ratio))
                    return new CommandResponse(CommandError.BadParameters);

                return SystemAPI.SetFanInfo(mode, ratio) ? CommandResponse.Success
                    : new CommandResponse(ExecutionError.HardwareError);
            }
            return new CommandResponse(CommandError.BadParameters);
        }

        /// <summary>
        /// Returns the fan state as "mode,ratio", where mode uses the same 0 = auto, 1 = manual
        /// coding as SetFanInfo, for example "1,0.75".
        /// </summary>
        private static CommandResponse GetFanInfo(CommandRequest request)
        {
            NngFanInfo info = SystemAPI.GetFanInfo();

            if (info != null)
            {
                string temp = string.Empty;
                string mode = info.FanRunningMode == NngFanRunningMode.AutoMode ? "0" : "1";
                temp = mode + "," + info.FanRatio.ToString();

                return new CommandResponse(temp);
            }
            else
            {
                return new CommandResponse(ExecutionError.HardwareError);
            }
        }

        /// <summary>
        /// Runs a diagnosis test: the first parameter opens ("1") or closes ("0") it, and the test
        /// always carries six byte values.
        /// </summary>
        private static CommandResponse SetDiagnosisTest(CommandRequest request)
        {
            string[] strValues = request.ParameterInfo.Params;
            // A missing or empty parameter list returns HardwareError, while a bad first parameter
            // or an unparsable byte returns OutOfRange.
            if (strValues == null || strValues.Length < 1)
            {
                return new CommandResponse(ExecutionError.HardwareError);
            }
            NngDiagnosisTest test = new NngDiagnosisTest();
            if (strValues[0] == "0" || strValues[0] == "1")
            {
                test.IsOpen = strValues[0] == "1"; ;
                // Only a request with exactly seven parameters supplies its own bytes, each 0 to
                // 255; any other count, such as "1" alone, sends six zero bytes.
                if (strValues.Length == 7)
                {
                    byte tempbyte1, tempbyte2, tempbyte3, tempbyte4, tempbyte5, tempbyte6;
                    if (Byte.TryParse(strValues[1], out tempbyte1) && Byte.TryParse(strValues[2], out tempbyte2)
                        && Byte.TryParse(strValues[3], out tempbyte3) && Byte.TryParse(strValues[4], out tempbyte4)
                        && Byte.TryParse(strValues[5], out tempbyte5) && Byte.TryParse(strValues[6], out tempbyte6))
                    {
                        test.TestValues.Add(tempbyte1);
                        test.TestValues.Add(tempbyte2);
                        test.TestValues.Add(tempbyte3);
                        test.TestValues.Add(tempbyte4);
                        test.TestValues.Add(tempbyte5);
                        test.TestValues.Add(tempbyte6);
                    }
                    else
                    {
                        return new CommandResponse(ExecutionError.OutOfRange);
                    }
                }
                else
                {
                    test.TestValues.AddRange(new byte[6]);
                }
                return SystemAPI.SetDiagnosisTest(test) ? CommandResponse.Success
                                                       : new CommandResponse(ExecutionError.HardwareError);
            }
            return new CommandResponse(ExecutionError.OutOfRange);
        }

        /// <summary>
        /// Returns the board's three temperatures followed by nine voltage readings as one
        /// comma-separated line of twelve values, in the order appended below.
        /// </summary>
        private static CommandResponse GetAaeonInfo(CommandRequest request)
        {
            // The live data and its nested temperature and voltage objects are read without null
            // checks.
            NngLiveData liveData = IXVOTRA.NngClient.API.ControllerAPI.GetNngLiveData();

            StringBuilder str = new StringBuilder();

            str.Append($",{liveData.AAEONInfo.AAEONTemperatures.CpuCelsius}");
            str.Append($",{liveData.AAEONInfo.AAEONTemperatures.ChipsetCelsius}");
            str.Append($",{liveData.AAEONInfo.AAEONTemperatures.SystemCelsius}");
            str.Append($",{liveData.AAEONInfo.AAEONVoltages.VCORE_mV}");
            str.Append($",{liveData.AAEONInfo.AAEONVoltages.VCC5V_mV}");
            str.Append($",{liveData.AAEONInfo.AAEONVoltages.VCC3V_mV}");
            str.Append($",{liveData.AAEONInfo.AAEONVoltages.VBAT}");
            str.Append($",{liveData.AAEONInfo.AAEONVoltages.V5_mV}");
            str.Append($",{liveData.AAEONInfo.AAEONVoltages.VSB5V_mV}");
            str.Append($",{liveData.AAEONInfo.AAEONVoltages.V12_mV}");
            str.Append($",{liveData.AAEONInfo.AAEONVoltages.VDIMM_mV}");
            str.Append($",{liveData.AAEONInfo.AAEONVoltages.VSB3V_mV}");

            // Each value was appended with a leading comma, so removing the first character leaves
            // the values separated by commas with nothing in front of the first one.
            if (str.Length > 0)
            {
                str.Remove(0, 1);
            }
            return new CommandResponse(str.ToString());
        }
        #endregion
        #region 升级
        /// <summary>
        /// Registers the update commands. The expected sequence is to start extraction, poll the
        /// extraction state, then start the upgrade from the extracted package directory.
        /// </summary>
        public static void InitializeUpdates()
        {
            s_SCPIEntity?.Commands.AddCommands(new SCPICommand[]
            {
                new SCPICommand("UPDAte:EXTRact:STARt", Update_StartExtract),
                new SCPICommand("UPDAte:EXTRact:STATe?", Update_ExtractState),
                new SCPICommand("UPDAte:STARt", Update_StartUpgrade)
            });
        }


        /// <summary>
        /// 调用远程开始解压
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse Update_StartExtract(CommandRequest request)
        {
            // While an extraction is running, a repeated start request returns Success without
            // starting a second one; the flag is cleared on every early exit and in the background
            // task's finally block.
            if (b_IsStartExtract)
            {
                return CommandResponse.Success;
            }

            b_IsStartExtract = true;
            int argsCnt = request.ParameterInfo.Params.Length;

            string? upgradePackagePath = string.Empty;

            // Package names are resolved relative to the update folder under the configured home
            // directory, and only the first parameter is used.
            string updateDir = Path.GetFullPath(Path.Combine(ConfigDefine.Path_IXVOTRA_Home, "update"));
            if (argsCnt >= 1)
                upgradePackagePath = Path.GetFullPath(Path.Combine(updateDir, request.ParameterInfo.Params[0]));

            // A name that resolves outside the update folder, for example "..\pkg.zip", no longer
            // starts with the folder path plus a separator and is cleared, so it returns
            // OutOfRange. A request with no parameters is rejected the same way.
            if (!string.IsNullOrEmpty(upgradePackagePath)
                && !upgradePackagePath.StartsWith(updateDir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                upgradePackagePath = string.Empty;

            if (string.IsNullOrEmpty(upgradePackagePath))
            {
                b_IsStartExtract = false;
                return new CommandResponse(ExecutionError.OutOfRange);
            }

            if (!File.Exists(upgradePackagePath))
            {
                b_IsStartExtract = false;
                return new CommandResponse(ExecutionError.FileNameNotFound);
            }

            // The slow work runs on a background task, so the command returns Success as soon as
            // the file is found; progress and failures can only be seen through the state query.
            Task.Run(() =>
            {
                try
                {

                    // The steps must run in this order: clear or create the package directory,
                    // back up the package to a target path that must exist, then extract it. Each
                    // failure stores 110 in d_ExtractPercentage, a value outside 0 to 100.
                    bool deleteResult = DeleteOldUpdatePackage();
                    if (!deleteResult)
                    {
                        d_ExtractPercentage = 110;
                        return;
                    }
                    string target = BackupUpdatePackage(upgradePackagePath);

                    if (string.IsNullOrEmpty(target) || !File.Exists(target))
                    {
                        d_ExtractPercentage = 110;
                        return;
                    }

                    bool result = ExtractToCurrentFolder(target);
                    if (!result)
                    {
                        d_ExtractPercentage = 110;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
                finally
                {
                    b_IsStartExtract = false;
                }
            });
            return CommandResponse.Success;
        }

        /// <summary>
        /// Empties the user upgrade-package directory, reporting deletion progress through
        /// GetExtractPercent with _ExtractCancelTokenSource for cancellation, or creates the
        /// directory when it does not exist.
        /// </summary>
        private static bool DeleteOldUpdatePackage()
        {
            try
            {
                if (Directory.Exists(ConfigDefine.UserUpgradePackage))
                {
                    // The total directory size is measured first so the delete helper can report
                    // progress as currentSize grows toward it.
                    double size = FileSysHelper.GetDirectorySize(ConfigDefine.UserUpgradePackage);
                    double currentSize = 0;
                    bool deleteResult = FileSysHelper.DirectoryDelete(ConfigDefine.UserUpgradePackage, size, ref currentSize, GetExtractPercent, _ExtractCancelTokenSource, null);
                    if (!deleteResult)
                    {
                        return false;
                    }
                }
                else
                {
                    Directory.CreateDirectory(ConfigDefine.UserUpgradePackage);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Warn(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 获取当前解压的状态
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse Update_ExtractState(CommandRequest request)
        {
            string percentString = string.Empty;
            if (!b_IsUnzip)
            {
                percentString = "0%";
            }
            else
            {
                percentString = $"{d_ExtractPercentage}%";
            }

            return new CommandResponse(percentString);
        }

        /// <summary>
        /// 开始升级
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse Update_StartUpgrade(CommandRequest request)
        {
            if (b_IsStartUpgrade)
                return CommandResponse.Success;

            b_IsStartUpgrade = true;
            Task.Run(() =>
            {
                try
                {
                    // When product info is null, nothing is launched; the finally block still
                    // clears the flag and logs the end.
                    NngProductInfo productInfo = SystemAPI.GetProductInfo();
                    if (productInfo != null)
                    {
                        // The deploy root is the directory three levels above the application's
                        // base directory, normalized to a full path by DirectoryInfo.
                        string deployRoot = "DeployRoot=" + new DirectoryInfo(string.Format(@"{0}..\..\..\", AppDomain.CurrentDomain.BaseDirectory)).FullName + ";";
                        string hostAppVersion = "HostApp=" + productInfo.Host.FirmwareVersion + ";";
                        string controllerHardware = "ControllerHardware=" + productInfo.Controller.HardWareVersion + ";";
                        string controllerVersion = "Controller=" + productInfo.Controller.FirmwareVersion + ";";
                        string modulesVersions = string.Empty;
                        string modulesTypes = string.Empty;
                        string sns = string.Empty;
                        // Module versions, types and serial numbers are joined with commas and no
                        // trailing comma; for two modules this gives "ModuleVersion=v1,v2;".
                        for (int i = 0; i < productInfo.Modules.Count; i++)
                        {
                            if (i == productInfo.Modules.Count - 1)
                            {
                                modulesVersions = modulesVersions + productInfo.Modules[i].Version;
                                modulesTypes = modulesTypes + productInfo.Modules[i].PMType;
                                sns = sns + productInfo.Modules[i].SN;
                            }
                            else
                            {
                                modulesVersions = modulesVersions + productInfo.Modules[i].Version + ",";
                                modulesTypes = modulesTypes + productInfo.Modules[i].PMType + ",";
                                sns = sns + productInfo.Modules[i].SN + ",";
                            }
                        }
                        modulesVersions = "ModuleVersion=" + modulesVersions + ";";
                        modulesTypes = "ModuleType=" + modulesTypes + ";";
                        sns = "ModuleSN=" + sns + ";";
                        string theme = "Theme=" + PersonalizationAPI.GetTheme() + ";";
                        string lang = "Language=" + SystemAPI.GetCurrentLanguage() + ";";
                        string isLiquid = "IsLiquidControl=" + ControllerAPI.IsLiquidControl + ";";

                        StringBuilder param = new StringBuilder();
                        // The parameter string is a series of "Key=Value;" pairs in a fixed order:
                        // deploy root, host, controller hardware and firmware, theme, language,
                        // liquid-control flag, then the three module lists.
                        param.Append(deployRoot + hostAppVersion + controllerHardware + controllerVersion + theme + lang + isLiquid + modulesVersions + modulesTypes + sns);

                        // The upgrade reads the package from the same directory that the
                        // extraction step cleared and filled, so extraction must finish before
                        // this command is sent.
                        StartUpgrade(ConfigDefine.UserUpgradePackage, param.ToString());
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged only as their message; the command has already
                    // returned Success, so a remote caller does not see the failure.
                    LogHelper.Warn("Exception =" + ex.Message);
                }
                finally
                {
                    b_IsStartUpgrade = false;
                    LogHelper.Info("StartUpgradeProgram end ");
                }
            });
            return CommandResponse.Success;
        }
        #endregion
    }
}
