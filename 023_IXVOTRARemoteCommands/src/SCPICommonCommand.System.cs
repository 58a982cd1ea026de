/*
 * Implements SCPI command handlers that turn remote text requests into calls on the controller,
 * module, system, communication and personalization APIs, and turn the results into command
 * responses. Each handler reads the positional string parameters of a CommandRequest and checks
 * their count and format. It then calls one API and maps a true/false or IsSuccess result to
 * Success or Hardware_error, while rejected input yields Parameter_out_of_range or
 * Data_type_error. Query handlers read live data or stored settings and join the fields with
 * commas into one reply string. Initialize_System adds command patterns and their handlers to the
 * shared s_SCPIEntity command set, and skips the registration when that entity is null.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.Remote.Instruction.Scpi;
using System;
using System.Linq;

namespace IXVOTRA.Remote.Commands
{
    /// <summary>
    /// 系統指令
    /// </summary>
    static partial class SCPICommonCommand
    {

        /// <summary>
        /// Builds one comma-separated reply with 18 fixed positions: value, target, unit, range
        /// text, pressure type, stable flag, control status and extended interface status, then
        /// value/unit pairs for the external sensor, barometer, S1, S2 and the electrical module.
        /// </summary>
        static Obdalio.Protocols.Scpi.CommandResponse GetControlInfo(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // Two sources are read: the Nng live data supplies pressure readings and the module
            // bit mask, and the base live data supplies the electrical module list.
            var liveInfo = ControllerAPI.GetNngLiveData();
            var baseLiveInfo = ControllerAPI.GetLiveData();
            var stable = liveInfo.IsStabled ? 1 : 0;
            // Each optional module field starts empty, so an offline module still fills its slot
            // with nothing and a client can split the reply by position.
            var ExtSensorPValueText = "";
            var ExtSensorUnitText = "";
            var BaroPValueText = "";
            var BaroUnitText = "";
            var S1ValueText = "";
            var S1UnitText = "";
            var S2ValueText = "";
            var S2UnitText = "";
            var ElectricalValueText = "";
            var ElectricalUnitText = "";
            // PMStatus is tested as a bit mask, and bit 3 (value 8) gates the external sensor. For
            // example, PMStatus 44 (0b00101100) gives 44 & 8 = 8, 44 & 4 = 4, 44 & 16 = 0 and 44 &
            // 32 = 32, so the external, barometer and S2 fields are filled and S1 stays empty.
            // When liveInfo is null the lifted & yields null, which never equals 8.
            if ((liveInfo?.PMStatus & 0b00001000) == 8)
            {
                ExtSensorPValueText = liveInfo?.RealTimeInfo?.ExtPM_PValueText ?? string.Empty;
                ExtSensorUnitText = liveInfo?.RealTimeInfo?.ExtPM_UnitCommunicationText ?? string.Empty;
            }

            // Bit 2 (value 4) gates the barometer value and its own unit text.
            if ((liveInfo?.PMStatus & 0b00000100) == 4)
            {
                BaroPValueText = liveInfo?.RealTimeInfo?.Baro_PValueText ?? string.Empty;
                BaroUnitText = liveInfo?.RealTimeInfo?.Baro_UnitCommunicationText ?? string.Empty;
            }
            // Bit 4 (value 16) gates S1, whose unit is taken from the controller's main
            // UnitCommunicationText rather than a per-sensor unit.
            if ((liveInfo?.PMStatus & 0b00010000) == 16)
            {
                S1ValueText = liveInfo?.RealTimeInfo?.S1ValueText ?? string.Empty;
                S1UnitText = liveInfo?.UnitCommunicationText ?? string.Empty;
            }
            // Bit 5 (value 32) gates S2, which shares the same main unit text as S1.
            if ((liveInfo?.PMStatus & 0b00100000) == 32)
            {
                S2ValueText = liveInfo?.RealTimeInfo?.S2ValueText ?? string.Empty;
                S2UnitText = liveInfo?.UnitCommunicationText ?? string.Empty;
            }
            // Both the online flag and a non-empty list are required before index 0 is read. Only
            // the first electrical entry is reported, and its unit field is the integer value of
            // its CurrentCategory enum, not a unit name.
            if (baseLiveInfo.ElectricalIsOnline && baseLiveInfo.ElectricalInfo.Count > 0)
            {
                ElectricalValueText = baseLiveInfo.ElectricalInfo[0].ValueText;
                ElectricalUnitText = ((int)baseLiveInfo.ElectricalInfo[0].CurrentCategory).ToString();
            }
            // Field order here is the reply layout, so inserting or moving a field shifts every
            // later position a client reads.
            var status = $"{liveInfo?.ValueText}," +
                $"{liveInfo?.TargetValueText}," +
                $"{liveInfo?.UnitCommunicationText}," +
                $"{liveInfo?.RangeASCIIText}," +
                $"{liveInfo?.PType}," +
                $"{stable}," +
                $"{liveInfo?.ControlStatus}," +
                $"{liveInfo?.ExtendInterfaceStatus},{ExtSensorPValueText},{ExtSensorUnitText},{BaroPValueText}," +
                $"{BaroUnitText},{S1ValueText},{S1UnitText},{S2ValueText},{S2UnitText},{ElectricalValueText},{ElectricalUnitText}";
            return new Obdalio.Protocols.Scpi.CommandResponse(status);
        }

        /// <summary>
        /// Replies "(lrv ~ urv) unit" from the stored target limit, trimming only the lower value
        /// text; for example, LrvText " 0.0" and UrvText "700.0" give "(0.0 ~ 700.0)" followed by
        /// the unit text. A missing setup info or limit gives Hardware_error.
        /// </summary>
        static Obdalio.Protocols.Scpi.CommandResponse GetSetPointLimit(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            var info = ControllerAPI.GetControlSetupInfo();
            var target = info?.TargetLimit;
            if (target != null)
            {
                string status = $"({target.LrvText.Trim()} ~ {target.UrvText}) {info?.PressureUnitCommucationText}";
                return new Obdalio.Protocols.Scpi.CommandResponse(status);
            }
            return new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
        }

        /// <summary>
        /// Needs exactly two numeric parameters. Any other count skips the update, leaves result
        /// false and returns Hardware_error rather than a parameter error.
        /// </summary>
        static Obdalio.Protocols.Scpi.CommandResponse SetSetPointLimit(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            bool result = false;
            if (request.ParameterInfo.Params.Length == 2)
            {
                try
                {
                    // double.Parse without a format provider uses the current culture, so the
                    // decimal separator the client sends must match it. Any parse exception is
                    // caught below.
                    double lrv = double.Parse(request.ParameterInfo.Params[0]);
                    double urv = double.Parse(request.ParameterInfo.Params[1]);

                    // The current limit object is fetched and edited in place, so only Lrv and Urv
                    // change and Enabled, LowerLimit and UpperLimit are written back as read.
                    var target = ControllerAPI.GetControlSetupInfo().TargetLimit;
                    //大小值交換
                    if (lrv > urv)
                    {
                        // Swapping lets a client send the bounds in either order: "500,100"
                        // becomes lrv 100 and urv 500.
                        var tmp = lrv;
                        lrv = urv;
                        urv = tmp;
                    }
                    //修正數值不超出
                    if (lrv < target.LowerLimit || lrv > target.UpperLimit)
                        lrv = target.LowerLimit;
                    // A bound outside [LowerLimit, UpperLimit] is reset to the matching hard
                    // limit, not clipped to the nearer one. With limits 0..1000, "-50,1200"
                    // becomes 0,1000, and "1500,2000" also becomes 0,1000, because lrv 1500 is
                    // above UpperLimit and so resets to LowerLimit.
                    if (urv > target.UpperLimit || urv < target.LowerLimit)
                        urv = target.UpperLimit;
                    target.Lrv = lrv;
                    target.Urv = urv;
                    // The boolean from SetTargetLimit alone decides between Success and
                    // Hardware_error.
                    result = ControllerAPI.SetTargetLimit(target);
                }
                catch (Exception)
                {
                    // Any exception inside the try, such as a format or overflow error from
                    // parsing, is reported as Parameter_out_of_range.
                    return new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Parameter_out_of_range);
                }
            }
            return result ? Obdalio.Protocols.Scpi.CommandResponse.Success : new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
        }

        /// <summary>
        /// Replies "1" when the target limit is enabled and "0" when it is not; a missing limit
        /// gives Hardware_error.
        /// </summary>
        static Obdalio.Protocols.Scpi.CommandResponse GetSetPointLimitEnable(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            var target = ControllerAPI.GetControlSetupInfo()?.TargetLimit;
            if (target != null)
            {
                string status = target.Enabled ? "1" : "0";
                return new Obdalio.Protocols.Scpi.CommandResponse(status);
            }
            return new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
        }

        /// <summary>
        /// Only the exact strings "0" or "1" are accepted. Anything else, such as "ON", leaves
        /// result false and returns Hardware_error. Because of that check, int.Parse below cannot
        /// fail.
        /// </summary>
        static Obdalio.Protocols.Scpi.CommandResponse SetSetPointLimitEnable(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            bool result = false;
            if (request.ParameterInfo.Params.Length == 1 &&
                (request.ParameterInfo.Params[0] == "0" || request.ParameterInfo.Params[0] == "1"))
            {
                var target = ControllerAPI.GetControlSetupInfo().TargetLimit;
                var result1 = int.Parse(request.ParameterInfo.Params[0]);
                target.Enabled = result1 == 1;
                result = ControllerAPI.SetTargetLimit(target);
            }
            return result ? Obdalio.Protocols.Scpi.CommandResponse.Success : new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
        }

        /// <summary>
        /// 切換指定模塊
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        static Obdalio.Protocols.Scpi.CommandResponse SetModuleIndex(Obdalio.Protocols.Scpi.CommandRequest req)
        {
            // The helper produces both the parsed id and the error to return; on failure its error
            // is passed back unchanged and no module switch is tried.
            if (!CheckModuleIdParam(req.ParameterInfo.Params, out int id, out var err))
            {
                return new Obdalio.Protocols.Scpi.CommandResponse(err);
            }
            return ModuleAPI.SetCurrentModuleIndex(id) ? Obdalio.Protocols.Scpi.CommandResponse.Success : new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
        }

        static Obdalio.Protocols.Scpi.CommandResponse GetModuleIndex(Obdalio.Protocols.Scpi.CommandRequest req)
        {
            // The current module index is returned as plain decimal text.
            var id = ModuleAPI.GetCurrentModuleIndex();
            return new Obdalio.Protocols.Scpi.CommandResponse(id.ToString());
        }

        static Obdalio.Protocols.Scpi.CommandResponse GetPressureRange(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // Replies "logicalId,rangeText" from the live range fields.
            var e = ControllerAPI.GetNngLiveData();
            var status = $"{e.RangeLogicalId},{e.RangeText}";
            return new Obdalio.Protocols.Scpi.CommandResponse(status);
        }

        /// <summary>
        /// Takes one parameter that is either an upper-cased state name or a digit: MEASURE or "1"
        /// measures, CONTROL or "2" controls, and VENT or "0" vents. Matching is case-sensitive
        /// against the upper-cased enum name, so "Measure" matches nothing, and an unmatched value
        /// returns Hardware_error.
        /// </summary>
        static Obdalio.Protocols.Scpi.CommandResponse SetPressureModuleControl(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            bool result = false;
            if (request.ParameterInfo.Params.Length == 1)
            {
                var state = request.ParameterInfo.Params[0];
                if (state == ControllerRunningStatus.Measure.ToString().ToUpper() || state.Equals("1"))
                {
                    result = ControllerAPI.SetMeasure(false, true);
                }
                else if (state == ControllerRunningStatus.Control.ToString().ToUpper() || state.Equals("2"))
                {
                    // SetControl returns a result object, and only its IsSuccess flag is used
                    // here.
                    result = ControllerAPI.SetControl().IsSuccess;
                }
                else if (state == ControllerRunningStatus.Vent.ToString().ToUpper() || state.Equals("0"))
                {
                    result = ControllerAPI.SetVent();
                }
            }
            return result ? Obdalio.Protocols.Scpi.CommandResponse.Success : new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
        }

        static Obdalio.Protocols.Scpi.CommandResponse GetPressureModuleControl(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            var state = ControllerAPI.GetNngLiveData();
            // Replies with the upper-cased text of the live ControlStatus.
            string status = $"{state.ControlStatus.ToString().ToUpper()}";
            return new Obdalio.Protocols.Scpi.CommandResponse(status);
        }

        /// <summary>
        /// Takes one number that must lie inclusively within the current target Lrv..Urv. The new
        /// target keeps the current unit and pressure type. With Lrv 0 and Urv 100, "100" is
        /// accepted but "100.1" is rejected. A wrong count or non-numeric text also returns
        /// Parameter_out_of_range, while a failed set returns Hardware_error.
        /// </summary>
        static Obdalio.Protocols.Scpi.CommandResponse SetPressureTarget(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length == 1)
            {
                // The current target is read first because it supplies the allowed range, the unit
                // id and the pressure type used in the new target.
                var oldVal = ControllerAPI.GetTargetInfo();
                if (double.TryParse(request.ParameterInfo.Params[0], out var targetVal))
                {
                    if (targetVal >= oldVal.Lrv && targetVal <= oldVal.Urv)
                    {
                        var setResult = ControllerAPI.SetTarget(targetVal, oldVal.UnitId, oldVal.PType, false); ;
                        return setResult.IsSuccess ? Obdalio.Protocols.Scpi.CommandResponse.Success : new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
                    }
                }
            }
            return new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Parameter_out_of_range);
        }

        static Obdalio.Protocols.Scpi.CommandResponse GetPressureTarget(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // Replies "targetValueText,unit", or Hardware_error when no target info is available.
            var Target = ControllerAPI.GetTargetInfo();
            if (Target != null)
            {
                string status = Target.TargetValueText + "," + Target.UnitCommunicationText;
                return new Obdalio.Protocols.Scpi.CommandResponse(status);
            }
            return new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
        }

        static Obdalio.Protocols.Scpi.CommandResponse GetPressureTargetRange(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            var Target = ControllerAPI.GetTargetInfo();
            if (Target != null)
            {
                // Lrv and Urv are formatted by default double-to-string conversion here, unlike
                // GetSetPointLimit, which uses the prepared text fields.
                string status = $"{Target.Lrv},{Target.Urv},{Target.UnitCommunicationText}";
                return new Obdalio.Protocols.Scpi.CommandResponse(status);
            }
            return new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
        }

        static Obdalio.Protocols.Scpi.CommandResponse GetPressure(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            var liveInfo = ControllerAPI.GetNngLiveData();
            // The value text is trimmed of padding before the unit is appended with a comma.
            string state = liveInfo.ValueText.Trim() + "," + liveInfo.UnitCommunicationText;
            return new Obdalio.Protocols.Scpi.CommandResponse(state);
        }

        static Obdalio.Protocols.Scpi.CommandResponse GetPressureStable(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            var liveInfo = ControllerAPI.GetNngLiveData();
            // Replies "1" when the live reading is stable and "0" otherwise.
            return new Obdalio.Protocols.Scpi.CommandResponse((liveInfo.IsStabled ? 1 : 0).ToString());
        }

        static Obdalio.Protocols.Scpi.CommandResponse GetMeteorologyMode(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            var state = ControllerAPI.GetControllerMeteorologyMode();
            // -1 is the reply both when no mode info is returned and when the controller is not a
            // meteorology version; otherwise the reply is the integer value of Mode.
            int result = -1;

            if (state != null)
            {
                if (!state.IsMeteorologyVersion)
                {
                    result = -1;
                }
                else
                {
                    result = (int)state.Mode;
                }
            }
            return new Obdalio.Protocols.Scpi.CommandResponse(result.ToString());
        }
       
        static Obdalio.Protocols.Scpi.CommandResponse SetMeteorologyMode(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // Only the first parameter is used, and any extra ones are ignored.
            if (request.ParameterInfo.Params.Length >= 1)
            {
                // Enum.TryParse also accepts numeric strings that match no member, for example
                // "99", so IsDefined is the check that rejects those values before they reach the
                // controller.
                if (Enum.TryParse<MeteorologyMode>(request.ParameterInfo.Params[0], out var state) && Enum.IsDefined(typeof(MeteorologyMode), state))
                {
                    return ControllerAPI.SetControllerMeteorologyMode(state) ? Obdalio.Protocols.Scpi.CommandResponse.Success : new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
                }
            }
            return new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Parameter_out_of_range);
        }


        /// <summary>
        /// 初始化系統指令
        /// </summary>
        public static void Initialize_System()
        {
            // Each entry pairs a pattern with its handler. Upper-case letters mark the SCPI short
            // mnemonic (SYST for SYSTem), and angle-bracket words name positional parameters. The
            // null-conditional skips all registration when s_SCPIEntity is null.
            s_SCPIEntity?.Commands.AddCommands(new Obdalio.Protocols.Scpi.Command.SCPICommand[]
            {
                    //Time
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:TIME?", GetSystemTime),
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:TIME <Hour>,<Minute>,<Second>", SetSystemTime),

                    //Date
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:Date?", GetSystemDate),
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:Date <Year>,<Month>,<Day>", SetSystemDate),

                    //Date format
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:DATE:FORMat?", GetSystemDateFormat),
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:DATE:FORMat <Value>", SetSystemDateFormat),

                    //Time format
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:TIME:FORMat?", GetSystemTimeFormat),
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:TIME:FORMat <Value>", SetSystemTimeFormat),

                    //Volume
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:VOLUme?", GetSystemVolume),
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:VOLUme <Value>", SetSystemVolume),

                    //Touch volume
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:VOLUme:TOUCH?", GetSystemTouch),
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:VOLUme:TOUCH <Value>", SetSystemTouch),

                    //Prompt volume
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:VOLUme:PROMpt?", GetSystemVolumePrompt),
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:VOLUme:PROMpt <Value>", SetSystemVolumePrompt),

                    //AlarmVolume
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:VOLUme:OVERrange?", GetSystemVolumeOverrage),
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:VOLUme:OVERrange <Value>", SetSystemVolumeOverrage),

                    //Version
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:VERSion? <module>", GetSystemVersion),

                    //Language
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:LANGuage?", GetSystemLanguage),
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:LANGuage <Language>", SetSystemLanguage),

                    //Auto Home Page
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:HOME?", GetSystemHomeState),
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:HOME", SetSystemHomeState),

                    //Lock
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:LOCK?", GetSystemLockState),
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:LOCK <State>", SetSystemLockState),

                    //Auto-Range
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:DEVIce:RANGe?", GetSystemDeviceRange),

                    //Medium
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:MEDIum:NAME?", GetPressureMedium),
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("PRESsure:MEDIum:NAME", SetPressureMedium),
                    //Brightness
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:BRIGhtness?", GetSystemBrightness),
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:BRIGhtness <Value>", SetSystemBrightness),

                    //Date Separator
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:DATE:SEParator?", GetSystemDateSeparator),
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:DATE:SEParator <Value>",SetSystemDateSeparator),
                    //藍芽資訊
                    new Obdalio.Protocols.Scpi.Command.SCPICommand("SYSTem:BLEInfo?",GetBleInfo),
            });

        }

        /// <summary>
        /// Replies "name,MAC" from the Bluetooth object. When that object is null, the reply is
        /// Hardware_missing rather than Hardware_error.
        /// </summary>
        static Obdalio.Protocols.Scpi.CommandResponse GetBleInfo(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            var ble = IXVOTRA.NngClient.API.CommunicationAPI.NngBluetooth;
            if (ble != null)
            {
                string status = ble.Name + "," + ble.MAC; ;
                return new Obdalio.Protocols.Scpi.CommandResponse(status);
            }
            return new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_missing);
        }

        /// <summary>
        /// 取得控制器壓力範圍
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        static Obdalio.Protocols.Scpi.CommandResponse GetSystemDeviceRange(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // Returns the host's ControlPressureRange text as stored, without reformatting.
            var sysInfo = SystemAPI.GetProductInfo();
            return new Obdalio.Protocols.Scpi.CommandResponse(sysInfo.Host.ControlPressureRange);
        }

        /// <summary>
        /// 設定日期分隔符號
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        static Obdalio.Protocols.Scpi.CommandResponse SetSystemDateSeparator(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // The whole date-time format is read first, so only DateSeparator changes and all
            // other format fields are saved back as read.
            var info = PersonalizationAPI.GetDateTimeFormat();
            if (request.ParameterInfo.Params.Length != 0)
            {
                if (int.TryParse(request.ParameterInfo.Params[0], out var param))
                {
                    // Codes map 1 to "-", 2 to "/" and 3 to "."; for example "2" saves "/". Any
                    // other integer, a non-integer or a missing parameter returns Data_type_error.
                    if (param == 1)
                        info.DateSeparator = "-";
                    else if (param == 2)
                        info.DateSeparator = "/";
                    else if (param == 3)
                        info.DateSeparator = ".";
                    else
                        return new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.CommandError.Data_type_error);

                    return PersonalizationAPI.SetDateTimeFormat(info) ? Obdalio.Protocols.Scpi.CommandResponse.Success : new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
                }
            }
            return new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.CommandError.Data_type_error);
        }


        /// <summary>
        /// 取得日期分隔符號
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        static Obdalio.Protocols.Scpi.CommandResponse GetSystemDateSeparator(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // The reply is the separator character itself, such as "/", not the numeric code the
            // setter takes.
            var info = PersonalizationAPI.GetDateTimeFormat();
            return new Obdalio.Protocols.Scpi.CommandResponse(info.DateSeparator);
        }


        /// <summary>
        /// 設定亮度
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        static Obdalio.Protocols.Scpi.CommandResponse SetSystemBrightness(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // No range check is made here. Any integer goes to SetBrightness as is, while a
            // missing or non-integer first parameter gives Data_type_error and extra parameters
            // are ignored.
            if (request.ParameterInfo.Params.Length != 0)
            {
                if (int.TryParse(request.ParameterInfo.Params[0], out var param))
                {
                    return PersonalizationAPI.SetBrightness(param) ? Obdalio.Protocols.Scpi.CommandResponse.Success : new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
                }
            }
            return new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.CommandError.Data_type_error);
        }

        /// <summary>
        /// 取得亮度
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        static Obdalio.Protocols.Scpi.CommandResponse GetSystemBrightness(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            var info = PersonalizationAPI.GetBrightness();
            // Replies with the stored brightness value as decimal text.
            return new Obdalio.Protocols.Scpi.CommandResponse(info.BrightValue.ToString());
        }

        /// <summary>
        /// 設定螢幕鎖定狀態
        /// 1:啟用 (ON)
        /// 0:關閉(OFF)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        static Obdalio.Protocols.Scpi.CommandResponse SetSystemLockState(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // Exactly one parameter, "1" or "0", is accepted. Any other count or value gives
            // Data_type_error.
            if (request.ParameterInfo.Params.Length == 1)
            {
                var state = request.ParameterInfo.Params[0];
                if (state.Equals("1") || state.Equals("0"))
                {

                    var lockState = state.Equals("1") ? true : false;
                    return SystemAPI.SetLockScreenState(lockState, true) ? Obdalio.Protocols.Scpi.CommandResponse.Success : new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
                }
            }
            return new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.CommandError.Data_type_error);
        }

        /// <summary>
        /// 取得螢幕鎖定狀態
        /// 1:啟用 (ON)
        /// 0:關閉(OFF)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        static Obdalio.Protocols.Scpi.CommandResponse GetSystemLockState(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // Replies "1" when the screen lock is on and "0" when it is off.
            return new Obdalio.Protocols.Scpi.CommandResponse((SystemAPI.GetLockScreenState() ? 1 : 0).ToString());
        }

        /// <summary>
        /// 啟用起始畫面狀態
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        static Obdalio.Protocols.Scpi.CommandResponse SetSystemHomeState(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // Parameters are ignored, and the handler only ever requests the enabled state, so
            // this command cannot turn the home screen off.
            return SystemAPI.SetHomeScreenState(true, true) ? Obdalio.Protocols.Scpi.CommandResponse.Success : new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
        }

        /// <summary>
        /// 取得起始畫面狀態
        /// 1:啟用 (ON)
        /// 0:關閉(OFF)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        static Obdalio.Protocols.Scpi.CommandResponse GetSystemHomeState(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // Replies "1" when the home screen state is enabled and "0" otherwise.
            return new Obdalio.Protocols.Scpi.CommandResponse((SystemAPI.GetHomeScreenState() ? 1 : 0).ToString());
        }

        /// <summary>
        /// 設定語系
        /// 語言代碼
        ///ISO 639-1
        /// Language
        ///en-US 英文
        ///zh-CN 中文(簡體)
        ///zh-TW 中文（台灣）
        /// </summary>
        static Obdalio.Protocols.Scpi.CommandResponse SetSystemLanguage(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // Only the three exact, case-sensitive tags are accepted; "en-us" or any other tag
            // returns Parameter_out_of_range.
            if (request.ParameterInfo.Params.Length == 1)
            {
                var state = request.ParameterInfo.Params[0];
                if (state.Equals("en-US") || state.Equals("zh-CN") || state.Equals("zh-TW")
                    )
                {
                    return SystemAPI.SetLanguage(state, true, false) ? Obdalio.Protocols.Scpi.CommandResponse.Success : new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
                }
            }
            return new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Parameter_out_of_range);
        }

        /// <summary>
        /// 取得語系
        /// 語言代碼
        ///ISO 639-1
        /// Language
        ///en-US 英文
        ///zh-CN 中文(簡體)
        ///zh-TW 中文（台灣）
        /// </summary>
        static Obdalio.Protocols.Scpi.CommandResponse GetSystemLanguage(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // A null or empty language text is reported as Hardware_error instead of being sent as
            // an empty reply.
            var LangText = SystemAPI.GetCurrentLanguage();
            if (!string.IsNullOrEmpty(LangText))
            {
                return new Obdalio.Protocols.Scpi.CommandResponse(LangText);
            }
            return new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
        }

        /// <summary>
        /// 取得模塊版號
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        static Obdalio.Protocols.Scpi.CommandResponse GetSystemVersion(Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // The version stays empty, and so ends as Hardware_error, for a wrong parameter count,
            // null product info, an unknown selector, an empty module list, or no module of the
            // matching type, because FirstOrDefault then yields null. Selectors must match
            // exactly, so short forms such as "APPL" fall through. MODUle6 reports whichever S1 or
            // S2 module comes first in the list.
            var version = string.Empty;
            var info = SystemAPI.GetProductInfo();
            if (request.ParameterInfo.Params.Length == 1 && info != null)
            {
                var param = request.ParameterInfo.Params[0];
                if (param.Equals("APPLication"))
                    version = info.Host.FirmwareVersion;
                else if (param.Equals("CONTroller:FIRMware"))
                    version = info.Controller.FirmwareVersion;
                else if (param.Equals("CONTroller:HARDware"))
                    version = info.Controller.HardWareVersion;
                else if (param.Equals("MODUle2:FIRMware") && info.Modules.Count > 0)
                    version = info.Modules.FirstOrDefault(o => o.PMType == BoardPMType.ExtPM)?.Version;
                else if (param.Equals("MODUle3:FIRMware") && info.Modules.Count > 0)
                    version = info.Modules.FirstOrDefault(o => o.PMType == BoardPMType.BaroPM)?.Version;
                else if (param.Equals("MODUle4:FIRMware") && info.Modules.Count > 0)
                    version = info.Modules.FirstOrDefault(o => o.PMType == BoardPMType.ElectricalPM)?.Version;
                else if (param.Equals("MODUle6:FIRMware") && info.Modules.Count > 0)
                    version = info.Modules.FirstOrDefault(o => o.PMType == BoardPMType.S1PM || o.PMType == BoardPMType.S2PM)?.Version;
            }

            // Both null and empty versions map to Hardware_error, so a module that reports an
            // empty version looks the same as a missing one.
            return !string.IsNullOrEmpty(version) ? new Obdalio.Protocols.Scpi.CommandResponse(version) : new Obdalio.Protocols.Scpi.CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Hardware_error);
        }
    }
}
