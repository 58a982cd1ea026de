/*
 * Answers remote SCPI queries and settings for the electrical measurement function and for
 * pressure readings, unit lists and filters. Each handler takes a fresh snapshot from
 * ControllerAPI or ModuleAPI and checks the request's Params array. It then either returns text
 * built from that data, or calls ElectricalAPI or ModuleAPI and turns the boolean result into
 * Success or an error response. The electrical handlers act only on the first entry of the live
 * ElectricalInfo list. Initialize_PressureCommon binds pressure command patterns to their handlers
 * in the shared s_SCPIEntity command set, and the class comment requires specific patterns to be
 * added before <value>-matching ones.
 */
using System.Text;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel.Electrical;
using IXVOTRA.NngComm.BusinessModel.Module;
using Obdalio.Core;
using Obdalio.Protocols.Scpi;
using Obdalio.Protocols.Scpi.Command;
using PressureUnit = Obdalio.Core.PressureUnit;

namespace IXVOTRA.Remote.Commands
{
    /// <summary>
    /// 此类应在远控程序启动时优先初始化，例如将对应指令写入字典。
    /// 注意：所有指令必须先搜索高匹配度的，最后添加&lt;value&gt;匹配的，
    /// 例如 CPC:PRESsure:RANGe:INDEx &lt;value&gt;
    ///     CPC:PRESsure:RANGe:INDEx 3##10
    /// 不可将&lt;value&gt;匹配指令在高级匹配指令上面。
    /// </summary>
    internal static partial class SCPICommonCommand
    {
        /// <summary>
        /// 获取电测量校零实际点和标称点
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetEleCalibrationDataValues(CommandRequest request)
        {
            string response = string.Empty;
            var liveData = ControllerAPI.GetLiveData();
            var args = request.ParameterInfo.Params;
            // Needs at least two parameters: args[0] is the channel type and args[1] is the
            // calibration role. Enum.TryParse also accepts numeric strings, including numbers that
            // match no member, so "99" parses but is then rejected by Enum.IsDefined. Any failed
            // check falls through to EXECUTION_ERROR.
            if (liveData.ElectricalInfo != null
                && liveData.ElectricalInfo.Count > 0
                && args.Length > 1
                && Enum.TryParse(args[0], out ElectricalCalibrationChannelType channelType) 
                && Enum.TryParse(args[1], out NngCalibrationRole uutCalibration)
                && Enum.IsDefined(channelType)
                && Enum.IsDefined(uutCalibration))
            {
                // Only the first electrical entry is used; any further entries in ElectricalInfo
                // are ignored.
                var extendInfo = liveData.ElectricalInfo[0];
                var parameter = new NngElectricalCalibrationParameter();
                parameter.ElectricalUsbDeviceID = extendInfo.ElectricalUsbDeviceID;
                parameter.ChannelType = channelType;
                parameter.Role = uutCalibration;
                // Stored calibration history is looked up by device ID, role and channel type
                // together, so all three must match what the device saved.
                var calPtPair = ElectricalAPI.GetElectricalHistoricalCalibrationData(extendInfo.ElectricalUsbDeviceID, uutCalibration, channelType);
                // A result with no calibration data, or with a null point list, gives
                // EXECUTION_ERROR rather than an empty reply.
                if (calPtPair.HasCalibrationData && calPtPair.Points != null)
                {
                    // Each point becomes "standard&real" and points are joined with ':'. For
                    // example, points (0, 0.001) and (10, 10.002) give "0&0.001:10&10.002".
                    // Interpolation formats the numbers with the current culture.
                    string[] strVals = calPtPair.Points.Select(o => $"{o.StandardValue}&{o.RealValue}").ToArray();
                    response = string.Join(':', strVals);
                    return new CommandResponse(response);
                }
            }
            return new CommandResponse(ExecutionError.EXECUTION_ERROR);
        }

        /// <summary>
        /// 获取电测量校零点三点标称值
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetEleCalibrationPoits(CommandRequest request)
        {
            string response = string.Empty;
            var liveData = ControllerAPI.GetLiveData();
            var args = request.ParameterInfo.Params;
            // Uses the same two-parameter check as GetEleCalibrationDataValues: channel type
            // first, then role, and each must be a defined enum member.
            if (liveData.ElectricalInfo != null
                && liveData.ElectricalInfo.Count > 0
                && args.Length > 1
                && Enum.TryParse(args[0], out ElectricalCalibrationChannelType channelType)
                && Enum.TryParse(args[1], out NngCalibrationRole uutCalibration)
                && Enum.IsDefined(channelType)
                && Enum.IsDefined(uutCalibration))
            {
                var extendInfo = liveData.ElectricalInfo[0];
                var parameter = new NngElectricalCalibrationParameter();
                parameter.ElectricalUsbDeviceID = extendInfo.ElectricalUsbDeviceID;
                parameter.ChannelType = channelType;
                parameter.Role = uutCalibration;
                // Returns the nominal calibration points for this device, role and channel, not
                // the historical actual/nominal pairs.
                var calPtPair = ElectricalAPI.GetElectricalCalibrationPoints(extendInfo.ElectricalUsbDeviceID, uutCalibration, channelType);
                if (calPtPair is not null)
                {
                    // Points are joined with ':' using each element's default ToString. For
                    // example, three nominal points 0, 5 and 10 give "0:5:10".
                    response = string.Join(':', calPtPair.Points.ToArray());
                    return new CommandResponse(response);
                }
            }
            return new CommandResponse(ExecutionError.EXECUTION_ERROR);
        }

        /// <summary>
        /// 取消指定功能的电测量校零
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse CancelZeroEleMeasureFunction(CommandRequest request)
        {
            // Stays false when no electrical entry exists, so a missing device and a refused
            // cancel both report EXECUTION_ERROR.
            bool response = false;
            var liveData = ControllerAPI.GetLiveData();
            if (liveData.ElectricalInfo != null && liveData.ElectricalInfo.Count > 0)
            {
                var extendInfo = liveData.ElectricalInfo[0];
                // Cancels zeroing for whatever category the device is measuring now; the request
                // parameters are not consulted.
                response = ElectricalAPI.SetElectricalCancelZero(extendInfo.ElectricalUsbDeviceID, extendInfo.CurrentCategory);
            }
            return response ? CommandResponse.Success : new CommandResponse(ExecutionError.EXECUTION_ERROR);
        }

        /// <summary>
        /// 获取电测量的数值
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetEleMeasureValue(CommandRequest request)
        {
            // The current reading text is passed back exactly as the live data supplies it.
            var liveData = ControllerAPI.GetLiveData();
            var args = request.ParameterInfo.Params;
            if (liveData.ElectricalInfo != null && liveData.ElectricalInfo.Count > 0)
            {
                var extendInfo = liveData.ElectricalInfo[0];
                // 2022-04-26 所有电测量功能有误读也不返回+9.9E+37, 这样有利于过度溢出类功能的UUT Check, 远控软件甚至参数都无法区分是误读还是真值
                return new CommandResponse(extendInfo.ValueText);
            }
            // Reached only when the live data lists no electrical device.
            return new CommandResponse(ExecutionError.EXECUTION_ERROR);
        }

        /// <summary>
        /// 电测量的功能进行初始零点漂移校准
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse ZeroEleMeasureFunction(CommandRequest request)
        {
            // Remains false unless the device call reports success, so an absent device and a
            // refused zero give the same error.
            bool response = false;
            var liveData = ControllerAPI.GetLiveData();
            if (liveData.ElectricalInfo != null && liveData.ElectricalInfo.Count > 0)
            {
                var extendInfo = liveData.ElectricalInfo[0];
                // Zeroes the category the device is currently measuring; no category is taken from
                // the request.
                response = ElectricalAPI.SetElectricalZero(extendInfo.ElectricalUsbDeviceID, extendInfo.CurrentCategory);
            }
            return response ? CommandResponse.Success : new CommandResponse(ExecutionError.EXECUTION_ERROR);
        }

        /// <summary>
        /// 获取电测量的分辨率
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetEleMeasureResolution(CommandRequest request)
        {
            // Setup info is fetched for the live range ID, so the digits returned reflect the
            // currently selected range.
            var rangeid = ControllerAPI.GetLiveData().RangeId;
            var args = request.ParameterInfo.Params;
            var setupInfo = ModuleAPI.GetMeasureSetupInfo(rangeid);
            // args[0] must name a defined ElectricalCategory. A missing or invalid argument, or
            // null electrical setup info, leads to INVALID_CHARACTER.
            if (setupInfo.ElectricalMeasureSetupInfo != null && args.Length > 0 && Enum.TryParse(args[0], out ElectricalCategory elecType) && Enum.IsDefined(elecType))
            {
                // 2022-04-23 电阻功能添加支持
                if (elecType == ElectricalCategory.Voltage
                    || elecType == ElectricalCategory.Current
                    || elecType == ElectricalCategory.Resistance)
                {
                    // 2022-04-21 由于设计变更，现在参数改为针对某一功能进行分辨率的获取
                    var resloution = setupInfo.ElectricalMeasureSetupInfo.CategorySetupInfoList
                        .Where(o=>o.Category== elecType)
                        .FirstOrDefault()?.CurrentDigitals;
                    // When no setup entry matches the category, or its CurrentDigitals is null,
                    // null is passed as the response text instead of an error.
                    return new CommandResponse(resloution.HasValue ? resloution.ToString() : null);
                }
            }
            // Bad arguments and categories other than Voltage, Current and Resistance all end here
            // with INVALID_CHARACTER.
            return new CommandResponse(CommandError.INVALID_CHARACTER);
        }

        /// <summary>
        /// 设置电测量的分辨率
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse SetEleMeasureResolution(CommandRequest request)
        {
            bool response = false;
            var liveData = ControllerAPI.GetLiveData();
            var args = request.ParameterInfo.Params;
            // args[0] is the category and args[1] is the digit count. The count must lie in 5..7
            // inclusive, so "6" passes while "4" or "8" is rejected.
            if (liveData.ElectricalInfo != null
                && liveData.ElectricalInfo.Count > 0
                && args.Length > 1 
                && Enum.TryParse(args[0], out ElectricalCategory elecType)
                && Enum.IsDefined(elecType)
                && int.TryParse(args[1], out int digitals) && digitals >= 5 && digitals <= 7)
            {
                // Only these three categories can have their resolution set. Any other defined
                // category leaves response false.
                if (elecType == ElectricalCategory.Voltage 
                    || elecType == ElectricalCategory.Current
                    || elecType == ElectricalCategory.Resistance)
                {
                    // 2022-04-21 由于设计变更，现在参数改为针对某一功能进行分辨率的设置
                    response = ElectricalAPI.SetElectricalDigitals(elecType, digitals);
                }
            }
            // Every failure, including a false result from SetElectricalDigitals, is reported as
            // INVALID_CHARACTER rather than an execution error.
            return response ? CommandResponse.Success : new CommandResponse(CommandError.INVALID_CHARACTER);
        }

        /// <summary>
        /// 获取电测量的当前测量功能
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetEleMeasureFunction(CommandRequest request)
        {
            var liveData = ControllerAPI.GetLiveData();
            var args = request.ParameterInfo.Params;
            if (liveData.ElectricalInfo != null && liveData.ElectricalInfo.Count > 0)
            {
                var extendInfo = liveData.ElectricalInfo[0];
                // "all" is compared case-insensitively through ToLower. Any other argument, or no
                // argument, returns only the current category.
                if (args.Length > 0 && args[0].ToLower().Equals("all"))
                {
                    // 返回Module所有Category类型，各Category值间用'&'链接
                    StringBuilder categoryBuidler = new StringBuilder();
                    // Each category is sent as its integer enum value and joined with '&'. For
                    // example, items with category values 1, 2 and 3 give "1&2&3".
                    var categorys = extendInfo.ExectricalItems.Select(o => (int)o.Category).ToArray();
                    categoryBuidler.AppendJoin("&", categorys);
                    return new CommandResponse(categoryBuidler.ToString());
                }
                else
                {
                    // The reply is a bare integer that the remote side must map back to
                    // ElectricalCategory itself.
                    return new CommandResponse(((int)extendInfo.CurrentCategory).ToString());
                }
            }
            return new CommandResponse(ExecutionError.EXECUTION_ERROR);
        }

        /// <summary>
        /// 设置电测量的当前测量功能
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse SetEleMeasureFunction(CommandRequest request)
        {
            bool response = false;
            var liveData = ControllerAPI.GetLiveData();
            var args = request.ParameterInfo.Params;
            // Auto and None parse as valid categories but cannot be selected here. Parsing
            // failures and these two values end in INVALID_CHARACTER.
            if (liveData.ElectricalInfo != null
                && liveData.ElectricalInfo.Count > 0 
                && args.Length > 0
                && Enum.TryParse(args[0], out ElectricalCategory elecType)
                && Enum.IsDefined(elecType)
                && elecType != ElectricalCategory.Auto
                && elecType != ElectricalCategory.None)
            {
                var extendInfo = liveData.ElectricalInfo[0];
                // Switches the first electrical device to the requested measurement item. Its
                // boolean result decides the reply.
                response = ElectricalAPI.SetElectricalMeasurementItem(extendInfo.ElectricalUsbDeviceID, elecType);
            }
            return response ? CommandResponse.Success : new CommandResponse(CommandError.INVALID_CHARACTER);
        }

        /// <summary>
        /// Registration order matters because matching follows the class comment's rule that
        /// specific patterns come before &lt;value&gt; patterns. If s_SCPIEntity is null, the ?.
        /// skips registration and none of these commands can be dispatched.
        /// </summary>
        public static void Initialize_PressureCommon()
        {
            s_SCPIEntity?.Commands.AddCommands(
                // PRESsure.
                new SCPICommand("PRESsure:MODule:UNIT? <ModuleID>", GetPressureUnit),  //CC可用
                new SCPICommand("PRESsure:MODule:UNIT <ModuleID>,<UNIT>", SetPressureUnit), //CC可用
                new SCPICommand("PRESsure:MODule:UNIT:LIST?", GetPressureUnitList), //CC可用
                new SCPICommand("PRESsure:MODule:RESOlution? <ModuleID>", GetPressureResolution), //CC可用
                new SCPICommand("PRESsure:MODule:RESOlution <ModuleID>,<VALUE>", SetPressureResolution), //CC可用
                new SCPICommand("PRESsure:MODule:PTYPe? <ModuleID>", GetModulePressureType), //CC可用
                new SCPICommand("PRESsure:MODule:ZERO <ModuleID>", ZeroPressureModule), //CC可用
                new SCPICommand("PRESsure:MODule:ZERO:CANCel <ModuleID>", CancelZeroPressureModule), //CC可用
                new SCPICommand("PRESsure:MODule:RANGe? <ModuleID>", GetPressureModuleRange), //CC可用
                new SCPICommand("PRESsure:RANGe:LIST?", GetPressureModuleRangeList), //CC可用
                new SCPICommand("PRESsure:RANGe:INDEx <INDEX>", SetPressureRange), //CC可用
                new SCPICommand("PRESsure:RANGe:INDEx?", GetPressureRangeIndex), //CC可用
                new SCPICommand("PRESsure:RANGe:MODE <MODE>", SetPressureRangeMode), //CC可用
                new SCPICommand("PRESsure:RANGe:MODE?", GetPressureRangeMode), //CC可用
                new SCPICommand("PRESsure:MODule:MULTirange? <ModuleID>", IsPressureModuleMultiRange), //CC可用
                new SCPICommand("PRESsure:MODule:ONLIne? <ModuleID>", IsPressureModuleOnline), //CC可用
                new SCPICommand("PRESsure:MODule:CALibration? <ModuleID>,<item>", GetPressureModuleCalibration), //CC可用
                new SCPICommand("PRESsure:MODule:CALibration <ModuleID>,<item>,<count>,<points>,<values>,<year>,<month>,<day>", SetPressureModuleCalibration), //CC可用
                new SCPICommand("PRESsure:MODule:CALibration:RESEt <ModuleID>,<item>", ResetPressureModuleCalibration), //CC可用
                new SCPICommand("PRESsure:MODule:INFO? <ModuleID>", GetPressureModuleInfo), //CC可用
                new SCPICommand("PRESsure:MODule:FILTer? <ModuleID>", GetFilter),
                new SCPICommand("PRESsure:MODule:FILTer <ModuleID>,<VALUE>", SetFilter),
                new SCPICommand("PRESsure:MODUle:VALUes?", GetModulePressureValues) //CC可用
                );
        }

        /// <summary>
        /// 获取压力单位列表
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>压力单位列表</returns>
        private static CommandResponse GetPressureUnitList(CommandRequest request)
        {
            // The units come from the currently selected range, so the list can differ when the
            // range changes.
            NngUnits finalMeasurementUnit = ModuleAPI.GetCurrentRangeUnits();
            StringBuilder builder = new StringBuilder();
            string result = string.Empty;
            foreach (NngUnit unit in finalMeasurementUnit.Units)
            {
                int customUnit = unit.IsCustomized ? 1 : 0;
                int enableSetting = unit.Enable ? 1 : 0;
                // Each unit is written as "name&enabled&customized", with 1 or 0 flags and a comma
                // after every entry. For example, an enabled standard unit U1 and a disabled
                // custom unit U2 give "U1&1&0,U2&0&1,".
                builder.Append($"{unit.CommunicationName}&{enableSetting}&{customUnit},");
            }
            // Removes the trailing comma. An empty unit list returns an empty string, not an
            // error.
            if (builder.Length != 0)
                result = builder.ToString().TrimEnd(',');
            return new CommandResponse(result);
        }

        /// <summary>
        /// 获取压力模块值
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>压力压力模块值</returns>
        private static CommandResponse GetModulePressureValues(CommandRequest request)
        {
            // Any exception while reading live data, looking up units or converting values
            // produces EXECUTION_ERROR.
            try
            {
                var liveData = ControllerAPI.GetNngLiveData();
                // A missing snapshot or missing real-time block cannot be formatted, so an error
                // is returned at once.
                if (liveData?.RealTimeInfo == null)
                {
                    return new(ExecutionError.EXECUTION_ERROR);
                }

                // All module readings are converted to this currently selected unit before they
                // are sent.
                var currentUnit = Units.GetUnitById(liveData.UnitID) as PressureUnit;
                // The ".a" suffix marks absolute pressure in a mass-type unit; gauge readings and
                // other unit types get the plain name. This string labels the controller fields
                // (Pctl/Pin or S1/S2), which are not converted.
                string currentUnitString = liveData.PType == PressureType.Absolute && currentUnit!.PUnitType == PressureUnitType.Mass
                    ? $"{currentUnit.CommunicationName}.a"
                    : currentUnit.CommunicationName;

                StringBuilder sb = new StringBuilder();

                // 策略: 查找到的模块信息是启用的则返回数值+单位+压力类型，否则返回空字符串
                var pValue = liveData.RealTimeInfo;

                // Both layouts send '&'-separated "value,unit" fields. The host board sends seven
                // fields: low module, high module, Pctl, Pin, accumulator, barometer and external
                // module. Other boards send six fields, with S1 and S2 and no accumulator.
                if (liveData.BoardType == ControllerBoardType.IndoborHostBoard)
                {
                    // PMStatus is a bit mask of present modules: 2 is the low internal module, 1
                    // the high internal module, 4 the barometer and 8 the external module. For
                    // example, PMStatus 5 (1|4) fills the high-module and barometer fields and
                    // leaves the other two as bare ",".
                    if ((liveData.PMStatus & 2) == 2)
                    {
                        var unitBefore = Units.GetUnitById(pValue.IPML_UnitId) as PressureUnit;
                        var pTypeBefore = pValue.IPML_PType;
                        // Converts from the module's own unit to the current unit, and the result
                        // is rounded to 6 decimal places below.
                        var result = ServiceAPI.UnitConvert(pValue.IPML_PValue, unitBefore!, currentUnit);

                        // The suffix uses the module's own pressure type, not the live PType, so
                        // an absolute module reading can show ".a" while the controller fields do
                        // not.
                        string currentUnitIPML = pTypeBefore == PressureType.Absolute && currentUnit.PUnitType == PressureUnitType.Mass
                            ? $"{currentUnit.CommunicationName}.a"
                            : currentUnit.CommunicationName;
                        sb.Append($"{Math.Round(result, 6)},{currentUnitIPML}").Append('&');
                    }
                    else
                    {
                        // A bare "," keeps the field count and positions fixed, so the remote side
                        // can split on '&' by index.
                        sb.Append(",").Append('&');
                    }

                    if ((liveData.PMStatus & 1) == 1)
                    {
                        var unitBefore = Units.GetUnitById(pValue.IPMH_UnitId) as PressureUnit;
                        var pTypeBefore = pValue.IPMH_PType;
                        var result = ServiceAPI.UnitConvert(pValue.IPMH_PValue, unitBefore!, currentUnit);

                        string currentUnitIPMH = pTypeBefore == PressureType.Absolute && currentUnit.PUnitType == PressureUnitType.Mass
                            ? $"{currentUnit.CommunicationName}.a"
                            : currentUnit.CommunicationName;
                        sb.Append($"{Math.Round(result, 6)},{currentUnitIPMH}").Append('&');
                    }
                    else
                    {
                        sb.Append(",").Append('&');
                    }

                    // Pctl and Pin are sent as stored, with no unit conversion or rounding, and
                    // are labelled with the current unit string.
                    sb.Append($"{pValue.Pctl},{currentUnitString}").Append('&');
                    sb.Append($"{pValue.Pin},{currentUnitString}").Append('&');

                    // The accumulator value is held in MPa and converted to the current unit. It
                    // is not rounded and never gets the ".a" suffix.
                    sb.Append($"{ServiceAPI.UnitConvert(pValue.Accumulator_MPa, PressureUnit.MPa, currentUnit)},{currentUnit.CommunicationName}").Append('&');

                    if ((liveData.PMStatus & 4) == 4)
                    {
                        var unitBefore = Units.GetUnitById(pValue.Baro_UnitId) as PressureUnit;
                        var pTypeBefore = pValue.Baro_PType;
                        var result = ServiceAPI.UnitConvert(pValue.Baro_PValue, unitBefore!, currentUnit);

                        string currentUnitBARO = pTypeBefore == PressureType.Absolute && currentUnit.PUnitType == PressureUnitType.Mass
                            ? $"{currentUnit.CommunicationName}.a"
                            : currentUnit.CommunicationName;
                        sb.Append($"{Math.Round(result, 6)},{currentUnitBARO}").Append('&');
                    }
                    else
                    {
                        sb.Append(",").Append('&');
                    }

                    if ((liveData.PMStatus & 8) == 8)
                    {
                        var unitBefore = Units.GetUnitById(pValue.ExtPM_UnitId) as PressureUnit;
                        var pTypeBefore = pValue.ExtPM_Ptype;
                        var result = ServiceAPI.UnitConvert(pValue.ExtPM_PValue, unitBefore!, currentUnit);

                        string currentUnitEXTPM = pTypeBefore == PressureType.Absolute && currentUnit.PUnitType == PressureUnitType.Mass
                            ? $"{currentUnit.CommunicationName}.a"
                            : currentUnit.CommunicationName;
                        // The external module is the last field, so it has no trailing '&'.
                        sb.Append($"{Math.Round(result, 6)},{currentUnitEXTPM}");
                    }
                    else
                    {
                        sb.Append(",");
                    }
                }
                else
                {
                    // This branch mirrors the host-board one, with the same bit tests and
                    // conversions. It sends S1 and S2 in place of Pctl and Pin and has no
                    // accumulator field, giving six fields.
                    if ((liveData.PMStatus & 2) == 2)
                    {
                        var unitBefore = Units.GetUnitById(pValue.IPML_UnitId) as PressureUnit;
                        var pTypeBefore = pValue.IPML_PType;
                        var result = ServiceAPI.UnitConvert(pValue.IPML_PValue, unitBefore!, currentUnit);

                        string currentUnitIPML = pTypeBefore == PressureType.Absolute && currentUnit.PUnitType == PressureUnitType.Mass
                            ? $"{currentUnit.CommunicationName}.a"
                            : currentUnit.CommunicationName;
                        sb.Append($"{Math.Round(result, 6)},{currentUnitIPML}").Append('&');
                    }
                    else
                    {
                        sb.Append(",").Append('&');
                    }

                    if ((liveData.PMStatus & 1) == 1)
                    {
                        var unitBefore = Units.GetUnitById(pValue.IPMH_UnitId) as PressureUnit;
                        var pTypeBefore = pValue.IPMH_PType;
                        var result = ServiceAPI.UnitConvert(pValue.IPMH_PValue, unitBefore!, currentUnit);

                        string currentUnitIPMH = pTypeBefore == PressureType.Absolute && currentUnit.PUnitType == PressureUnitType.Mass
                            ? $"{currentUnit.CommunicationName}.a"
                            : currentUnit.CommunicationName;
                        sb.Append($"{Math.Round(result, 6)},{currentUnitIPMH}").Append('&');
                    }
                    else
                    {
                        sb.Append(",").Append('&');
                    }

                    // S1 and S2 are sent unconverted and unrounded, labelled with the live unit
                    // string and its ".a" rule.
                    sb.Append($"{pValue.S1},{currentUnitString}").Append('&');
                    sb.Append($"{pValue.S2},{currentUnitString}").Append('&');
                    
                    if ((liveData.PMStatus & 4) == 4)
                    {
                        var unitBefore = Units.GetUnitById(pValue.Baro_UnitId) as PressureUnit;
                        var pTypeBefore = pValue.Baro_PType;
                        var result = ServiceAPI.UnitConvert(pValue.Baro_PValue, unitBefore!, currentUnit);

                        string currentUnitBARO = pTypeBefore == PressureType.Absolute && currentUnit.PUnitType == PressureUnitType.Mass
                            ? $"{currentUnit.CommunicationName}.a"
                            : currentUnit.CommunicationName;
                        sb.Append($"{Math.Round(result, 6)},{currentUnitBARO}").Append('&');
                    }
                    else
                    {
                        sb.Append(",").Append('&');
                    }

                    if ((liveData.PMStatus & 8) == 8)
                    {
                        var unitBefore = Units.GetUnitById(pValue.ExtPM_UnitId) as PressureUnit;
                        var pTypeBefore = pValue.ExtPM_Ptype;
                        var result = ServiceAPI.UnitConvert(pValue.ExtPM_PValue, unitBefore!, currentUnit);

                        string currentUnitEXTPM = pTypeBefore == PressureType.Absolute && currentUnit.PUnitType == PressureUnitType.Mass
                            ? $"{currentUnit.CommunicationName}.a"
                            : currentUnit.CommunicationName;
                        // The last field again has no trailing '&', so an all-absent reply ends
                        // with a single ",".
                        sb.Append($"{Math.Round(result, 6)},{currentUnitEXTPM}");
                    }
                    else
                    {
                        sb.Append(",");
                    }
                }

                // Six or seven fields are returned depending on board type, even when every module
                // is absent.
                return new CommandResponse(sb.ToString());
            }
            catch (Exception)
            {
                return new CommandResponse(ExecutionError.EXECUTION_ERROR);
            }
        }

        /// <summary>
        /// 设置滤波设置
        /// </summary>
        /// <param name="request">请求参数 PRESsure:MODule:FILTer &lt;ModuleID&gt;,&lt;ON&gt;,&lt;TYPE&gt;,&lt;VALUE&gt; </param>
        /// <returns>设置结果</returns>
        private static CommandResponse SetFilter(CommandRequest request)
        {
            // Exactly four parameters are required: module ID, on flag, filter type and value. Any
            // other count gives INVALID_CHARACTER.
            var receiveParams = request.ParameterInfo.Params;
            if (receiveParams.Length == 4)
            {
                // 1. 存在 <ModuleID> 参数数据通道
                // 判断ModuleID是否存在
                if (!CheckModuleIdParam(receiveParams, out int indexModule, out var error))
                {
                    // The module ID check supplies its own error, which is passed back unchanged.
                    return new CommandResponse(error);
                }

                //2.判断参数是否符合指令要求
                if ((receiveParams[1].Equals("0") || receiveParams[1].Equals("1"))
                    && (receiveParams[2].Equals("0") || receiveParams[2].Equals("1")))
                {
                    // A null module from the index lookup falls through to INVALID_CHARACTER at
                    // the end.
                    var moduleInstance = ModuleAPI.GetModuleInfoByIndex(indexModule);
                    if (moduleInstance != null)
                    {
                        // The current factor and time are read first so that the setting not being
                        // changed is passed back to SetRangeFilter with its existing value.
                        var mFactor = moduleInstance.MeasureSetupInfo.Filter.FirstOrderFilterFactor;
                        var mTime = moduleInstance.MeasureSetupInfo.Filter.FilterTime;

                        // The on flag is "1" for enabled and "0" for disabled; other text was
                        // already rejected above.
                        bool on = receiveParams[1].Equals("0") ? false : true;
                        // Type "0" selects the first-order factor, parsed as a double. Type "1"
                        // selects the filter time, parsed as an int.
                        NngFilterType filterType = receiveParams[2].Equals("0") ? NngFilterType.Factor : NngFilterType.Time;
                        // Text that does not parse gives InvalidParameter. The value is not
                        // range-checked here.
                        if (filterType == NngFilterType.Factor ? !double.TryParse(receiveParams[3], out mFactor) : !int.TryParse(receiveParams[3], out mTime))
                            return new CommandResponse(ExecutionError.InvalidParameter);

                        // The filter is applied to the range ID stored in the module's filter
                        // settings. A false result gives EXECUTION_ERROR.
                        if (ModuleAPI.SetRangeFilter(
                            moduleInstance.MeasureSetupInfo.Filter.RangeId,
                            on,
                            filterType,
                            mFactor,
                            mTime))
                        {
                            return CommandResponse.Success;
                        }
                        else
                        {
                            return new CommandResponse(ExecutionError.EXECUTION_ERROR);
                        }
                    }
                }
            }

            // A wrong parameter count, an on or type flag other than "0"/"1", or an unknown module
            // all end here.
            return new CommandResponse(CommandError.INVALID_CHARACTER);
        }
    }
}
