/*
 * Handles factory and diagnostic SCPI commands. These read and write stability thresholds, product
 * identity fields and dates, run extension-interface, exhaust and screen tests, and stream live
 * controller data. Each handler takes the string parameters in request.ParameterInfo.Params,
 * checks their count and format, and calls a backend API. It then turns the bool or object that
 * comes back into a CommandResponse: success, a comma-separated reply string, or an SCPI error
 * code. The shared state is the sample timer and the last sample request stored by
 * SetControllerSample, which the timer's callback reads on every tick.
 */
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.Model;
using IXVOTRA.Remote.Commands;
using Obdalio.Core;
using Obdalio.Protocols.Scpi;

namespace IXVOTRA.Remote.Commands
{
    internal static partial class SCPICommonCommand
    {
        /// <summary>
        /// 获取自定义稳压/稳流判定参数
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>命令响应</returns>
        static CommandResponse GetCustomStabilityThreshold(CommandRequest request)
        {
            // A null setting from the backend is reported as Parameter_not_allowed rather than as
            // an empty reply.
            var stabilitySetting = NngClient.API.SettingThresholdAPI.GetCustomStabilityThreshold();
            if (stabilitySetting != null)
            {
                // The cast gives null when the id resolves to a unit that is not a PressureUnit,
                // so both that case and Unit.Empty are rejected before any text is built.
                var unit = Units.GetUnitById(stabilitySetting.StabilityValueUnitId) as PressureUnit;
                if (null == unit || unit == Unit.Empty)
                    return new CommandResponse(ExecutionError.Parameter_not_allowed);
                // Reply fields in order: percent lower, percent upper, the literal %FS, absolute
                // lower, absolute upper, the unit's communication name, seconds lower, then
                // StabilitySeccondUpper, giving eight comma-separated fields.
                var responseValue = $"{stabilitySetting.StabilityValueInPercentLower},{stabilitySetting.StabilityValueInPercentUpper},%FS,{stabilitySetting.StabilityValueLower},{stabilitySetting.StabilityValueUpper},{unit.CommunicationName},{stabilitySetting.StabilitySecondLower},{stabilitySetting.StabilitySeccondUpper}";
                return new CommandResponse(responseValue);
            }
            else return new CommandResponse(ExecutionError.Parameter_not_allowed);
        }

        /// <summary>
        /// 设置自定义稳压/稳流判定参数
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>命令响应</returns>
        static CommandResponse SetCustomStabilityThreshold(CommandRequest request)
        {
            // Reads percent upper, percent lower, value upper and value lower, then seconds lower
            // and seconds upper. This order differs from the Get reply, which lists lower before
            // upper. Parameters after the sixth are ignored. Fewer than six, or any that fail to
            // parse, give Execution_data_out_of_range; double.TryParse here follows the current
            // culture's decimal separator.
            if (request.ParameterInfo.Params.Length >= 6 && double.TryParse(request.ParameterInfo.Params[0], out var StabilityValueInPercentUpper) && double.TryParse(request.ParameterInfo.Params[1], out var StabilityValueInPercentLower) && double.TryParse(request.ParameterInfo.Params[2], out var StabilityValueUpper) && double.TryParse(request.ParameterInfo.Params[3], out var StabilityValueLower) && int.TryParse(request.ParameterInfo.Params[4], out var StabilitySecondLower) && int.TryParse(request.ParameterInfo.Params[5], out var StabilitySecondUpper))
            {
                // The backend decides whether the values are acceptable; a false result becomes
                // Parameter_not_allowed rather than out-of-range.
                if (NngClient.API.SettingThresholdAPI.SetCustomStabilityThreshold(StabilityValueInPercentUpper, StabilityValueInPercentLower, StabilityValueUpper, StabilityValueLower, StabilitySecondLower, StabilitySecondUpper))
                    return CommandResponse.Success;
                else return new CommandResponse(ExecutionError.Parameter_not_allowed);
            }
            else
            {
                return new CommandResponse(ExecutionError.Execution_data_out_of_range);
            }
        }

        /// <summary>
        /// 获取快速稳压/稳流判定参数
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>命令响应</returns>
        static CommandResponse GetFastStabilitySetting(CommandRequest request)
        {
            // A null result from the backend becomes Parameter_not_allowed.
            var stabilitySetting = NngClient.API.SettingThresholdAPI.GetFastStabilitySetting();
            if (stabilitySetting != null)
            {
                // Reply is three fields: percent, unit text, seconds.
                var responseValue = $"{stabilitySetting.StabilityValueInPercent},{stabilitySetting.UnitText},{stabilitySetting.StabilitySecond}";
                return new CommandResponse(responseValue);
            }
            else return new CommandResponse(ExecutionError.Parameter_not_allowed);
        }

        /// <summary>
        /// 设置快速稳压/稳流判定参数
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>命令响应</returns>
        static CommandResponse SetFastStabilitySetting(CommandRequest request)
        {
            // Only the first two parameters are used; extras are ignored.
            if (request.ParameterInfo.Params.Length < 2)
            {
                return new CommandResponse(ExecutionError.Execution_data_out_of_range);
            }
            else if (double.TryParse(request.ParameterInfo.Params[0], out var StabilityValue) && int.TryParse(request.ParameterInfo.Params[1], out var StabilitySecond))
            {
                // Parse errors map to Execution_data_out_of_range and backend refusal maps to
                // Parameter_not_allowed, so a client can tell format problems from rejected
                // values.
                if (NngClient.API.SettingThresholdAPI.SetFastStabilitySetting(StabilityValue, StabilitySecond))
                    return CommandResponse.Success;
                else return new CommandResponse(ExecutionError.Parameter_not_allowed);
            }
            else
            {
                return new CommandResponse(ExecutionError.Execution_data_out_of_range);
            }
        }

        /// <summary>
        /// 获取固件版本信息
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>固件版本信息</returns>
        static CommandResponse GetFirmwareVersion(CommandRequest request)
        {
            var value = string.Empty;
            var data = NngClient.API.SystemAPI.GetProductInfo();
            // Reply is the firmware version and product ID joined by a comma, both taken from the
            // host section of the product info.
            return new CommandResponse(data.Host.FirmwareVersion + "," + data.Host.ProductID);
        }

        /// <summary>
        /// 获取标准稳压/稳流判定参数
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>命令响应</returns>
        static CommandResponse GetStandardStabilitySetting(CommandRequest request)
        {
            // Same reply shape as the fast setting: percent, unit text, seconds.
            var stabilitySetting = NngClient.API.SettingThresholdAPI.GetStandardStabilitySetting();
            if (stabilitySetting != null)
            {
                var responseValue = $"{stabilitySetting.StabilityValueInPercent},{stabilitySetting.UnitText},{stabilitySetting.StabilitySecond}";
                return new CommandResponse(responseValue);
            }
            else return new CommandResponse(ExecutionError.Parameter_not_allowed);
        }

        /// <summary>
        /// Holds the request from the latest accepted SetControllerSample call. The timer handler
        /// reads this field at each tick, not a copy made when the handler was attached, so uploads
        /// follow the newest caller.
        /// </summary>
        private static CommandRequest s_ControllerSampleRequest;

        /// <summary>
        /// 设置自动上传
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>命令响应</returns>
        static CommandResponse SetControllerSample(CommandRequest request)
        {
            // Expects exactly two parameters: an enable flag and an interval in milliseconds.
            // int.Parse throws on non-integer text, so only integer text reaches the range checks
            // below.
            if (request.ParameterInfo.Params.Length == 2)
            {
                var Enable = int.Parse(request.ParameterInfo.Params[0]);
                var IntervalMs = int.Parse(request.ParameterInfo.Params[1]);
                if (Enable == 0 || Enable == 1)
                {
                    // The range is inclusive. For example 20 and 60000 are accepted, while 10
                    // falls through to Illegal_command_parameter.
                    if (IntervalMs >= 20 && IntervalMs <= 60000)
                    {
                        // The timer and its handler are set up only on the first call. Later calls
                        // change the interval and running state, and samples go to the client of
                        // the latest request.
                        s_ControllerSampleRequest = request;
                        if (s_ControllerSampleTimer == null)
                        {
                            // The new timer runs at once because Enabled is set to true, even when
                            // Enable is 0. That disabled case is stopped further down in the same
                            // call.
                            s_ControllerSampleTimer = new System.Timers.Timer(IntervalMs);
                            s_ControllerSampleTimer.AutoReset = true;
                            s_ControllerSampleTimer.Enabled = true;
                            s_ControllerSampleTimer.Elapsed -= new System.Timers.ElapsedEventHandler((s, e) => ControllerSampleUploader(s, e, s_ControllerSampleRequest));
                            if (s_ControllerSampleTimer.Enabled)
                            {
                                // This block runs only while the timer is null, so the handler is
                                // attached once. The lambda reads s_ControllerSampleRequest when
                                // it fires.
                                s_ControllerSampleTimer.Elapsed += new System.Timers.ElapsedEventHandler((s, e) => ControllerSampleUploader(s, e, s_ControllerSampleRequest));
                            }
                        }
                        // Set on every call, so a later request can change the rate of an existing
                        // timer. On System.Timers.Timer, setting Interval while enabled restarts
                        // the count.
                        s_ControllerSampleTimer.Interval = IntervalMs;
                        // Enable 1 starts or keeps the timer running and Enable 0 stops it. The
                        // timer object and its handler stay in place either way.
                        var IsOpen = Enable == 1 ? true : false;
                        if (IsOpen)
                        {
                            s_ControllerSampleTimer.Start();
                        }
                        else (s_ControllerSampleTimer).Stop();
                        return CommandResponse.Success;
                    }
                }
            }
            // Wrong parameter count, an Enable other than 0 or 1, or an interval outside 20 to
            // 60000 all end here.
            return new CommandResponse(CommandError.Illegal_command_parameter);
        }

        /// <summary>
        /// Runs on each timer tick, which System.Timers.Timer raises on a thread-pool thread. It
        /// pushes the current live value to the client that sent the stored request.
        /// </summary>
        private static void ControllerSampleUploader(object sender, System.Timers.ElapsedEventArgs e, CommandRequest request)
        {
            try
            {
                // Fetches fresh live data on every tick; nothing is cached between ticks.
                var result = API.ControllerAPI.GetNngLiveData();
                var Data = result.Value;
                // When the client is gone or closed, the tick sends nothing and the timer keeps
                // running.
                if (request.Request.Client != null && request.Request.Client.IsOpen)
                    request.Request.Send(Data.ToString());
            }
            catch (Exception ex)
            {
                // Exceptions from fetching or sending are logged and dropped, so one failed tick
                // does not stop later ticks.
                Obdalio.Log.LogHelper.Error(ex);
                return;
            }
        }

        /// <summary>
        /// 设置标准稳压/稳流判定参数
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>命令响应</returns>
        static CommandResponse SetStandardStabilitySetting(CommandRequest request)
        {
            // Fewer than two parameters is an out-of-range error; extra parameters are ignored.
            if (request.ParameterInfo.Params.Length < 2)
            {
                return new CommandResponse(ExecutionError.Execution_data_out_of_range);
            }
            else if (double.TryParse(request.ParameterInfo.Params[0], out var StabilityValue) && int.TryParse(request.ParameterInfo.Params[1], out var StabilitySecond))
            {
                // Backend refusal becomes Parameter_not_allowed, matching the fast setting
                // handler.
                if (NngClient.API.SettingThresholdAPI.SetStandardStabilitySetting(StabilityValue, StabilitySecond))
                    return CommandResponse.Success;
                else return new CommandResponse(ExecutionError.Parameter_not_allowed);
            }
            else
            {
                return new CommandResponse(ExecutionError.Execution_data_out_of_range);
            }
        }

        /// <summary>
        /// Reports the current factory diagnosis list as text. An empty or missing list replies
        /// with plain success.
        /// </summary>
        static CommandResponse DiagnosticFactoryData(CommandRequest request)
        {
            var model = NngClient.API.SystemAPI.GetFactoryDiagnosticLiveData();
            if (model == null || model.DiagnosisList == null || model.DiagnosisList.Count == 0)
            {
                return CommandResponse.Success;
            }
            else
            {
                // Builds a reply in which each diagnosis code becomes a message prefixed with '&'.
                var ErrorMesseage = new System.Text.StringBuilder();
                if (model?.DiagnosisList?.Count > 0)
                {
                    // The message table is chosen by board type. IXVOTRA boards use the pressure
                    // diagnosis table and every other board type uses the gas table, so the same
                    // code can give different text.
                    if (API.ControllerAPI.GetNngLiveData().BoardType == ControllerBoardType.IXVOTRA)
                    {
                        foreach (var item in model.DiagnosisList)
                        {
                            ErrorMesseage.Append("&").Append(Common.Dictionary.DiagnosisDic.GetMessage(item.ExceptionCode));
                        }
                    }
                    else
                    {
                        foreach (var item in model.DiagnosisList)
                        {
                            ErrorMesseage.Append("&").Append(Common.Dictionary.GasDiagnosicException.GetMessage(item.ExceptionCode));
                        }
                    }
                }
                // Drops the leading '&'. For example, two codes give "&msgA&msgB", which becomes
                // "msgA&msgB".
                if (ErrorMesseage.Length > 0)
                {
                    ErrorMesseage.Remove(0, 1);
                }
                else
                {
                    // The reply is "0" when no message text was appended.
                    ErrorMesseage.Append("0");
                }
                return new CommandResponse(ErrorMesseage.ToString());
            }
        }



        /// <summary>
        /// 始启动扩展接口测试
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>命令响应</returns>
        static CommandResponse DIAGnosticExtendTestStart(CommandRequest request)
        {
            // A false result from the backend when starting the extension interface test becomes
            // Parameter_not_allowed.
            if (!NngClient.API.SystemAPI.ExtendInterfaceTestStart())
                return new CommandResponse(ExecutionError.Parameter_not_allowed);
            return CommandResponse.Success;
        }

        /// <summary>
        /// 停止扩展接口测试
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>命令响应</returns>
        static CommandResponse DIAGnosticExtendTestStop(CommandRequest request)
        {
            // Stop mirrors start. This handler does not check whether a test was started first;
            // that is left to the backend.
            if (!NngClient.API.SystemAPI.ExtendInterfaceTestEnd())
                return new CommandResponse(ExecutionError.Parameter_not_allowed);
            return CommandResponse.Success;
        }





        /// <summary>
        /// Switches one extension interface output on or off. Expects exactly two parameters: an
        /// interface type and a state.
        /// </summary>
        static CommandResponse SetExtendState(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length != 2)
            {
                return new CommandResponse(ExecutionError.Execution_data_out_of_range);
            }
            var type = 0;

            // The type must be an integer from 0 to 5 inclusive before it is cast to
            // ExtendInterfaceType. For example, 6 or -1 gives Execution_data_out_of_range.
            if (!int.TryParse(request.ParameterInfo.Params[0], out type) || type < 0 || type > 5)
            {
                return new CommandResponse(ExecutionError.Execution_data_out_of_range);
            }
            // The state is compared as exact text, so only "0" and "1" pass; forms such as "1.0"
            // or " 1" are rejected.
            if (request.ParameterInfo.Params[1] != "0" && request.ParameterInfo.Params[1] != "1")
            {
                return new CommandResponse(ExecutionError.Execution_data_out_of_range);
            }
            var result = false;
            // "0" turns the output off and "1" turns it on.
            if (request.ParameterInfo.Params[1] == "0")
            {
                result = NngClient.API.SystemAPI.SetExtendInterfaceDOIsOn((Common.Enum.ExtendInterfaceType)type, false);
            }
            else
            {
                result = NngClient.API.SystemAPI.SetExtendInterfaceDOIsOn((Common.Enum.ExtendInterfaceType)type, true);
            }
            // A backend false becomes Parameter_not_allowed.
            return result ? CommandResponse.Success : new CommandResponse(ExecutionError.Parameter_not_allowed);

        }


        /// <summary>
        /// 启动排气测试
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>命令响应</returns>
        static CommandResponse DIAGnosticExhaustStart(CommandRequest request)
        {
            // Starts the exhaust test; backend refusal becomes Parameter_not_allowed.
            if (!NngClient.API.SystemAPI.SCPIExhaustStart())
                return new CommandResponse(ExecutionError.Parameter_not_allowed);
            return CommandResponse.Success;
        }

        /// <summary>
        /// 停止排气测试
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>命令响应</returns>
        static CommandResponse DIAGnosticExhaustStop(CommandRequest request)
        {
            // Stops the exhaust test, with the same error mapping as start.
            if (!NngClient.API.SystemAPI.SCPIExhaustStop())
                return new CommandResponse(ExecutionError.Parameter_not_allowed);
            return CommandResponse.Success;
        }

        /// <summary>
        /// Replies with the current pressure in kPa and the exhaust progress, as
        /// "&lt;value&gt;kPa,&lt;progress&gt;".
        /// </summary>
        static CommandResponse DIAGnosticExhaustState(CommandRequest request)
        {
            var data = API.ControllerAPI.GetLiveData();

            if (data == null)
                return new CommandResponse(ExecutionError.Parameter_not_allowed);
            string dataResult = string.Empty;
            // The live value is given in the unit named by data.UnitID. It must resolve to a
            // PressureUnit before it can be converted to kPa.
            var unit = Units.GetUnitById(data.UnitID) as PressureUnit;
            if (null == unit || unit == Unit.Empty)
            {
                return new CommandResponse(ExecutionError.Parameter_not_allowed);
            }

            // Progress is reported only while the controller status is ControlExhaust; in any
            // other state the second field is 0.
            if (data.ControlStatus == Common.Enum.ControllerRunningStatus.ControlExhaust)
            {
                dataResult = $"{API.ServiceAPI.UnitConvertToKPa(data.Value, unit)}kPa,{data.ControlExecutinngProgress}";
            }
            else
            {
                dataResult = $"{API.ServiceAPI.UnitConvertToKPa(data.Value, unit)}kPa,0";
            }

            return new CommandResponse(dataResult.ToString());
        }


        /// <summary>
        /// Screen检测
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>响应</returns>
        static CommandResponse ScreenCheck(CommandRequest request)
        {
            // Expects two integers: a check type (0 shut down, 1 start up, 2 open a sub-test, 3
            // read results) and a sub-test selector. The second parameter must be present even for
            // types that ignore it.
            if (request.ParameterInfo.Params.Length == 2)
            {
                var CheckType = int.Parse(request.ParameterInfo.Params[0]);
                var OpenCheckType = int.Parse(request.ParameterInfo.Params[1]);
                if (CheckType == 0)
                {
                    return NngClient.ScreenCheckAPI.ShutDownScreenCheck() ? CommandResponse.Success : new CommandResponse(ExecutionError.command_not_executed);

                }
                else if (CheckType == 1)
                {
                    return NngClient.ScreenCheckAPI.StartUpScreenCheck() ? CommandResponse.Success : new CommandResponse(ExecutionError.command_not_executed);

                }
                else if (CheckType == 2)
                {
                    // Starts as true, so a selector outside 0 to 4 calls no test and still replies
                    // with success.
                    bool opened = true;
                    if (OpenCheckType == 0)
                    {
                        opened = NngClient.ScreenCheckAPI.ScreenCheckMenuPage();
                    }
                    else if (OpenCheckType == 1)
                    {
                        opened = NngClient.ScreenCheckAPI.ScreenCheckDeadPixelTest();
                    }
                    else if (OpenCheckType == 2)
                    {
                        opened = NngClient.ScreenCheckAPI.ScreenCheckTouchTest();
                    }
                    else if (OpenCheckType == 3)
                    {
                        opened = NngClient.ScreenCheckAPI.ScreenCheckAudioTest();
                    }
                    else if (OpenCheckType == 4)
                    {
                        opened = NngClient.ScreenCheckAPI.ScreenCheckLightTest();
                    }
                    return opened ? CommandResponse.Success : new CommandResponse(ExecutionError.command_not_executed);
                }
                else if (CheckType == 3)
                {
                    // Reads the stored screen test results.
                    var ReturnData = NngClient.ScreenCheckAPI.ScreenCheckReadTestResult();
                    string dataResult = string.Empty;
                    // Joins the result integers with commas and no trailing comma. For example,
                    // results 1, 0, 1 become "1,0,1"; a count of zero gives an empty reply.
                    for (int i = 0; i < ReturnData.Count; i++)
                    {
                        if (i == ReturnData.Count - 1)
                        {
                            dataResult += $"{ReturnData.IntgerArrayValue[i]}";
                        }
                        else dataResult += $"{ReturnData.IntgerArrayValue[i]},";
                    }
                    return new CommandResponse(dataResult);
                }
            }
            // Wrong parameter count or a check type outside 0 to 3 ends here.
            return new CommandResponse(CommandError.Illegal_command_parameter);
        }


        /// <summary>
        /// Replies Illegal_command_parameter for every request and reads no parameters.
        /// </summary>
        static CommandResponse SetDiagnosticmGUID(CommandRequest request)
        {
            return new CommandResponse(CommandError.Illegal_command_parameter);
        }

        /// <summary>
        /// Replies Illegal_command_parameter for every request, like the setter above.
        /// </summary>
        static CommandResponse GetDiagnosticmGUID(CommandRequest request)
        {
            return new CommandResponse(CommandError.Illegal_command_parameter);
        }

        /// <summary>
        /// 设置产品名称
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        static CommandResponse SetDiagnosticmName(CommandRequest request)
        {
            // Needs exactly one parameter, which is passed to the backend unchanged. A wrong count
            // gives Parameter_not_allowed here, while the model and serial setters reply
            // Execution_data_out_of_range for the same case.
            if (request.ParameterInfo.Params.Length == 1)
            {
                var name = request.ParameterInfo.Params[0].ToString();

                if (API.SystemAPI.SetProductName(name))
                    return CommandResponse.Success;
                else return new CommandResponse(ExecutionError.Parameter_not_allowed);
            }
            else return new CommandResponse(ExecutionError.Parameter_not_allowed);
        }

        /// <summary>
        /// 获取产品名称
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        static CommandResponse GetDiagnosticmName(CommandRequest request)
        {
            // Reads the name from the host section of the product info; null product info becomes
            // Parameter_not_allowed.
            var value = API.SystemAPI.GetProductInfo();
            if (value != null)
            {
                return new CommandResponse(value.Host.Name);
            }
            else return new CommandResponse(ExecutionError.Parameter_not_allowed);
        }

        /// <summary>
        /// Needs exactly one parameter; the board ID text goes to the backend unchanged.
        /// </summary>
        static CommandResponse SetDiagnosticBoardID(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length == 1)
            {
                var BoardID = request.ParameterInfo.Params[0].ToString();

                if (API.SystemAPI.SetBoardID(BoardID))
                    return CommandResponse.Success;
                else return new CommandResponse(ExecutionError.Parameter_not_allowed);
            }
            else return new CommandResponse(ExecutionError.Parameter_not_allowed);
        }

        static CommandResponse GetDiagnosticBoardID(CommandRequest request)
        {
            // Replies with the board ID from the host section of the product info.
            var value = API.SystemAPI.GetProductInfo();
            if (value != null)
            {
                return new CommandResponse(value.Host.BoardID);
            }
            else return new CommandResponse(ExecutionError.Parameter_not_allowed);
        }

        /// <summary>
        /// Needs exactly one parameter; the factory name goes to the backend unchanged.
        /// </summary>
        static CommandResponse SetDiagnosticFactory(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length == 1)
            {
                var FactoryName = request.ParameterInfo.Params[0].ToString();

                if (API.SystemAPI.SetProductFactory(FactoryName))
                    return CommandResponse.Success;
                else return new CommandResponse(ExecutionError.Parameter_not_allowed);
            }
            else return new CommandResponse(ExecutionError.Parameter_not_allowed);
        }

        static CommandResponse GetDiagnosticmFactory(CommandRequest request)
        {
            // Replies with the factory name from the host section of the product info.
            var value = API.SystemAPI.GetProductInfo();
            if (value != null)
            {
                return new CommandResponse(value.Host.FactoryName);
            }
            else return new CommandResponse(ExecutionError.Parameter_not_allowed);
        }

        /// <summary>
        /// Needs exactly one parameter; the tag goes to the backend unchanged.
        /// </summary>
        static CommandResponse SetDiagnosticmTag(CommandRequest request)
        {
            if (request.ParameterInfo.Params.Length == 1)
            {
                var Tag = request.ParameterInfo.Params[0].ToString();

                if (API.SystemAPI.SetProductTag(Tag))
                    return CommandResponse.Success;
                else return new CommandResponse(ExecutionError.Parameter_not_allowed);
            }
            else return new CommandResponse(ExecutionError.Parameter_not_allowed);
        }

        static CommandResponse GetDiagnosticmTag(CommandRequest request)
        {
            // Replies with the tag from the host section of the product info.
            var value = API.SystemAPI.GetProductInfo();
            if (value != null)
            {
                return new CommandResponse(value.Host.Tag);
            }
            else return new CommandResponse(ExecutionError.Parameter_not_allowed);
        }

        /// <summary>
        /// 设置型号
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>命令响应</returns>
        static CommandResponse SetDiagnosticmModel(CommandRequest request)
        {
            // A wrong parameter count here gives Execution_data_out_of_range, and backend refusal
            // gives Parameter_not_allowed.
            if (request.ParameterInfo.Params.Length == 1)
            {
                var Model = request.ParameterInfo.Params[0];
                if (API.SystemAPI.SetProductMode(Model))
                    return CommandResponse.Success;
                else return new CommandResponse(ExecutionError.Parameter_not_allowed);
            }
            else return new CommandResponse(ExecutionError.Execution_data_out_of_range);
        }

        /// <summary>
        /// 获取型号
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>命令响应</returns>
        static CommandResponse GetDiagnosticmModel(CommandRequest request)
        {
            // Replies with the model from the host section of the product info.
            var value = API.SystemAPI.GetProductInfo();
            if (value != null)
            {
                return new CommandResponse(value.Host.Model);
            }
            else return new CommandResponse(ExecutionError.Parameter_not_allowed);
        }
        /// <summary>
        /// 设置序列号
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>命令响应</returns>
        static CommandResponse SetDiagnosticIDN(CommandRequest request)
        {
            // Needs exactly one parameter; the serial number goes to the backend unchanged.
            if (request.ParameterInfo.Params.Length == 1)
            {
                var sn = request.ParameterInfo.Params[0];
                if (API.SystemAPI.SetProductSN(sn))
                    return CommandResponse.Success;
                else return new CommandResponse(ExecutionError.Parameter_not_allowed);
            }
            else return new CommandResponse(ExecutionError.Execution_data_out_of_range);
        }

        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <param name="request">内容</param>
        /// <returns>命令响应</returns>
        static CommandResponse GetDiagnosticIDN(CommandRequest request)
        {
            // Replies with the serial number from the host section of the product info.
            var value = API.SystemAPI.GetProductInfo();
            if (value != null)
            {
                return new CommandResponse(value.Host.SN);
            }
            else return new CommandResponse(ExecutionError.Parameter_not_allowed);
        }

        /// <summary>
        /// 获取生产日期
        /// </summary>
        /// <param name="request">参数</param>
        /// <returns></returns>
        static CommandResponse GetMFRDate(CommandRequest request)
        {
            var value = NngClient.API.SystemAPI.GetProductInfo();
            if (value == null)
            {
                return new CommandResponse(ExecutionError.Parameter_not_allowed);
            }

            // A null or empty manufacture date is reported as "?" so the reply is never blank.
            var strValue = string.IsNullOrEmpty(value.Host.ManufactureDate) ? "?" : value.Host.ManufactureDate;

            return new CommandResponse(strValue);
        }

        /// <summary>
        /// 设置生产日期
        /// </summary>
        /// <param name="request">参数</param>
        /// <returns></returns>
        static CommandResponse SetMFRDate(CommandRequest request)
        {
            // At least one parameter is needed; only the first is used.
            if (request.ParameterInfo.Params.Length < 1)
                return new CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Execution_data_out_of_range);
            var date = request.ParameterInfo.Params[0];
            // Splits on '/', '-' or '.'. Input with fewer than three parts skips the range check
            // and is passed to the backend as given.
            var args = date.Split(new char[] { '/', '-', '.' });
            if (args.Length > 2)
            {
                // The first three parts are taken as year, month and day. int.Parse throws if any
                // of them is not an integer.
                var year = int.Parse(args[0]);
                var month = int.Parse(args[1]);
                var day = int.Parse(args[2]);
                // Year must be 1980 to 2099, month 0 to 12 and day 0 to 31, all inclusive. For
                // example, year 1979 or month 13 gives Illegal_command_parameter, while month 0
                // passes.
                if (year < 1980 || year > 2099 || month < 0 || month > 12 || day < 0 || day > 31)
                    return new CommandResponse(CommandError.Illegal_command_parameter);
            }

            // The original text is stored, not a normalized form of the parsed parts.
            if (NngClient.API.SystemAPI.SetProductManufactureDate(date))
                return CommandResponse.Success;

            return new CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Parameter_not_allowed);
        }

        /// <summary>
        /// 获取出厂日期
        /// </summary>
        /// <param name="request">参数</param>
        /// <returns></returns>
        static CommandResponse GetLFRDate(CommandRequest request)
        {
            var value = NngClient.API.SystemAPI.GetProductInfo();
            if (value == null)
            {
                return new CommandResponse(ExecutionError.Parameter_not_allowed);
            }

            // A null or empty ex-factory date is reported as "?".
            var strValue = string.IsNullOrEmpty(value.Host.ExfactoryDate) ? "?" : value.Host.ExfactoryDate;
            return new CommandResponse(strValue);
        }

        /// <summary>
        /// 设置出厂日期
        /// </summary>
        /// <param name="request">参数</param>
        /// <returns></returns>
        static CommandResponse SetLFRDate(CommandRequest request)
        {
            // Follows the same splitting and range rules as SetMFRDate.
            if (request.ParameterInfo.Params.Length < 1)
                return new CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Execution_data_out_of_range);
            var date = request.ParameterInfo.Params[0];
            var args = date.Split(new char[] { '/', '-', '.' });
            if (args.Length > 2)
            {
                var year = int.Parse(args[0]);
                var month = int.Parse(args[1]);
                var day = int.Parse(args[2]);
                if (year < 1980 || year > 2099 || month < 0 || month > 12 || day < 0 || day > 31)
                    return new CommandResponse(CommandError.Illegal_command_parameter);
            }

            // Passes the raw first parameter to the backend; backend refusal becomes
            // Parameter_not_allowed.
            if (NngClient.API.SystemAPI.SetProductExfactoryDate(request.ParameterInfo.Params[0]))
                return CommandResponse.Success;
            return new CommandResponse(Obdalio.Protocols.Scpi.ExecutionError.Parameter_not_allowed);
        }
    }
}
