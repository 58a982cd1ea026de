/*
 * Implements handlers for remote SCPI-style commands. Each static method takes a CommandRequest,
 * reads its positional string parameters, calls SystemAPI, ControllerAPI, RemoteAPI, BLEServer or
 * the cloud link profile, and returns a CommandResponse that holds either reply text or an error
 * code. Getters format replies as comma-separated text, bit masks, hex or Base64. For the config
 * mask, app list and FeRAM commands, the matching setters accept the same layout. The handlers
 * keep no state of their own; shared values live in the static objects they touch, such as
 * BLEServer.BroadFlag and LinkToServer.LinkProfile.
 */
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.Communication.BLE;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.Platform;
using System.Buffers.Text;
using System.Drawing.Printing;
using System.Linq;
using System.Text;
using Obdalio.Protocols.Scpi;
using static IXVOTRA.Remote.CommonMethod;
using Console = System.Console;

namespace IXVOTRA.Remote.Commands
{
    using Obdalio.Core;
    using Obdalio.Log;
    using Obdalio.OS;
    using IXVOTRA.NngComm.BusinessModel.Module;
    using IXVOTRA.NngComm.BusinessModel.SysData;
    using static IXVOTRA.Remote.CommonMethod;
    internal static partial class SCPICommonCommand
    {
        /// <summary>
        /// Reports whether one named feature is available, as "1" or "0". Only the first parameter
        /// is read, and it is matched without regard to case. The first three keys read flags from
        /// the Const850 config. The APP keys check whether the app list contains that app. An
        /// unknown key yields UndefinedHeader, and a request with no parameters yields
        /// MissingParameter.
        /// </summary>
        static CommandResponse GetFeatrueConfig(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length != 0)
            {
                bool flag = false;
                string key = request.ParameterInfo.Params[0];
                // Both sources are fetched before the key is examined, so each valid query makes
                // both calls even though only one result is used.
                var config = SystemAPI.GetConst850Config();
                var apps = SystemAPI.GetAppList();
                if (key.Equals("ExtInterface", StringComparison.CurrentCultureIgnoreCase))
                    flag = config.IsExpansionInterfaceEnabled;
                else if (key.Equals("ExtModule", StringComparison.CurrentCultureIgnoreCase))
                    flag = config.IsExternalPMEnabled;
                else if (key.Equals("EM", StringComparison.CurrentCultureIgnoreCase))
                    flag = config.IsCC30Enabled;
                else if (key.Equals("APPUnitConvert", StringComparison.CurrentCultureIgnoreCase))
                    flag = apps.Contains(AppName.UnitConvert);
                else if (key.Equals("APPPresSwitch", StringComparison.CurrentCultureIgnoreCase))
                    flag = apps.Contains(AppName.PressureSwitch);
                else if (key.Equals("APPPresLeak", StringComparison.CurrentCultureIgnoreCase))
                    flag = apps.Contains(AppName.PressureLeak);
                else if (key.Equals("APPAutoStep", StringComparison.CurrentCultureIgnoreCase))
                    flag = apps.Contains(AppName.AutoStep);
                else if (key.Equals("APPErrorCal", StringComparison.CurrentCultureIgnoreCase))
                    flag = apps.Contains(AppName.ErrorCalibration);
                else if (key.Equals("APPProgram", StringComparison.CurrentCultureIgnoreCase))
                    flag = apps.Contains(AppName.Program);
                else if (key.Equals("APPPresFineTune", StringComparison.CurrentCultureIgnoreCase))
                    flag = apps.Contains(AppName.PressFineTune);
                else
                {
                    return new CommandResponse(CommandError.UndefinedHeader);
                }
                return new CommandResponse(flag ? "1" : "0");
            }
            else
            {
                return new CommandResponse(CommandError.MissingParameter);
            }
        }
        /// <summary>
        /// Takes three parameters: a bit mask byte, then the low and high range limits. Bits 0 to 3
        /// map in order to expansion interface, external module, EM and high-precision PM. Example:
        /// "5,0,100" gives mask 0x05, which enables the expansion interface and EM and disables the
        /// other two. Any parse failure, fewer than three parameters, or a false result from
        /// SystemAPI all produce UndefinedHeader.
        /// </summary>
        static CommandResponse SetConst850Config(CommandRequest request)
        {
            bool flag = false;
            byte mask;
            double min, max;//高精度压力的量程 Pa，单位估计历史遗留问题
            // The && chain stops at the first failed parse, so SystemAPI is called only when all
            // three values parsed.
            if (request.ParameterInfo.Params.Length > 2
                && byte.TryParse(request.ParameterInfo.Params[0], out mask)
                && double.TryParse(request.ParameterInfo.Params[1], out min)
                && double.TryParse(request.ParameterInfo.Params[2], out max))
            {
                bool expensionI = (mask & 0x01) == 0x01;
                bool extModule = (mask & 0x02) == 0x02;
                bool em = (mask & 0x04) == 0x04;
                bool highPrecisionPM = (mask & 0x08) == 0x08;
                flag = SystemAPI.SetConst850Config(expensionI, extModule, em, highPrecisionPM, min, max);
            }
            return flag ? CommandResponse.Success : new CommandResponse(CommandError.UndefinedHeader);
        }

        /// <summary>
        /// Builds the same bit mask that SetConst850Config decodes, so the reply can be sent back
        /// as a set command. Example: expansion interface and high-precision PM enabled give
        /// 0x01|0x08 = 9. The reply is then "9,low,high", using the config's allowed precision
        /// limits.
        /// </summary>
        static CommandResponse GetConst850Config(CommandRequest request)
        {
            var config = SystemAPI.GetConst850Config();
            byte mask = 0;
            if (config.IsExpansionInterfaceEnabled)
            {
                mask |= 0x01;
            }
            if (config.IsExternalPMEnabled)
            {
                mask |= 0x02;
            }
            if (config.IsCC30Enabled)
            {
                mask |= 0x04;
            }
            if (config.IsHighPrecisionPMEnabled)
            {
                mask |= 0x08;
            }
            return new CommandResponse($"{mask.ToString()},{config.AllowedPrecisionLowLimit},{config.AllowedPrecisionHighLimit}");
        }
        /// <summary>
        /// Accepts only 0 or 1 and stores it in BLEServer.BroadFlag, which GetLinkBLEVerify reads
        /// back. A value of 2 or more, a non-numeric value, or a missing parameter returns
        /// UndefinedHeader.
        /// </summary>
        static CommandResponse SetLinkBLEVerify(CommandRequest request)
        {
            var param = request.ParameterInfo.Params;
            byte status;
            if (param.Length > 0 && byte.TryParse(param[0], out status))
            {
                if (status >= 0 && status <= 1)
                {
                    BLEServer.BroadFlag = status;
                    return CommandResponse.Success;
                }
            }
            return new CommandResponse(CommandError.UndefinedHeader);
        }

        static CommandResponse GetLinkBLEVerify(CommandRequest request)
        {
            return new CommandResponse(BLEServer.BroadFlag.ToString());
        }

        /// <summary>
        /// Acknowledges the handshake with Success and does nothing else.
        /// </summary>
        static CommandResponse BleHandShakeConfirm(CommandRequest request)
        {
            return CommandResponse.Success;
        }

        /// <summary>
        /// The first parameter must be 0 or 1. With 1, up to two further parameters are joined with
        /// a comma and passed to the verification code window. For example, "1,AB,CD" opens the
        /// window with "AB,CD". With 0, the window is shut down and any extra parameters are
        /// ignored.
        /// </summary>
        static CommandResponse BindVerifyRequest(CommandRequest request)
        {
            var param = request.ParameterInfo.Params;
            int status;
            if (param.Length > 0 && int.TryParse(param[0], out status))
            {
                if (status >= 0 && status <= 1)
                {
                    var param2 = new StringBuilder();
                    if (param.Length > 1) param2.Append(param[1]);
                    if (param.Length > 2)
                    {
                        param2.Append(",");
                        param2.Append(param[2]);
                    }

                    if (status == 1)
                    {
                        SystemAPI.OpenVerificationCodeWindow(param2.ToString());
                    }
                    else if(status == 0)
                    {
                        SystemAPI.ShutdownVerificationCodeWindow();
                    }
                    return CommandResponse.Success;
                }
            }
            return new CommandResponse(CommandError.UndefinedHeader);
        }

        /// <summary>
        /// Maps the profile's company name to a platform code by case-insensitive substring match:
        /// the status-0 name gives "0" and the status-1 name gives "1". Any other name is
        /// overwritten with the status-0 name, and "0" is reported. That overwrite changes only the
        /// company name, not the server address or port.
        /// </summary>
        static CommandResponse GetLinkPlatform(CommandRequest request)
        {
            var result = "0";
            var compName = IXVOTRA.CloudClient.LinkToServer.LinkProfile.CompanyName;
            // This match is checked first, so a name containing both substrings reports "0".
            if (compName.Contains("telveria", StringComparison.CurrentCultureIgnoreCase))
                result = "0";
            else if (compName.Contains("const", StringComparison.CurrentCultureIgnoreCase))
                result = "1";
            else
            {
                IXVOTRA.CloudClient.LinkToServer.LinkProfile.CompanyName = "telveria";
            }
            return new CommandResponse(result);
        }

        /// <summary>
        /// Selects the platform with 0 or 1. The choice sets the company name, the matching server
        /// address constant and the shared link port together, so these three profile fields stay
        /// consistent. Values outside 0 to 1 return UndefinedHeader without changing anything.
        /// </summary>
        static CommandResponse SetLinkPlatform(CommandRequest request)
        {
            var param = request.ParameterInfo.Params;
            int status;
            if (param.Length > 0 && int.TryParse(param[0], out status))
            {
                if (status >= 0 && status <= 1)
                {
                    IXVOTRA.CloudClient.LinkToServer.LinkProfile.CompanyName = status == 0 ? "telveria" : "const";
                    IXVOTRA.CloudClient.LinkToServer.LinkProfile.ServerIP = status == 0 ? TelveriaLinkAddr : ConstLinkAddr;
                    IXVOTRA.CloudClient.LinkToServer.LinkProfile.ServerPort = LinkPort;
                    return CommandResponse.Success;
                }
            }
            return new CommandResponse(CommandError.UndefinedHeader);
        }

        /// <summary>
        /// Replies with the server address and port as "address,port", the same order that
        /// SetLinkServerURL reads.
        /// </summary>
        static CommandResponse GetLinkServerURL(CommandRequest request)
        {
            var url = IXVOTRA.CloudClient.LinkToServer.LinkProfile.ServerIP;
            var port = IXVOTRA.CloudClient.LinkToServer.LinkProfile.ServerPort.ToString();
            return new CommandResponse(url + "," + port);
        }

        /// <summary>
        /// The first parameter replaces the server address as given, with no format check. An
        /// optional second parameter replaces the port. With only one parameter, the existing port
        /// is kept.
        /// </summary>
        static CommandResponse SetLinkServerURL(CommandRequest request)
        {
            var param = request.ParameterInfo.Params;
            if (param.Length > 0)
            {
                var ip = param[0];
                IXVOTRA.CloudClient.LinkToServer.LinkProfile.ServerIP = ip;
                if (param.Length > 1)
                {
                    var port = param[1];
                    IXVOTRA.CloudClient.LinkToServer.LinkProfile.ServerPort = int.Parse(port);
                }
                return CommandResponse.Success;
            }
            return new CommandResponse(CommandError.UndefinedHeader);
        }

        /// <summary>
        /// Both OTA URL commands answer InvalidSuffix for every request.
        /// </summary>
        static CommandResponse GetLinkOTAServerURL(CommandRequest request)
        {
            return new CommandResponse(CommandError.InvalidSuffix);
        }

        static CommandResponse SetLinkOTAServerURL(CommandRequest request)
        {
            return new CommandResponse(CommandError.InvalidSuffix);
        }

        /// <summary>
        /// Only the connected state maps to "1"; every other connection state reports "0".
        /// </summary>
        static CommandResponse GetControllerBoardConnectionState(CommandRequest request)
        {
            //返回当前 TCP 连接状态
            BoardConnectionStatus status = ControllerAPI.GetControllerBoardConnectionState();
            return new CommandResponse(status == BoardConnectionStatus.已连接 ? "1" : "0");
        }

        /// <summary>
        /// Lists the enabled apps as their numeric enum values. Each value is prefixed with a
        /// comma, and the leading comma is removed afterwards. Example: apps 1 and 3 build ",1,3",
        /// which becomes "1,3". An empty list gives an empty reply.
        /// </summary>
        static CommandResponse GetAppList(CommandRequest request)
        {
            var apps = SystemAPI.GetAppList();
            StringBuilder log = new StringBuilder();
            foreach (var item in apps)
            {
                log.Append(",").Append((int)item);
            }
            if (log.Length > 0)
            {
#pragma warning disable IDE0057, CS0219 // 使用范围运算符
                log.Remove(0, 1);
#pragma warning restore IDE0057, CS0219 // 使用范围运算符
            }  
            return new CommandResponse(log.ToString());
        }
        /// <summary>
        /// Replaces the whole app list with the parameters given. Enum.TryParse accepts either
        /// member names or numbers, and IsDefined rejects numbers that name no member. One bad
        /// entry returns InvalidParameter before SetAppList is called, so a partial list is never
        /// applied. A null request or missing parameters pass an empty list.
        /// </summary>
        static CommandResponse SetAppList(CommandRequest request)
        {
            var param = request?.ParameterInfo?.Params;
            List<AppName> appList = new List<AppName>();
            foreach (var item in param ?? new string[0])
            {
                if (Enum.TryParse<AppName>(item, out var appName) && Enum.IsDefined<AppName>(appName))
                {
                    appList.Add(appName);
                }
                else
                {
                    return new CommandResponse(ExecutionError.InvalidParameter);
                }
            }
            return SystemAPI.SetAppList(appList) ? CommandResponse.Success : new CommandResponse(ExecutionError.CommandFailed);
        }

        /// <summary>
        /// An empty or null version is reported as "?" rather than as an error.
        /// </summary>
        static CommandResponse GetSystemSoftwareVersion(CommandRequest request)
        {
            var version = SystemAPI.GetSystemSoftwareVersion();
            return new CommandResponse(string.IsNullOrEmpty(version) ? "?" : version);
        }
        /// <summary>
        /// A null serial number means it could not be read and becomes CommandFailed. An empty
        /// string is still returned as a normal reply. GetSSDModel follows the same rule.
        /// </summary>
        static CommandResponse GetSSDSerialNumber(CommandRequest request)
        {
            var sn = SystemAPI.GetSSDSN();
            if (sn != null)
                return new CommandResponse(sn);
            return new CommandResponse(ExecutionError.CommandFailed);
        }

        static CommandResponse GetSSDModel(CommandRequest request)
        {
            var model = SystemAPI.GetSSDModel();
            if (model != null)
                return new CommandResponse(model);
            return new CommandResponse(ExecutionError.CommandFailed);
        }
        /// <summary>
        /// 1 辅助抽液状态 2 放空状态
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        static CommandResponse GetAuxiliaryLiquidSuctionResut(CommandRequest request)
        {
            // The reply is "mode,progress". Outside the Exhaust status it is always "0,0". Inside
            // Exhaust, progress below 100 gives mode 1, and 100 or more gives mode 2. For example,
            // progress 40 replies "1,40".
            var data = ControllerAPI.GetNngLiveData();
            //当前状态，0：未进行辅助工序操作；1：进行辅助工序操作中；2、辅助工序操作成功，
            int mode = 0;
            //辅助工序状态时为辅助工序进度，放空时为0
            int result = 0;
            if (data.ControlStatus == ControllerRunningStatus.Exhaust)
            {
                result = data.ControlExecutinngProgress;
                if (result >= 100)
                {
                    //操作成功
                    mode = 2;
                }
                else
                {
                    //进行中
                    mode = 1;
                }
            }
            return new CommandResponse($"{mode},{result}");
        }
        /// <summary>
        /// 0 放空 1 辅助抽液
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        static CommandResponse AuxiliaryLiquidSuction(CommandRequest request)
        {
            // Parameter "1" starts auxiliary liquid suction through SystemAPI, and "0" vents
            // through ControllerAPI. Only these exact strings are accepted. Anything else,
            // including " 1", returns InvalidParameter, and a false result from either call
            // returns CommandFailed.
            if (request.ParameterInfo.Params.Length >= 1)
            {
                var operate = request.ParameterInfo.Params[0];
                bool flag = false;
                if (operate == "1")
                {
                    flag = SystemAPI.AuxiliaryLiquidSuction();
                }
                else if(operate == "0")
                {
                    flag = ControllerAPI.SetVent();
                }
                else
                {
                    return new CommandResponse(ExecutionError.InvalidParameter);
                }
                return flag ? CommandResponse.Success : new CommandResponse(ExecutionError.CommandFailed);
            }
            else
            {
                return new CommandResponse(ExecutionError.InvalidParameter);
            }
        }
        /// <summary>
        /// Parameters are format (HEX or B64, any case), board id, start address and length. The
        /// last three must fit byte, UInt16 and UInt16. Example: reading bytes 0x0A and 0xFF
        /// replies "0A FF" in HEX or "Cv8=" in B64. A parse failure, fewer than four parameters, or
        /// null data from the controller all give CommandFailed. An unknown format gives
        /// UndefinedHeader.
        /// </summary>
        static CommandResponse GetFeRAMData(CommandRequest request)
        {
            var param = request.ParameterInfo.Params;
            if (param.Length > 3)
            {
                bool isB64 = false;
                //Hex||B64
                if (param[0].Equals("B64", StringComparison.CurrentCultureIgnoreCase))
                    isB64 = true;
                else if (param[0].Equals("HEX", StringComparison.CurrentCultureIgnoreCase))
                    isB64 = false;
                else
                    return new CommandResponse(CommandError.UndefinedHeader);
                byte boardId;
                if (byte.TryParse(param[1], out boardId) && UInt16.TryParse(param[2], out var address) && UInt16.TryParse(param[3], out var len))
                {
                    var data = ControllerAPI.GetControllerFeRamData(boardId, address, len);
                    if (data != null)
                    {
                        var sb = new StringBuilder();
                        // The hex string is built even when Base64 is chosen. Only the selected
                        // form is returned, with the trailing space trimmed.
                        for (int i = 0; i < data.Length; i++)
                        {
                            sb.Append($"{data[i]:X2} ");
                        }
                        var result = isB64 ? Convert.ToBase64String(data) : sb.ToString().Trim();
                        return new CommandResponse(result);
                    }
                }
            }
            return new CommandResponse(ExecutionError.CommandFailed);
        }

        /// <summary>
        /// Writes raw bytes to a board's FeRAM, using the same format, board and address parameters
        /// as GetFeRAMData. The fourth parameter is the data itself, so no length is needed. Spaces
        /// are removed before hex decoding, which lets the space-separated output of GetFeRAMData
        /// be written back as is.
        /// </summary>
        static CommandResponse SetFeRamData(CommandRequest request)
        {
            var param = request.ParameterInfo.Params;
            if (param.Length > 3)
            {
                bool isB64 = false;
                //Hex||B64
                if (param[0].Equals("B64", StringComparison.CurrentCultureIgnoreCase))
                    isB64 = true;
                else if (param[0].Equals("HEX", StringComparison.CurrentCultureIgnoreCase))
                    isB64 = false;
                else
                    return new CommandResponse(CommandError.UndefinedHeader);
                byte boardId;
                if (byte.TryParse(param[1], out boardId) && UInt16.TryParse(param[2], out var address))
                {
                    byte[]? data = null;
                    // Decoding happens outside any try block, so malformed Base64 or hex is not
                    // converted into an error response here.
                    if (isB64)
                        data = Convert.FromBase64String(param[3]);
                    else
                        data = Convert.FromHexString(param[3].Replace(" ", ""));
                    return ControllerAPI.SetControllerFeRamData(boardId, address, data) ? CommandResponse.Success : new CommandResponse(ExecutionError.CommandFailed);
                }
            }
            return new CommandResponse(ExecutionError.CommandFailed);
        }

        /// <summary>
        /// Replies "lower,upper,unit". If the manufacturer settings are null, the null-conditional
        /// operators leave all three fields empty and the reply is ",,". The setter takes its two
        /// limits in the opposite order.
        /// </summary>
        static CommandResponse GetSystemControlRange(CommandRequest request)
        {
            var data = ControllerAPI.GetParameterSetting();
            if (data == null)
            {
                return new CommandResponse(ExecutionError.CommandFailed);
            }
            string result = $"{data.MftParameterSetting?.SystemControlPressureRange.ControlPressureLower},{data.MftParameterSetting?.SystemControlPressureRange.ControlPressureUpper},{data.MftParameterSetting?.SystemControlPressureRange.ControlPressureUnitText}";
            return new CommandResponse(result);
        }

        /// <summary>
        /// Takes upper limit, lower limit, unit name and an optional pressure type, in that order,
        /// so three or four parameters. The lower limit must be strictly below the upper one; equal
        /// values are rejected. The unit must both resolve by name and appear in the system's
        /// pressure unit list. Pressure type defaults to Gauge.
        /// </summary>
        static CommandResponse SetSystemControlRange(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length > 4 || request.ParameterInfo.Params.Length < 3)
            {
                return new CommandResponse(ExecutionError.CommandFailed);
            }
            if (!double.TryParse(request.ParameterInfo.Params[0], out var max) || !double.TryParse(request.ParameterInfo.Params[1], out var min) || min >= max)
            {
                return new CommandResponse(ExecutionError.InvalidParameter);
            }
            Unit? unit = Units.GetUnitByName(request.ParameterInfo.Params[2]);
            if (unit == null)
            {
                return new CommandResponse(ExecutionError.CommandFailed);
            }
            NngUnit? u = SystemAPI.GetAllPressureUnits()?.Units?.FirstOrDefault(o => o.Id == unit.Id);
            if (u == null)
            {
                return new CommandResponse(ExecutionError.InvalidParameter);
            }
            PressureType type = PressureType.Gauge;
            if (request.ParameterInfo.Params.Length >= 4)
            {
                // Enum.IsDefined rejects numeric strings that parse but name no PressureType
                // member.
                if (Enum.TryParse(request.ParameterInfo.Params[3], out PressureType t) && Enum.IsDefined(t))
                {
                    type = t;
                }
                else
                {
                    return new CommandResponse(ExecutionError.InvalidParameter);
                }
            }
            return ControllerAPI.SetSystemControlPressureRange(max, min, unit.Id, type) ? CommandResponse.Success : new CommandResponse(ExecutionError.CommandFailed);
        }

        /// <summary>
        /// Replies with the current logo name, then "&amp;", then all available logo names
        /// separated by commas. For example, current "A" with names A and B gives "A&amp;A,B".
        /// </summary>
        static CommandResponse GetLogo(CommandRequest request)
        {
            var data = ControllerAPI.GetParameterSetting()?.MftParameterSetting;
            if (data == null)
            {
                return new CommandResponse(ExecutionError.CommandFailed);
            }
            string result = data.CurrentLogoName + "&" + string.Join(",", data.LogoNames);
            return new CommandResponse(result);
        }

        /// <summary>
        /// Rejects a missing or empty name. If settings were read and the name is not among
        /// LogoNames, it returns InvalidParameter. If settings are null, the membership check
        /// yields null rather than false, so the request goes straight to SetBgLogo. Choosing the
        /// logo that is already current reports Success without calling SetBgLogo.
        /// </summary>
        static CommandResponse SetLogo(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length < 1 || string.IsNullOrEmpty(request.ParameterInfo.Params[0]))
            {
                return new CommandResponse(ExecutionError.InvalidParameter);
            }
            var data = ControllerAPI.GetParameterSetting()?.MftParameterSetting;
            string logo = request.ParameterInfo.Params[0];
            if (data?.LogoNames.Contains(logo) == false)
            {
                return new CommandResponse(ExecutionError.InvalidParameter);
            }
            bool result = false;
            if (data?.CurrentLogoName == logo)
            {
                result = true;
            }else
            {
                result = SystemAPI.SetBgLogo(logo);
            }

            
            return result ? CommandResponse.Success : new CommandResponse(ExecutionError.CommandFailed);
        }

        /// <summary>
        /// Passes the first parameter to the control board and returns its reply text. Only strings
        /// longer than two characters are forwarded, and the Substring spans the whole string, so
        /// the text is sent unchanged. A short command or a false result from the forward call
        /// returns CommandFailed.
        /// </summary>
        static CommandResponse ControllerTransparent(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length != 0)
            {
                string cmd = request.ParameterInfo.Params[0];
                if (cmd.Length > 2)
                {
                    string cmdString = cmd.Substring(0, cmd.Length);
                    string response;
                    var flag = RemoteAPI.ForwardControlBoard(cmdString, out response);
                    if (flag)
                    {
                        return new CommandResponse(response);
                    }
                }
            }
            return new CommandResponse(ExecutionError.CommandFailed);
        }

        /// <summary>
        /// Expects "moduleId:command". The text before the first colon must parse as a byte and
        /// must not be empty, because index 0 is rejected. For example, "3:MEAS?" sends "MEAS?" to
        /// module 3. Only the boolean result decides the reply; the error text from Forward is not
        /// returned. A malformed prefix gives UndefinedHeader.
        /// </summary>
        static CommandResponse ModuleTransparent(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length != 0)
            {
                string command = request.ParameterInfo.Params[0];
                int index = command.IndexOf(':');
                if (index > 0)
                {
                    if (byte.TryParse(command.Substring(0, index), out var moduleId))
                    {
                        string cmd = command.Substring(index + 1);
                        string error;
                        string response;
                        var flag = RemoteAPI.Forward(moduleId, cmd, out error, out response);
                        return flag ? new CommandResponse(response) : new CommandResponse(ExecutionError.CommandFailed);
                    }
                }
            }
            return new CommandResponse(CommandError.UndefinedHeader);
        }
        /// <summary>
        /// Builds a DeviceInfo message from the host and controller product info. The message is
        /// serialized with protobuf and returned as Base64. The component_version field holds a
        /// small JSON object of three version strings, and range holds a one-element JSON array for
        /// pressure. Only the serialization step is inside the try block, and a serialization
        /// exception is logged and reported as CommandFailed.
        /// </summary>
        static CommandResponse GetDeviceInfoProto(CommandRequest request)
        {
            var data = SystemAPI.GetProductInfo();
            if (data != null)
            {
                var host = data.Host;
                var controller = data.Controller;
                //设备组件配置信息（json 格式）。格式：
                //{“KeyName”:”Value”,……}
                string Hard_Soft_Versions = $"{{{ConvertJsonKeyValue("SystemVersion_Hardware", host!.FirmwareVersion)}," +
                    $"{ConvertJsonKeyValue("ControlBoardVersion_Hardware", controller!.HardWareVersion)}," +
                    $"{ConvertJsonKeyValue("ControlBoardVersion_Firmware", controller!.FirmwareVersion)}}}";
                var di = new ProtoData.DeviceInfo()
                {
                    main_version = host.FirmwareVersion,
                    serial_number = host.SN,
                    name = host.Name,
                    model = host.Model,
                    id = host.SN,
                    manufacturer = host.FactoryName,
                    date_of_manufacture_string = "------",
                    range = $"[{{\"Key\":\"Pressure\",\"Range\":\"{host.ControlPressureRange}\"}}]",
                    component_version = Hard_Soft_Versions,
                    product_key = host.ProductID,
                };
                try
                {
                    var proto = di.ProtobufSerialize();
                    var result = Convert.ToBase64String(proto);
                    return new CommandResponse(result);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            }
            return new CommandResponse(ExecutionError.CommandFailed);
        }

        /// <summary>
        /// Formats one JSON member as "key":"value". Example: ("A", "1") gives "A":"1". The value
        /// is inserted as given.
        /// </summary>
        static string ConvertJsonKeyValue(string key, string value)
        {
            return string.Format(@"""{0}"":""{1}""", key, value);
        }

        /// <summary>
        /// Serializes the upload live data snapshot to protobuf and returns it as Base64. A
        /// serialization exception is logged and reported as CommandFailed.
        /// </summary>
        static CommandResponse GetLiveData(CommandRequest request)
        {
            var data = GetUploadLivedata();
            try
            {
                var proto = data.ProtobufSerialize();
                var result = Convert.ToBase64String(proto);
                return new CommandResponse(result);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return new CommandResponse(ExecutionError.CommandFailed);
        }

        /// <summary>
        /// Only the key PISTON is recognized, after trimming and upper-casing, and it returns the
        /// piston position. Any other key returns a successful empty reply rather than an error.
        /// Live data is fetched before the parameter count is checked.
        /// </summary>
        static CommandResponse GetLiveDataValue(CommandRequest request)
        {
            var data = ControllerAPI.GetNngLiveData(); 
            if (request.ParameterInfo.Params.Length < 1)
            {
                return new CommandResponse(ExecutionError.InvalidParameter);
            }
            var key = request.ParameterInfo.Params[0];
            string result = string.Empty;
            if (key.Trim().ToUpper() == "PISTON")
            {
                result = data.RealTimeInfo.PistonPosition.ToString();
            }
            return new CommandResponse(result);
        }

        /// <summary>
        /// Needs exactly eleven parameters. The first three are float values for valve in, valve
        /// out and pump. The remaining eight are on/off states, each written as exactly "0" or "1";
        /// forms such as "true" or "01" are rejected. All values are checked before the controller
        /// is called, so no output changes on bad input.
        /// </summary>
        static CommandResponse SetGasBoardValve(CommandRequest request)
        {
            var param = request.ParameterInfo.Params;
            if (param.Length != 11)
            {
                return new CommandResponse(ExecutionError.InvalidParameter);
            }
            if (!float.TryParse(param[0], out var vIn)
                || !float.TryParse(param[1], out var vOut)
                || !float.TryParse(param[2], out var pump)
                ||
                (param[3] != "1" && param[3] != "0")
                || (param[4] != "1" && param[4] != "0")
                || (param[5] != "1" && param[5] != "0")
                || (param[6] != "1" && param[6] != "0")
                || (param[7] != "1" && param[7] != "0")
                || (param[8] != "1" && param[8] != "0")
                || (param[9] != "1" && param[9] != "0")
                || (param[10] != "1" && param[10] != "0")
                )
            {
                return new CommandResponse(ExecutionError.InvalidParameter);
            }
            var result = ControllerAPI.SetGasControlOutput_All(vIn, vOut, pump,
                 param[3] == "1",
                param[4] == "1",
                param[5] == "1",
                param[6] == "1",
                param[7] == "1",
                param[8] == "1",
                param[9] == "1",
                param[10] == "1"
                );
            return result ? CommandResponse.Success : new CommandResponse(ExecutionError.CommandFailed);
        }
    }
}
