/*
 * Implements SCPI command handlers for diagnostics, file and directory access on the host, drive
 * and USB-disk listing, front-door checks, authorization dates, factory reset and restart, serial
 * forwarding, and electrical-measurement calibration. Each handler takes a CommandRequest, checks
 * the count and text of ParameterInfo.Params, and then either calls SystemAPI, ControllerAPI,
 * ElectricalAPI or ServerManager or uses System.IO directly. Replies are plain strings,
 * CommandResponse.Success, or an error code. Failures inside a call or exceptions mostly map to
 * ExecutionError.SettingsConflict, while malformed arguments mostly map to
 * CommandError.InvalidCharacter or ExecutionError.CantSetParameter. InitializeElectric registers
 * its handlers on the shared s_SCPIEntity, which Initialize assigns before calling it.
 * ForwardSerial and ForwardSerialStop form a pair: the first stops the serial server and the
 * second starts it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obdalio.Protocols.Scpi;
using Obdalio.Protocols.Scpi.Command;
using IXVOTRA.NngClient;
using IXVOTRA.NngClient.API;
using IXVOTRA.Common.Enum;
using IXVOTRA.Remote.Comm;
using IXVOTRA.NngClient.Model;
using Obdalio.Log;
using System.IO.Ports;
using IXVOTRA.NngComm.BusinessModel.Electrical;
using IXVOTRA.NngComm.BusinessModel.SysData;

namespace IXVOTRA.Remote.Commands
{
    internal static partial class SCPICommonCommand
    {
        #region Diagnostic

        /// <summary>
        /// SYSTem:DIAGnostic:ITEM:OPERATion? <Item>,<Cmd>
        /// 
        /// 命令 参数
        /// 0 关闭
        /// 1 打开
        /// 2 开始/停止
        /// 3 进度
        /// 4 诊断日志
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse ProcessDiagnosticItem(CommandRequest request)
        {
            // Exactly two parameters are accepted, the item code and the command code. Any other
            // count is rejected before either one is parsed.
            if (request.ParameterInfo.Params.Length != 2)
            {
                return new CommandResponse(ExecutionError.SettingsConflict);
            }
            //判断诊断类型是否正确
            bool flag1 = byte.TryParse(request.ParameterInfo.Params[0], out var type);
            // byte.TryParse fails on non-numeric text and on values outside 0 to 255, so "abc" and
            // "300" both end here.
            if (!flag1)
            {
                return new CommandResponse(ExecutionError.SettingsConflict);
            }
            // Only the thirteen item codes listed below pass this check. Any other value that
            // parses, such as 107, takes the default branch and is rejected.
            switch (type)
            {
                case 101:
                case 102:
                case 103:
                case 104:
                case 105:
                case 106:
                case 114:
                case 115:
                case 120:
                case 121:
                case 130:
                case 150:
                case 200:
                    break;
                default:
                    return new CommandResponse(ExecutionError.SettingsConflict);
            }
            //判断命令是否正确
            bool flag2 = byte.TryParse(request.ParameterInfo.Params[1], out var cmd);
            // The command code is parsed the same way as the item code, so it also has to fit in a
            // byte before the switch below can reject unknown values.
            if (!flag2)
            {
                return new CommandResponse(ExecutionError.SettingsConflict);
            }
            // The item code is passed on only by the open (1) and log (4) commands. Close and
            // start/stop ignore it, and the progress command reads the controller's live data
            // instead.
            switch (cmd)
            {
                case 0:
                    {
                        // Closing does not depend on the item, so any whitelisted item code closes
                        // the diagnostic UI.
                        bool flag = SystemAPI.ProcessDiagnosticUIClose();
                        return flag ? CommandResponse.Success : new CommandResponse(ExecutionError.SettingsConflict);
                    }
                case 1:
                    {
                        bool flag = SystemAPI.ProcessDiagnosticUIOpen(type);
                        return flag ? CommandResponse.Success : new CommandResponse(ExecutionError.SettingsConflict);
                    }
                case 2:
                    {
                        bool flag = SystemAPI.ProcessDiagnosticUIStartOrStop();
                        return flag ? CommandResponse.Success : new CommandResponse(ExecutionError.SettingsConflict);
                    }
                case 3:
                    {
                        // Progress is reported only while the live data exists and the controller
                        // status is Diagnostic. A null live-data object and any other status both
                        // fall through to SettingsConflict.
                        LiveData liveData = ControllerAPI.GetLiveData();
                        if (liveData is not null)
                        {
                            if (liveData.ControlStatus == ControllerRunningStatus.Diagnostic)
                            {
                                //诊断返回相应的进度
                                return new CommandResponse(liveData.ControlExecutinngProgress.ToString());
                            }
                        }

                        return new CommandResponse(ExecutionError.SettingsConflict);
                    }
                case 4:
                    {
                        //诊断日志查询
                        var message = ControllerAPI.GetNngProcessDiagnosticMessages(type);
                        // The diagnostic message text is returned as it is, with no check on
                        // whether a diagnosis is running.
                        return new CommandResponse(message.DiagnosticMessage);
                    }
                default:
                    return new CommandResponse(ExecutionError.SettingsConflict);
            }
        }
        #endregion

        //基于scpi 协议的文件系统接口
        //将mpc 文件系统暴露出来，主要便于mes 以scpi 指令来与mpc 交互。替代原有的ftp 方式文件传输API
        # region ixvotra file dir operation


        /// <summary>
        /// MEMory:DELete:DIRectory <Path>
        /// 删除目录
        /// memory:delete:directory dir1/dir2
        /// memory:delete:directory mpcdat/command/dir1/dir2
        ///可以是相对路径 或绝对路径,参数0 删除空目录，参数1 删除非空目录和目录下所有内容
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse MemoryDeleteDirectory(CommandRequest request)
        {
            // Exactly two parameters are required: the path, and a mode of "0" or "1" that chooses
            // between a plain delete and a recursive delete.
            if (request.ParameterInfo.Params.Length == 2)
            {
                try
                {
                    var path = request.ParameterInfo.Params[0];
                    var param = request.ParameterInfo.Params[1];
                    // A path of two characters or fewer, such as "C:", is never acted on. It falls
                    // through to InvalidCharacter, as does a path to a directory that does not
                    // exist.
                    if (path.Length > 2)
                    {
                        if (System.IO.Directory.Exists(path))
                        {
                            // With mode "0", Directory.Delete throws an IOException when the
                            // directory is not empty. The catch below turns that into
                            // SettingsConflict.
                            if (param.Equals("0"))
                            {
                                System.IO.Directory.Delete(path);
                            }
                            else if (param.Equals("1"))
                            {
                                System.IO.Directory.Delete(path, true);
                            }

                            return CommandResponse.Success;
                        }
                    }
                }
                catch (System.Exception)
                {
                    // Exceptions thrown by the file system, such as access denied or a non-empty
                    // directory, are reported as SettingsConflict. Bad arguments are reported as
                    // InvalidCharacter instead.
                    return new CommandResponse(ExecutionError.SettingsConflict);
                }
            }

            // Reached when the parameter count is wrong, the path is too short, or the directory
            // does not exist.
            return new CommandResponse(CommandError.InvalidCharacter);
        }
        /// <summary>
        /// 删除文件
        /// MEMory:DELete:FILE <Path>
        /// 绝对路径或相对路径
        /// mem:del:file \mpcdata\mpcdat\command\test1.txt
        /// mem:del:file \test1.txt
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse MemoryDeleteFile(CommandRequest request)
        {
            // Exactly one parameter, the file path, is accepted.
            if (request.ParameterInfo.Params.Length == 1)
            {
                try
                {
                    var path = request.ParameterInfo.Params[0];
                    if (path.Length > 2)
                    {
                        // A missing file is reported as InvalidCharacter rather than as success,
                        // so the caller can tell "nothing deleted" apart from "deleted".
                        if (System.IO.File.Exists(path))
                        {
                            System.IO.File.Delete(path);
                            return CommandResponse.Success;
                        }
                    }
                }
                catch (System.Exception)
                {
                    return new CommandResponse(ExecutionError.SettingsConflict);
                }
            }

            // Reached when the parameter count is wrong, the path has two characters or fewer, or
            // the file does not exist.
            return new CommandResponse(CommandError.InvalidCharacter);

        }

        /// <summary>
        /// 读取文件数据
        /// MEMory:READ:DATA <Path>
        /// 
        /// 

        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse MemoryReadData(CommandRequest request)
        {
            // Exactly one parameter, the file path, is accepted.
            if (request.ParameterInfo.Params.Length == 1)
            {
                try
                {
                    var path = request.ParameterInfo.Params[0];
                    if (path.Length > 2)
                    {
                        // FileMode.Open throws when the file is absent, so a missing file gives
                        // SettingsConflict through the catch. The delete handlers give
                        // InvalidCharacter for a missing path instead.
                        using (var fs = System.IO.File.Open(path, System.IO.FileMode.Open))
                        {
                            // StreamReader picks the encoding from a byte-order mark and otherwise
                            // reads UTF-8. The whole file is returned as one response string.
                            using (var sr = new System.IO.StreamReader(fs))
                            {
                                var data = sr.ReadToEnd();
                                return new CommandResponse(data);
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    return new CommandResponse(ExecutionError.SettingsConflict);
                }

            }

            return new CommandResponse(CommandError.InvalidCharacter);

        }

        /// <summary>
        /// 写文件数据
        /// MEMory:WRITE:DATA <FilePath>, <Data>,<Option>
        /// </summary>
        private static CommandResponse MemoryWriteData(CommandRequest request)
        {
            // At least three parameters are required: path, data and option. Parameters beyond the
            // third are ignored.
            if (request.ParameterInfo.Params.Length > 2)
            {
                try
                {
                    var path = request.ParameterInfo.Params[0];
                    var data = request.ParameterInfo.Params[1];
                    // Path.GetDirectoryName returns null for a root path such as "C:\". That case
                    // skips all the writing and ends in InvalidCharacter.
                    var pathDir = System.IO.Path.GetDirectoryName(path);
                    if (pathDir != null)
                    {
                        // Missing parent directories are created before the option is validated,
                        // so a request with a bad option can still leave new directories behind.
                        if (!System.IO.Directory.Exists(pathDir))
                            System.IO.Directory.CreateDirectory(pathDir);

                        // This starting mode is always replaced: option "0" switches to Append and
                        // "1" to CreateNew, and any other option returns before the file is
                        // opened.
                        var fileMode = System.IO.FileMode.OpenOrCreate;

                        // Option "0" appends, creating the file if needed. Option "1" replaces the
                        // file's contents.
                        if (request.ParameterInfo.Params[2].Equals("0"))
                            fileMode = System.IO.FileMode.Append;
                        else if (request.ParameterInfo.Params[2].Equals("1")) fileMode = System.IO.FileMode.CreateNew;
                        else return new CommandResponse(CommandError.InvalidCharacter);


                        if (path.Length > 2)
                        {
                            // CreateNew throws if the file already exists, so an existing file is
                            // deleted first. The net effect of option "1" is an overwrite.
                            if (fileMode == System.IO.FileMode.CreateNew)
                                if (System.IO.File.Exists(path))
                                    System.IO.File.Delete(path);


                            // The using blocks sit inside the try. The return value is built
                            // first, then disposal flushes the writer, and an exception raised by
                            // that flush is still caught and turned into SettingsConflict.
                            using (var fs = System.IO.File.Open(path, fileMode))
                            {
                                using (var sw = new System.IO.StreamWriter(fs))
                                {
                                    // The data is written as the text of the second parameter.
                                    // StreamWriter encodes it as UTF-8 without a byte-order mark.
                                    sw.Write(data);
                                    return CommandResponse.Success;
                                }
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    return new CommandResponse(ExecutionError.SettingsConflict);
                }
            }

            return new CommandResponse(CommandError.InvalidCharacter);

        }

        /// <summary>
        /// MEMory:DIRectory:EXIST?
        /// 是否目录存在
        /// 
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse MemoryIsDirectoryExist(CommandRequest request)
        {
            // Answers "1" or "0" for a directory that exists or not. There is no try block because
            // Directory.Exists returns false, rather than throwing, for an invalid or inaccessible
            // path.
            if (request.ParameterInfo.Params.Length == 1)
            {
                var path = request.ParameterInfo.Params[0];
                if (path.Length > 2)
                {
                    var result = System.IO.Directory.Exists(path) ? "1" : "0";
                    return new CommandResponse(result);
                }
            }

            return new CommandResponse(CommandError.InvalidCharacter);
        }


        /// <summary>
        /// MEMory:FILE:EXIST?
        /// 文件是否存在
        /// 
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse MemoryIsFileExist(CommandRequest request)
        {
            // Same rules as the directory query, using File.Exists: one parameter longer than two
            // characters, and the answer "1" or "0".
            if (request.ParameterInfo.Params.Length == 1)
            {
                var path = request.ParameterInfo.Params[0];
                if (path.Length > 2)
                {
                    var result = System.IO.File.Exists(path) ? "1" : "0";
                    return new CommandResponse(result);
                }
            }

            return new CommandResponse(CommandError.InvalidCharacter);
        }

        /// <summary>
        /// 查询是否u盘设备在线
        /// MEMoory:READ:DISKL
        /// 返回 name,freesp,totalSpace;name,freesp,totalSpace
        /// 
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse MemoryReadDiskList(CommandRequest request)
        {
            // Every drive on the host is listed, but only ready Fixed or Removable drives are
            // reported. The IsReady check comes first because the size properties throw on a drive
            // that is not ready.
            var driveList = System.IO.DriveInfo.GetDrives();
            long MB = 1024L * 1024;
            var messageBuilder = new StringBuilder();
            foreach (var drive in driveList)
            {
                if (drive.IsReady && (drive.DriveType == System.IO.DriveType.Fixed || drive.DriveType == System.IO.DriveType.Removable))
                {
                    // Both operands are long, so the division truncates before formatting and "f2"
                    // always ends in ".00". For example, 5,368,709,120 bytes / 1,048,576 gives
                    // 5120, shown as "5120.00".
                    var freeSpace = (drive.AvailableFreeSpace / MB).ToString("f2");
                    var totalSpace = (drive.TotalSize / MB).ToString("f2");
                    // Each entry ends in ';', for example "C:\,5120.00,10240.00;". The separator
                    // after the last entry is removed below.
                    messageBuilder.Append($"{drive.Name},{freeSpace},{totalSpace};");
                }
            }
            // Any appended entry is longer than one character, so this removes the trailing ';'.
            // With no qualifying drives the reply is an empty string.
            if (messageBuilder.Length > 1)
                messageBuilder.Remove(messageBuilder.Length - 1, 1);

            return new CommandResponse(messageBuilder.ToString());
        }

        #endregion



        #region 运维相关的接口
        //层门开关检测
        private static CommandResponse SetCheckFrontDoor(CommandRequest request) {
            var prams = request.ParameterInfo.Params;
            // Only "0" or "1" is accepted. A missing parameter or any other text gives
            // CantSetParameter.
            if (prams.Length < 1 || (prams[0] != "0" && prams[0] != "1"))
            {
                return new CommandResponse(ExecutionError.CantSetParameter);
            }
            // "1" enables the front-door check and "0" disables it.
            bool doorSafe = (prams[0]=="0"?false:true);
            var flag = SystemAPI.SetIsCheckFrontDoor(doorSafe);
            return flag?CommandResponse.Success: new CommandResponse(ExecutionError.SettingsConflict);

        }
        private static CommandResponse GetCheckFrontDoor(CommandRequest request)
        { 
            // The stored setting is reported as "1" when the check is on and "0" when it is off.
            var checkDoor = SystemAPI.GetIsCheckFrontDoor();
            var ret = checkDoor? "1" : "0";
            return new CommandResponse(ret);

        }

        /// <summary>
        /// 获取层门状态 1 打开 0 关闭
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetFrontDoorIsOpen(CommandRequest request) {

            // Reads the door state from GetNngLiveData, whereas the other live-data queries here
            // use GetLiveData.
            return new CommandResponse(ControllerAPI.GetNngLiveData().FrontDoorInfo.IsOpen?"1":"0");
        }

        /// <summary>
        /// 獲取授權時間，0為全部。接收兩個參數
        /// 密碼不正確返回AccessDenial
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetAuthoriaztion(CommandRequest request) {
            var prams = request.ParameterInfo.Params;
            // Two parameters are expected: a password, then a 1-based date index, where 0 means
            // all dates.
            if (prams.Length == 2)
            {
                var pw = prams[0];
                // The password has to be one of the entries in mfc_Pwds; any other value is
                // refused with AccessDenial before the authorization data is read.
                if (!mfc_Pwds.Contains(pw))
                    return new CommandResponse(ExecutionError.AccessDenial);
                var index = int.Parse(prams[1]);
                string result = string.Empty;
                var data = SystemAPI.ReadAuthorizationInfo();
                // Index 0 joins every authorized date as yyyy-MM-dd separated by '&'. Three dates
                // give "yyyy-MM-dd&yyyy-MM-dd&yyyy-MM-dd".
                if (index == 0)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < data.AuthorizedDates.Count; i++)
                    {
                        // The '&' is appended after every date except the last, so the result has
                        // no trailing separator.
                        var temp = i != (data.AuthorizedDates.Count - 1) ? (data.AuthorizedDates[i].ToString("yyyy-MM-dd") + "&") : (data.AuthorizedDates[i].ToString("yyyy-MM-dd"));
                        sb.Append(temp);
                    }
                    result = sb.ToString();
                }
                else if (index > 0 && index <= data.AuthorizedDates.Count)
                {
                    result = data.AuthorizedDates[index - 1].ToString("yyyy-MM-dd");
                }

                return new CommandResponse(result);
            }

            return new CommandResponse(ExecutionError.CantSetParameter);
        }


        /// <summary>
        /// 設置trf或者時間，0為全部設置
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse SetAuthoriaztion(CommandRequest request)
        {
            var prams = request.ParameterInfo.Params;
            // Three parameters are expected: password, index (0 means all), and the date text.
            if (prams.Length == 3)
            {
                try
                {
                    var pw = prams[0];
                    if (!mfc_Pwds.Contains(pw))
                        return new CommandResponse(ExecutionError.AccessDenial);
                    // This parse sits inside the try, so a non-numeric index becomes
                    // SettingsConflict.
                    var index = int.Parse(prams[1]);
                    var times = prams[2];
                    var data = SystemAPI.ReadAuthorizationInfo();
                    if (index == 0)
                    {
                        // With index 0 the '&'-separated list is matched to the stored dates by
                        // position. Blank entries, and slots past the end of the list, become
                        // DateTime.MaxValue. Extra entries beyond the stored count are ignored.
                        var datetimes = times.Split('&');
                        for (int i = 0; i < data.AuthorizedDates.Count; i++)
                        {
                            if (i < datetimes.Length && !string.IsNullOrEmpty(datetimes[i].Trim()))
                            {
                                var data_str = datetimes[i].Trim().Split('-');
                                // An entry that does not split into exactly three '-' parts leaves
                                // that stored date unchanged.
                                if (data_str.Length == 3)
                                {
                                    // The DateTime constructor throws on an impossible date such
                                    // as month 13. The catch then returns SettingsConflict before
                                    // SetAuthorizationInfo runs, so nothing is saved.
                                    var dd = new DateTime(int.Parse(data_str[0]), int.Parse(data_str[1]),
                                        int.Parse(data_str[2]));
                                    data.AuthorizedDates[i] = dd;
                                }
                            }
                            else
                                data.AuthorizedDates[i] = DateTime.MaxValue;
                        }
                    }
                    else if (index > 0 && index <= data.AuthorizedDates.Count)
                    {
                        // A single date for a 1-based index follows the same three-part rule. An
                        // out-of-range index changes nothing, but the unchanged data is still
                        // written back below.
                        var times_str = times.Trim().Split('-');
                        if (times_str.Length == 3)
                        {
                            var dd = new DateTime(int.Parse(times_str[0]), int.Parse(times_str[1]),
                                int.Parse(times_str[2]));
                            data.AuthorizedDates[index - 1] = dd;
                        }
                    }

                    // The whole authorization record, including its Enabled flag, is written back
                    // as it was read and modified.
                    var flag = SystemAPI.SetAuthorizationInfo(data);
                    return flag ? CommandResponse.Success : new CommandResponse(ExecutionError.SettingsConflict);
                }
                catch (Exception)
                {
                    return new CommandResponse(ExecutionError.SettingsConflict);
                }
            }

            return new CommandResponse(ExecutionError.CantSetParameter);
        }

        /// <summary>
        /// 授權設置，設置是否超時停止
        /// 獲取授權超時使能狀態 
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetAuthoriaztionEnable(CommandRequest request)
        {
            
                // Unlike the date commands, this query needs no password.
                var data = SystemAPI.ReadAuthorizationInfo();
                if (data is not null)
                {
                    // A true Enabled flag is reported as "1" and false as "0".
                    return new CommandResponse((data.Enabled?1:0).ToString());
                }
            return new CommandResponse(ExecutionError.SettingsConflict);
        }
        private static CommandResponse SetAuthoriaztionEnable(CommandRequest request) {
            var prams = request.ParameterInfo.Params;
            // Only "0" or "1" is accepted, with no password parameter.
            if (prams.Length < 1 || (prams[0] != "0" && prams[0] != "1"))
                return new CommandResponse(ExecutionError.CantSetParameter);
            var enable = prams[0] == "0" ? false : true;
            // A read-modify-write: only Enabled changes, and the stored dates are written back
            // untouched.
            var data = SystemAPI.ReadAuthorizationInfo();
            if (data is not null)
            {
                data.Enabled = enable;
                var flag = SystemAPI.SetAuthorizationInfo(data);
                return flag
                    ? CommandResponse.Success
                    : new CommandResponse(ExecutionError.SettingsConflict);
            }
            return new CommandResponse(ExecutionError.SettingsConflict);
        }


        /// <summary>
        /// 重置授權時間
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse RestAuthoriaztion(CommandRequest request)
        {
            var prams = request.ParameterInfo.Params;
            if (prams.Length == 2)
            {
                try
                {
                    var pw = prams[0];
                    if (!mfc_Pwds.Contains(pw))
                        return new CommandResponse(ExecutionError.AccessDenial);
                    // The index is passed straight to ResetAuthorizationDate, which decides what
                    // each value means. Non-numeric text throws and is caught as SettingsConflict.
                    var index = int.Parse(prams[1]);
                    var flag = SystemAPI.ResetAuthorizationDate(index);
                    return flag
                        ? CommandResponse.Success
                        : new CommandResponse(ExecutionError.SettingsConflict);
                }
                catch (Exception)
                {
                    return new CommandResponse(ExecutionError.SettingsConflict);
                }
            }

            return new CommandResponse(ExecutionError.CantSetParameter);
        }


        /// <summary>
        /// 恢復出廠設置
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse FactoryReset(CommandRequest request)
        {
            // Success depends only on the flag that SystemAPI returns; no parameters are read.
            var flag = SystemAPI.SetFactorySettingReset();
            return flag ? CommandResponse.Success : new CommandResponse(ExecutionError.SettingsConflict);
        }
        
        /// <summary>
        /// 重置MPC程序
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse IXVOTRARestart(CommandRequest request)
        {
            // Same pattern as the factory reset: the SystemAPI flag decides between Success and
            // SettingsConflict.
            var flag = SystemAPI.SetIXVOTRARestart();
            return flag ? CommandResponse.Success : new CommandResponse(ExecutionError.SettingsConflict);
        }

        //獲取U盤路徑
        private static CommandResponse GetUDisks(CommandRequest request) {
            // The disk paths are joined with commas. For example, "E:\" and "F:\" become
            // ",E:\,F:\" and then "E:\,F:\" once the leading comma is removed.
            var dirs = SystemAPI.GetUDisks();
            var diskList = new StringBuilder();
            foreach (var item in dirs)
            {
                diskList.Append(",");
                diskList.Append(item);
            }
            // The leading comma is removed only when something was appended, so an empty list
            // gives an empty reply.
            if(diskList.Length>0)
                diskList.Remove(0, 1);
            return new CommandResponse(diskList.ToString());
        }


        #endregion

        #region 与PC 串口通信命令

        /// <summary>
        /// 将命令传送到串口上
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse ForwardSerial(CommandRequest request)
        {
            // With no parameters nothing is sent, the serial server is left running, and an empty
            // string is returned.
            var result="";
            if (request.ParameterInfo.Params.Length != 0)
            {
                // The serial server is stopped before the forwarded send and stays stopped until
                // ForwardSerialStop restarts it. This also holds when the empty-command check
                // below then rejects the request.
                ServerManager.s_SerialServer?.Stop();
                var scpiCmd = request.ParameterInfo.Params[0];
                if (string.IsNullOrEmpty(scpiCmd))
                {
                    return new CommandResponse(ExecutionError.CantSetParameter);
                }
                // A "\n" terminator is appended to the outgoing command, and "\n" is also passed
                // as the reply terminator. Whatever text comes back becomes the response.
                result = ServerManager.SerialSendCommand(scpiCmd + "\n", "\n", 100);
            }
            return new CommandResponse(result);
        }
        

        /// <summary>
        /// 恢复网络端口通信
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse ForwardSerialStop(CommandRequest request)
        {
            // The forwarding side is released through ForWardSPDispose before the serial server
            // stopped by ForwardSerial is started again. The handler returns Success in every
            // case.
            ServerManager.ForWardSPDispose();
            ServerManager.s_SerialServer?.Start();
            return CommandResponse.Success;
        }

#endregion

        #region 電測相關的命令

        /// <summary>
        /// 注册电测相关的命令
        /// </summary>
        public static void InitializeElectric()
        {
            // If s_SCPIEntity is null, nothing is registered. Query and set forms share one header
            // and differ only by the trailing '?'.
            s_SCPIEntity?.Commands.AddCommands(new SCPICommand[]
            {
                new SCPICommand("MEASure:FUNCtion <Channel>", SetEleMeasureFunction),
                new SCPICommand("MEASure:FUNCtion? <ALL>", GetEleMeasureFunction),
                new SCPICommand("MEASure:CONFig:RESOlution <Channel>,<digital>", SetEleMeasureResolution),
                new SCPICommand("MEASure:CONFig:RESOlution? <Channel>", GetEleMeasureResolution),
                new SCPICommand("MEASure:ZERO", ZeroEleMeasureFunction),
                new SCPICommand("MEASure:ZERO:CANCel", CancelZeroEleMeasureFunction),
                new SCPICommand("MEASure?", GetEleMeasureValue),
                new SCPICommand("MEASure:MODule:ONLIne?", GetEleMeasureStatus),
                new SCPICommand("MEASure:MODule:IDN?", GetEleMeasureInfo),
                new SCPICommand("CALIbration:MEASure:POINts? <Channel>,<Role>", GetEleCalibrationPoits),
                new SCPICommand("CALIbration:MEASure:DATA:VALue? <Channel>,<Role>", GetEleCalibrationDataValues),
                new SCPICommand("CALIbration:MEASure:DATA:VALue <Channel>,<Role>,<Datas>", SetEleCalibrationDataValues),
                new SCPICommand("CALIbration:MEASure:ZERO <Channel>,<Role>", ClearEleCalibrationDataValues)
            });
        }

        /// <summary>
        /// 获取状态
        /// 在线返回1 不在线返回0
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetEleMeasureStatus(CommandRequest request)
        {
            // Reports "1" when the electrical module is online and "0" when it is not, based on
            // the ElectricalIsOnline flag in the controller's live data.
            string message = ControllerAPI.GetLiveData().ElectricalIsOnline ? "1" : "0";
            return new CommandResponse(message);
        }
        /// <summary>
        /// 获取模块的信息
        /// MEASure:MODule:IDN?
        /// 返回 sn,model,firmwareversion, hardwarversion 如果没有返回-241
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetEleMeasureInfo(CommandRequest request)
        {
            LiveData liveData = ControllerAPI.GetLiveData();
            // Only the first entry of ElectricalInfo is used. An empty or null list gives
            // HardwareMissing.
            if (liveData.ElectricalInfo is not null && liveData.ElectricalInfo.Count > 0)
            {
                string id = liveData.ElectricalInfo[0].ElectricalUsbDeviceID;
                NngEletricalInfo elec = ElectricalAPI.GetElectricalInfo(id);
                // The reply is SN, model, firmware version and hardware version, joined by commas
                // in that order.
                return new CommandResponse($"{elec.SN},{elec.Model},{elec.FirmwareVersion},{elec.HardwareVersion}");
            }
            return new CommandResponse(ExecutionError.HardwareMissing);
        }
        /// <summary>
        /// 设置电压，电流，功率，反向电压，反向电流，反向功率校准点值
        /// CALIbration:MEASure:DATA:VALue <Channel>,<Role>,<Datas>
        /// Datas 格式: Real&Linear:Real&Linear...
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse SetEleCalibrationDataValues(CommandRequest request)
        {
            LiveData liveData = ControllerAPI.GetLiveData();
            if (liveData.ElectricalInfo is not null && liveData.ElectricalInfo.Count > 0)
            {
                string[] prams = request.ParameterInfo.Params;
                // At least three parameters are required: channel, role and the point list.
                if (prams.Length > 2)
                {
                    // Enum.TryParse also accepts numeric strings that match no member, so
                    // IsDefined is what rejects a value such as "99".
                    if (Enum.TryParse(prams[0], out ElectricalCalibrationChannelType channelType) && Enum.TryParse(prams[1], out NngCalibrationRole role) && Enum.IsDefined(channelType) && Enum.IsDefined(role))
                    {
                        NngElectricalWriteCalibrationData writeCalibrationData = new NngElectricalWriteCalibrationData()
                        {
                            ElectricalUsbDeviceID = liveData.ElectricalInfo[0].ElectricalUsbDeviceID,
                            ChannelType = channelType,
                            Role = role,
                            Points = new List<NngElectricalWriteCalibrationPoint>()
                        };
                        // Points are separated by ':' and each point holds real&linear. For
                        // example, "1.0&0.98:2.0&1.97" yields two points.
                        var points = prams[2].Split(':');
                        if (points.Length>0)
                        {
                            foreach (var item in points)
                            {
                                var point = item.Split("&");
                                // A pair without '&', or one whose numbers do not parse, is
                                // skipped silently. If none parse, an empty Points list is still
                                // written.
                                if(point.Length>1)
                                {
                                    // double.TryParse uses the current culture, so the decimal
                                    // separator expected in the data depends on the host settings.
                                    if(double.TryParse(point[0],out var Real)&& double.TryParse(point[1],out var Linear))
                                    {
                                        writeCalibrationData.Points.Add(new NngElectricalWriteCalibrationPoint(Real,Linear));
                                    }
                                }
                            }
                        }
                        var result = ElectricalAPI.WriteElectricalCalibrationData(writeCalibrationData);
                        // A failed write is reported as InvalidCharacter, the same code used for
                        // bad arguments.
                        return result ? CommandResponse.Success : new CommandResponse(CommandError.InvalidCharacter);
                    }
                }
            }
            return new CommandResponse(CommandError.InvalidCharacter);
        }
        /// <summary>
        /// 清空电压，电流，功率，反向电压，反向电流，反向功率校准点值
        /// CALIbration:MEASure:ZERO <Channel>,<Role>
        /// usb connect
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse ClearEleCalibrationDataValues(CommandRequest request)
        {
            // Starting from false means every failed check, as well as a failed clear, ends in
            // InvalidCharacter.
            bool flag = false;
            LiveData liveData = ControllerAPI.GetLiveData();
            string[] prams = request.ParameterInfo.Params;
            // Requires an attached electrical module, plus at least the channel and role
            // parameters.
            if (liveData.ElectricalInfo is not null && liveData.ElectricalInfo.Count > 0 && prams.Length > 1)
            {
                var isOk = Enum.TryParse(prams[0], out ElectricalCalibrationChannelType channelType);
                var isOk2 = Enum.TryParse(prams[1], out NngCalibrationRole role);
                if (isOk && isOk2 && Enum.IsDefined(channelType) && Enum.IsDefined(role))
                {
                    var ret = liveData.ElectricalInfo[0];
                    // The call takes role before channel, the reverse of the order the command
                    // receives them in.
                    flag = ElectricalAPI.ClearElectricalCalibrationData(ret.ElectricalUsbDeviceID, role, channelType);
                }
            }
            return flag ? CommandResponse.Success : new CommandResponse(CommandError.InvalidCharacter);
        }


        #endregion
    }
}
