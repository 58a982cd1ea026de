/*
 * Implements the SCPI handlers for pressure modules and the controller's range settings. Each
 * module-scoped handler first validates the module id with CheckModuleIdParam, then reads or
 * updates state through ModuleAPI or ControllerAPI, and formats the reply as text separated by
 * ',', '&' or ':'. Handlers that need a calibration role match the password against user_Pwds
 * first and then mfc_Pwds. Writing calibration opens a session with CalStart, sends each point
 * with WriteCalPoint, and then ends with either CalSubmitWithDate or CalAbort.
 * Initialize_PressureMeasure registers three measurement commands with s_SCPIEntity, and registers
 * none when that entity is null.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.Remote.Instruction;
using System;
using System.Linq;
using System.Text;
using Obdalio.Core;
using Obdalio.Protocols.Scpi;
using Obdalio.Protocols.Scpi.Command;

namespace IXVOTRA.Remote.Commands
{
    /// <summary>
    /// SCPI 通信　通用协议命令
    /// </summary>
    internal static partial class SCPICommonCommand
    {
        #region 过滤器
        /// <summary>
        /// 获取滤波器
        /// </summary>
        /// <param name="request">获取滤波器的请求对象</param>
        /// <returns>返回当前测量设置中的滤波器类型和消息响应</returns>
        private static CommandResponse GetFilter(CommandRequest request)
        {
            // Every module-scoped handler begins this way: the first parameter must be a module id
            // from 1 to 6, and the error code from CheckModuleIdParam is returned unchanged when
            // the check fails.
            if (!CheckModuleIdParam(request.ParameterInfo.Params, out int moduleId, out CommandError error))
                return new CommandResponse(error);

            // If the module has no measure setup or no filter, the reply is Esetting rather than
            // an execution error.
            NngFilter filter = ModuleAPI.GetModuleInfoByIndex(moduleId).MeasureSetupInfo?.Filter;
            if (filter != null)
            {
                string strFilterEnable = filter.Enabled ? "1" : "0";
                string strFilterType = string.Empty;
                string strFilterTypeParm = string.Empty;
                // Filter type 常规 is reported as "0", with FirstOrderFilterFactor as its parameter.
                // Every other filter type is reported as "1", with FilterTime as its parameter.
                if (filter.FilterType == NngFilterType.常规)
                {
                    strFilterType = "0";
                    strFilterTypeParm = filter.FirstOrderFilterFactor.ToString();
                }
                else
                {
                    strFilterType = "1";
                    strFilterTypeParm = filter.FilterTime.ToString();
                }

                // The reply has the form enable,type,parameter. For example, an enabled 常规 filter
                // with factor 0.5 gives "1,0,0.5".
                string strResoult = $"{strFilterEnable},{strFilterType},{strFilterTypeParm}";
                return new CommandResponse(strResoult);
            }

            return new CommandResponse(CommandError.Esetting);
        }
        #endregion

        #region 量程模式
        /// <summary>
        /// 获取压力量程模式
        /// </summary>
        /// <param name="request">获取请求对象</param>
        /// <returns>返回消息响应对象</returns>
        private static CommandResponse GetPressureRangeMode(CommandRequest request)
        {
            // Range mode belongs to the controller, so this handler reads no module id, and a null
            // setup info gives ExecutionError.
            NngControlSetupInfo controlInfo = ControllerAPI.GetControlSetupInfo();
            if (controlInfo != null)
            {
                // Auto is reported as "0" and any other mode as "1", which is the same numbering
                // that SetPressureRangeMode accepts.
                return new CommandResponse((controlInfo.RangeSelectionMode == Common.Enum.RangeSelectionMode.Auto ? 0 : 1).ToString());
            }
            return new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// 设置压力测量量程
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse SetPressureRangeMode(CommandRequest request)
        {
            // Exactly one parameter, the mode, is required. Zero parameters or extra parameters
            // give Esetting.
            if (request.ParameterInfo.Params.Length == 1)
            {
                // Text that is not a number gives Esetting; only 0 (Auto) and 1 (Manual) are
                // accepted, any other value gives Esetting.
                if (!int.TryParse(request.ParameterInfo.Params[0], out int modeIndex))
                    return new CommandResponse(CommandError.Esetting);

                if (modeIndex >= 0 && modeIndex <= 1)
                {
                    Common.Enum.RangeSelectionMode mode = modeIndex == 0 ?
                        Common.Enum.RangeSelectionMode.Auto : Common.Enum.RangeSelectionMode.Manual;
                    // A valid mode that the controller refuses gives ExecutionError. This keeps a
                    // refused write distinct from bad input, which gives Esetting.
                    return ControllerAPI.SetRangeSelectionMode(mode) ?
                        CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);
                }
            }
            return new CommandResponse(CommandError.Esetting);
        }
        #endregion

        #region 模块相关
        /// <summary>
        /// 获取压力信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetPressureModuleInfo(CommandRequest request)
        {
            if (!CheckModuleIdParam(request.ParameterInfo.Params, out int moduleId, out CommandError error))
                return new CommandResponse(error);

            NngModuleInfo moduleInfo = ModuleAPI.GetModuleInfoByIndex(moduleId);
            // Only an online module is reported; an offline module gives ExecutionError.
            if (moduleInfo.IsOnline)
            {
                // Range texts and accuracies are collected in two passes over the same Ranges
                // list, so the n-th accuracy lines up with the n-th range. Each entry gets a
                // trailing '&', which Remove strips afterwards, so ranges A and B give "A&B".
                StringBuilder rangeElements = new StringBuilder();
                moduleInfo.Ranges.ForEach(range =>
                {
                    rangeElements.Append($"{range.RangeText}&");
                });
                StringBuilder rangAccuracyElements = new StringBuilder();
                moduleInfo.Ranges.ForEach(range =>
                {
                    rangAccuracyElements.Append($"{range.Accuracy}&");
                });

                string sn = moduleInfo.SN;
                // The reply has six comma-separated fields: SN, ranges, pressure type name,
                // version, resolution and accuracies. Within the range and accuracy fields,
                // entries are separated by '&'.
                string resoultStr = $"{sn}," +
                    $"{rangeElements.ToString().Remove(rangeElements.Length - 1)}," +
                    $"{moduleInfo.PressureType.ToString()}," +
                    $"{moduleInfo.Version}," +
                    $"{moduleInfo.MeasureSetupInfo.Resolution}," +
                    $"{rangAccuracyElements.ToString().Remove(rangAccuracyElements.Length - 1)}";
                return new CommandResponse(resoultStr);
            }

            return new CommandResponse(ExecutionError.ExecutionError);
        }


        /// <summary>
        /// 压力模块压力类型
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetModulePressureType(CommandRequest request)
        {
            if (!CheckModuleIdParam(request.ParameterInfo.Params, out int moduleId, out CommandError error))
                return new CommandResponse(error);

            NngModuleInfo moduleInfo = ModuleAPI.GetModuleInfoByIndex(moduleId);
            // A null module gives ExecutionError. The pressure type is reported as its enum name
            // through ToString.
            if (moduleInfo != null)
            {
                return new CommandResponse(moduleInfo.PressureType.ToString());
            }

            return new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// 重置压力模块校准
        /// </summary>
        /// <param name="request">读取请求对象.</param>
        /// <returns></returns>
        private static CommandResponse ResetPressureModuleCalibration(CommandRequest request)
        {
            if (!CheckModuleIdParam(request.ParameterInfo.Params, out int moduleId, out CommandError error))
                return new CommandResponse(error);
            // Exactly two parameters are required: the module id and a password. Any other count
            // gives Esetting.
            if (request.ParameterInfo.Params.Length == 2)
            {
                CalibrationRole role = CalibrationRole.User;
                string pwd = request.ParameterInfo.Params[1];
                // user_Pwds is checked before mfc_Pwds, so a password found in both lists selects
                // User. A password found in neither gives ExecutionError, not Esetting.
                if (user_Pwds.Contains(pwd))
                    role = CalibrationRole.User;
                else if (mfc_Pwds.Contains(pwd))
                    role = CalibrationRole.Mfc;
                else
                    return new CommandResponse(ExecutionError.ExecutionError);
                // Restore runs with the role that the password selected; its bool result alone
                // decides between Success and ExecutionError.
                return ModuleAPI.Restore(moduleId, role) ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);
            }

            return new CommandResponse(CommandError.Esetting);
        }

        /// <summary>
        /// 获取压力模块校准
        /// </summary>
        /// <param name="request">读取请求对象.</param>
        /// <returns></returns>
        private static CommandResponse GetPressureModuleCalibration(CommandRequest request)
        {
            if (!CheckModuleIdParam(request.ParameterInfo.Params, out int moduleId, out CommandError error))
                return new CommandResponse(error);

            // The module info is read before the parameter count is checked, because its
            // IsMultirange flag is forwarded to ReadCalPointList.
            NngModuleInfo moduleInfo = ModuleAPI.GetModuleInfoByIndex(moduleId);
            if (request.ParameterInfo.Params.Length == 2)
            {
                string pwd = request.ParameterInfo.Params[1];
                CalibrationRole calRole;
                if (user_Pwds.Contains(pwd))
                    calRole = CalibrationRole.User;
                else if (mfc_Pwds.Contains(pwd))
                    calRole = CalibrationRole.Mfc;
                else
                    return new CommandResponse(ExecutionError.ExecutionError);
                NngCalPointList calPointList = ModuleAPI.ReadCalPointList(moduleId, calRole, moduleInfo.IsMultirange);
                string strResult = string.Empty;
                if (calPointList != null)
                {
                    string calValueArr = string.Empty;
                    string refValueArr = string.Empty;
                    // Values are joined with ':', and a point equal to the list's last element
                    // gets no separator. For example, points (cal 0, ref 0.01) and (cal 100, ref
                    // 99.98) give "0:100,0.01:99.98,<CalDate>".
                    foreach (NngCalPoint point in calPointList.PointList)
                    {
                        if (point != calPointList.PointList.LastOrDefault())
                        {
                            calValueArr += point.CalValue.ToString() + ":";
                            refValueArr += point.RefValue.ToString() + ":";
                        }
                        else
                        {
                            calValueArr += point.CalValue.ToString();
                            refValueArr += point.RefValue.ToString();
                        }
                    }

                    // The reply lists the calibration values, then the reference values, then the
                    // CalDate text. Its colon-separated lists have the same shape that
                    // SetPressureModuleCalibration parses.
                    strResult = $"{calValueArr},{refValueArr},{calPointList.CalDate}";
                    return new CommandResponse(strResult);
                }
            }
            // A wrong parameter count, an unknown password or a null point list all end here with
            // ExecutionError.
            return new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// 设置压力模块校准
        /// </summary>
        /// <param name="request">模块相关请求对象，包含模块标识</param>
        /// <returns></returns>
        private static CommandResponse SetPressureModuleCalibration(CommandRequest request)
        {
            if (!CheckModuleIdParam(request.ParameterInfo.Params, out int moduleId, out CommandError error))
                return new CommandResponse(error);

            string[] para = request.ParameterInfo.Params;
            bool writeStatus = false;
            string strDate = string.Empty;
            // The role defaults to User and is declared outside the try block, so the CalAbort
            // call below receives the role the password selected.
            CalibrationRole role = CalibrationRole.User;
            //PARAM: [0 id ,1 pwd,2 paramCount,3 calValueArr,4 refValueArr,5-7 date    ]
            NngModuleInfo moduleInfo = ModuleAPI.GetModuleInfoByIndex(moduleId);
            // Any other parameter count, including a missing date part, gives Esetting and opens
            // no calibration session.
            if (request.ParameterInfo.Params.Length == 8)
            {
                try
                {
                    string pwd = para[1];
                    if (user_Pwds.Contains(pwd))
                        role = CalibrationRole.User;
                    else if (mfc_Pwds.Contains(pwd))
                        role = CalibrationRole.Mfc;
                    else
                        return new CommandResponse(ExecutionError.ExecutionError);
                    // int.Parse throws on a count that is not a number. The catch below turns that
                    // into a failed write.
                    int paramCount = int.Parse(para[2]);
                    // Both lists are split on ':'. If paramCount is larger than either list, the
                    // loop throws an index exception, which is caught and treated as a failure.
                    string[] calValueArr = para[3].Split(':');
                    string[] refValueArr = para[4].Split(':');
                    // The three date parts are joined as "Y-M-D". TryParse only validates that
                    // text: strDate, not the parsed value, is what gets submitted.
                    strDate = $"{para[5]}-{para[6]}-{para[7]}";
                    if (!DateTime.TryParse($"{para[5]}-{para[6]}-{para[7]}", out DateTime result))
                    {
                        // An invalid date returns before CalStart, so no session has been opened
                        // and none needs aborting.
                        return new CommandResponse(CommandError.Esetting);
                    }

                    // CalStart opens the session before any point is written. After this call,
                    // every path ends in either CalAbort or CalSubmitWithDate.
                    ModuleAPI.CalStart(moduleId, role, false, moduleInfo.IsMultirange, true, 0.05, 15);
                    for (int index = 0; index < paramCount; index++)
                    {
                        // Points are sent in order, each with a 1-based PointIndex and the total
                        // as PointsCount. Three points, for example, go out as 1/3, 2/3 and 3/3.
                        NngWritePoint point = new NngWritePoint()
                        {
                            CalValue = calValueArr[index],
                            RefValue = refValueArr[index],
                            PointsCount = paramCount,
                            PointIndex = index + 1,
                            Role = role,
                            ModuleIndex = moduleId,
                            IsMultiRange = moduleInfo.IsMultirange
                        };
                        writeStatus = ModuleAPI.WriteCalPoint(point, false);
                        // The first failed write stops the loop and leaves writeStatus false, so
                        // no later points are sent.
                        if (!writeStatus)
                        {
                            break;
                        }
                    }

                }
                catch (Exception)
                {
                    // Any exception, whether from parsing or from writing, is handled the same way
                    // as a failed point write.
                    writeStatus = false;
                }

                // writeStatus also stays false when paramCount is 0, because the loop never runs;
                // a request with zero points therefore ends in CalAbort and ExecutionError.
                // CalAbort also runs when a parse error occurred before CalStart was reached.
                if (!writeStatus)
                {
                    ModuleAPI.CalAbort(moduleId, role, moduleInfo.IsMultirange);
                    return new CommandResponse(ExecutionError.ExecutionError);
                }
                else
                {
                    // Submitting commits the written points together with the date text; Success
                    // is returned after this call.
                    ModuleAPI.CalSubmitWithDate(moduleId, role, strDate, moduleInfo.IsMultirange);
                    return CommandResponse.Success;
                }
            }

            return new CommandResponse(CommandError.Esetting);
        }
        /// <summary>
        /// 压力模块当前压力单位
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetPressureUnit(CommandRequest request)
        {
            if (!CheckModuleIdParam(request.ParameterInfo.Params, out int moduleId, out CommandError error))
                return new CommandResponse(error);

            NngModuleInfo moduleInfo = ModuleAPI.GetModuleInfoByIndex(moduleId);
            if (moduleInfo != null)
            {
                // The unit is looked up by UnitId and cast to PressureUnit. A gauge measurement
                // shown in an ABS-type unit gets a ".a" suffix, so "kPa" becomes "kPa.a"; any
                // other case returns CommunicationName unchanged.
                PressureUnit punit = Units.GetUnitById(moduleInfo.MeasureSetupInfo.UnitId) as PressureUnit;
                string resoult = moduleInfo.MeasureSetupInfo.PType == PressureType.Gauge && punit.PUnitType == PressureUnitType.ABS ?
                    $"{punit.CommunicationName}.a" : punit.CommunicationName;
                return new CommandResponse(resoult);
            }

            return new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// 设置压力模块压力单位
        /// </summary>
        /// <param name="request">模块相关请求对象，包含模块标识</param>
        /// <returns></returns>
        private static CommandResponse SetPressureUnit(CommandRequest request)
        {
            CommandResponse resp;
            if (CheckModuleIdParam(request.ParameterInfo.Params, out int moduleId, out CommandError error))
            {
                // Exactly two parameters are required: the module id and the unit text. Any other
                // count gives Esetting.
                if (request.ParameterInfo.Params.Length == 2)
                {
                    bool setStatus = false;
                    string para = request.ParameterInfo.Params[1];
                    try
                    {
                        // Module 1 takes its own path: it uses the units of the current range and
                        // SetCurrentRangeUnit, and never writes module info back.
                        if (moduleId == 1)
                        {
                            //大气模块
                            NngUnits currentUnits = ModuleAPI.GetCurrentRangeUnits();
                            // Text that starts with m or M must match Name or CommunicationName
                            // exactly, including case. Other text is matched without regard to
                            // case through ToLower. For example, "KPA" matches "kPa", but "mpa"
                            // does not match "MPa".
                            NngUnit currentUnit = para.StartsWith("m", StringComparison.CurrentCultureIgnoreCase) ?
                                currentUnits.Units.FirstOrDefault(o => o.Name == para || o.CommunicationName == para) :
                                currentUnits.Units.FirstOrDefault(o =>
                                o.Name.ToLower() == para.ToLower() || o.CommunicationName.ToLower() == para.ToLower());
                            // When no unit matches, setStatus stays false and the reply is
                            // ExecutionError.
                            if (currentUnit != null)
                            {
                                setStatus = ModuleAPI.SetCurrentRangeUnit(currentUnit.Id);
                            }
                        }
                        else
                        {
                            NngModuleInfo module = ModuleAPI.GetModuleInfoByIndex(moduleId);
                            if (module != null)
                            {
                                // Every other module takes its unit list from the range named by
                                // its own RangeId.
                                NngUnits currentUnits = ModuleAPI.GetRangeUnits(module.MeasureSetupInfo.RangeId.ToString());
                                NngUnit currentUnit = para.StartsWith("m", StringComparison.CurrentCultureIgnoreCase) ?
                                    currentUnits.Units.FirstOrDefault(o => o.Name == para || o.CommunicationName == para) :
                                    currentUnits.Units.FirstOrDefault(o =>
                                    o.Name.ToLower() == para.ToLower() || o.CommunicationName.ToLower() == para.ToLower());
                                if (currentUnit != null)
                                {
                                    // The requested id is stamped onto the object and UnitId is
                                    // replaced, and then the whole module info is written back
                                    // through SetModuleInfoByIndex.
                                    module.ModuleIndex = moduleId;
                                    module.MeasureSetupInfo.UnitId = currentUnit.Id;
                                    setStatus = ModuleAPI.SetModuleInfoByIndex(module);
                                }
                            }
                        }

                        resp = setStatus ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);
                    }
                    catch (Exception)
                    {
                        // An exception from any lookup, such as a unit list with no Units, gives
                        // ExecutionError rather than propagating to the caller.
                        resp = new CommandResponse(ExecutionError.ExecutionError);
                    }
                }
                else
                    resp = new CommandResponse(CommandError.Esetting);
            }
            else
                resp = new CommandResponse(error);
            return resp;
        }

        /// <summary>
        /// 压力模块分辨率.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetPressureResolution(CommandRequest request)
        {
            if (!CheckModuleIdParam(request.ParameterInfo.Params, out int moduleId, out CommandError error))
                return new CommandResponse(error);

            NngModuleInfo info = ModuleAPI.GetModuleInfoByIndex(moduleId);
            if (info != null)
            {
                // The resolution is returned as integer text, the same value SetPressureResolution
                // writes.
                return new CommandResponse(
                    info.MeasureSetupInfo.Resolution.ToString());
            }

            return new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// 设置压力模块分辨率.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse SetPressureResolution(CommandRequest request)
        {
            if (!CheckModuleIdParam(request.ParameterInfo.Params, out int moduleId, out CommandError error))
                return new CommandResponse(error);

            if (request.ParameterInfo.Params.Length == 2)
            {
                if (int.TryParse(request.ParameterInfo.Params[1], out int resolution))
                {
                    // Only 5, 6 or 7 is accepted. Text that is not a number, an out-of-range
                    // value, a wrong parameter count or a null module all give Esetting.
                    if (resolution >= 5 && resolution <= 7)
                    {
                        NngModuleInfo moduleInfo = ModuleAPI.GetModuleInfoByIndex(moduleId);
                        if (moduleInfo != null)
                        {
                            // This uses the same write-back pattern as SetPressureUnit: stamp the
                            // id, change a single field, then write the whole module info.
                            moduleInfo.ModuleIndex = moduleId;
                            moduleInfo.MeasureSetupInfo.Resolution = resolution;
                            return ModuleAPI.SetModuleInfoByIndex(moduleInfo) ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);
                        }
                    }
                }
            }
            return new CommandResponse(CommandError.Esetting);
        }

        /// <summary>
        /// 压力模块　清零.
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private static CommandResponse ZeroPressureModule(CommandRequest req)
        {
            if (!CheckModuleIdParam(req.ParameterInfo.Params, out int moduleId, out CommandError error))
                return new CommandResponse(error);

            // No parameters beyond the module id are read; the bool returned by SetZeroByModule
            // alone decides the reply.
            return ModuleAPI.SetZeroByModule(moduleId) ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// 压力模块　零位清零.
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private static CommandResponse CancelZeroPressureModule(CommandRequest req)
        {
            if (!CheckModuleIdParam(req.ParameterInfo.Params, out int moduleId, out CommandError error))
                return new CommandResponse(error);

            // As with zeroing, only the module id is read, and the bool returned by ResetZero
            // decides between Success and ExecutionError.
            return ModuleAPI.ResetZero(moduleId) ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// 查询 压力模块量程
        /// </summary>
        /// <param name="req">请求对象</param>
        /// <returns>响应对象</returns>
        private static CommandResponse GetPressureModuleRange(CommandRequest req)
        {
            if (!CheckModuleIdParam(req.ParameterInfo.Params, out int moduleId, out CommandError error))
                return new CommandResponse(error);

            NngModuleInfo moduleInfo = ModuleAPI.GetModuleInfoByIndex(moduleId);
            if (moduleInfo != null)
            {
                // A module that has no ranges gives ExecutionError instead of an empty reply.
                if (moduleInfo.Ranges.Count > 0)
                {
                    StringBuilder strbuilder = new StringBuilder();
                    moduleInfo.Ranges.ForEach(range =>
                    {
                        // Range texts are separated here by ',', not '&' as in
                        // GetPressureModuleInfo. Ranges A and B give "A,B" once Remove drops the
                        // trailing comma.
                        strbuilder.Append($"{range.RangeText},");
                    });
                    return new CommandResponse(strbuilder.ToString().Remove(strbuilder.Length - 1));
                }
            }

            return new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// 获取压力量程列表.
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private static CommandResponse GetPressureModuleRangeList(CommandRequest req)
        {
            // This reads no module id. Every range of every controller module is listed as
            // index,text, with entries separated by '&', for example "1,A&2,B".
            NngControlRangeInfo rangeInfo = ControllerAPI.GetRangeInfo();
            StringBuilder builder = new StringBuilder();
            foreach (NngControlPM module in rangeInfo.Modules)
            {
                foreach (NngControlPMRange range in module.Ranges)
                {
                    builder.Append($"{range.ControlRangeIndex},{range.RangeText}&");
                }
            }

            string result = builder.ToString();
            // If there are no ranges at all, the reply is an empty string and not an error.
            if (result.Length > 0)
                result = result.Remove(result.Length - 1);
            return new CommandResponse(result);
        }

        /// <summary>
        /// Selects the controller's active range from the first parameter; any extra parameters are
        /// ignored.
        /// </summary>
        private static CommandResponse SetPressureRange(CommandRequest req)
        {
            // A missing parameter gives Esetting; the index is
            // passed to the controller, which decides whether it is valid.
            if (req.ParameterInfo.Params.Length > 0 && int.TryParse(req.ParameterInfo.Params[0], out int rangeIndex))
            {
                return ControllerAPI.SetRangeSelectedIndex(rangeIndex) ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionError);
            }
            return new CommandResponse(CommandError.Esetting);
        }

        /// <summary>
        /// 获取当前量程
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private static CommandResponse GetPressureRangeIndex(CommandRequest req)
        {
            NngControlRangeInfo rangeInfo = ControllerAPI.GetRangeInfo();
            if (rangeInfo != null)
            {
                // The selected control range index is returned as text; a null range info gives
                // ExecutionError.
                return new CommandResponse(rangeInfo.SelectedControlRangeIndex.ToString());
            }

            return new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// 是否是多量程 压力模块
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private static CommandResponse IsPressureModuleMultiRange(CommandRequest req)
        {
            if (!CheckModuleIdParam(req.ParameterInfo.Params, out int moduleId, out CommandError error))
                return new CommandResponse(error);

            NngModuleInfo moduleInfo = ModuleAPI.GetModuleInfoByIndex(moduleId);
            // A null or offline module gives ExecutionError rather than "0", so this query only
            // answers for a module that is present.
            if (moduleInfo != null && moduleInfo.IsOnline)
            {
                return moduleInfo.IsMultirange ? new CommandResponse("1") : new CommandResponse("0");
            }

            return new CommandResponse(ExecutionError.ExecutionError);
        }

        /// <summary>
        /// 压力模块是否在线
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private static CommandResponse IsPressureModuleOnline(CommandRequest req)
        {
            if (!CheckModuleIdParam(req.ParameterInfo.Params, out int moduleId, out CommandError error))
                return new CommandResponse(error);

            NngModuleInfo moduleInfo = ModuleAPI.GetModuleInfoByIndex(moduleId);
            if (moduleInfo != null)
            {
                return moduleInfo.IsOnline ? new CommandResponse("1") : new CommandResponse("0");
            }

            // A null module info is reported as "0", meaning offline, rather than as an error.
            return new CommandResponse("0");
        }
        #endregion

        #region 校验参数
        /// <summary>
        /// 校验 1-6 压力模块
        /// </summary>
        /// <param name="paramArr"></param>
        /// <param name="id"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        private static bool CheckModuleIdParam(string[] paramArr, out int id, out CommandError error)
        {
            // On failure id is 0 (or the parsed value when it is out of range), and callers ignore
            // it. The error starts as Eparaterr, so a null array yields Eparaterr rather than
            // Emissingpara.
            id = 0;
            error = CommandError.Eparaterr;
            if (paramArr == null)
                return false;

            // An empty parameter array is the only case that yields Emissingpara.
            if (paramArr.Length == 0)
            {
                error = CommandError.Emissingpara;
                return false;
            }

            if (!int.TryParse(paramArr[0], out id))
            {
                error = CommandError.Eparaterr;
                return false;
            }

            // The valid range is 1 to 6 inclusive, so "0" or "7" gives Eparaterr. Only the first
            // element is examined; each caller checks any further parameters itself.
            if (id > 6 || id < 1)
            {
                error = CommandError.Eparaterr;
                return false;
            }

            return true;
        }
        #endregion

        #region 基本测量功能
        /// <summary>
        /// 初始化测量
        /// </summary>
        public static void Initialize_PressureMeasure()
        {
            ///注册压力测量基本命令
            s_SCPIEntity?.Commands.AddCommands(
                new SCPICommand("PRESsure:MODule:MEASure? <ModuleID>", GetModulePressure),
                new SCPICommand("PRESsure:MODule:SELEcted?", GetModuleSelected),
                new SCPICommand("PRESsure:MODule:SELEcted <Value>", SetModuleSelected));
        }

        /// <summary>
        /// 部分功能还未实现
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse SetModuleSelected(CommandRequest request)
        {
            return new CommandResponse("");
        }

        /// <summary>
        /// 部分功能还未实现
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetModuleSelected(CommandRequest request)
        {
            return new CommandResponse("");
        }
        #endregion
    }
}
