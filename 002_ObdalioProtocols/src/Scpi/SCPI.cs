/*
 * Runs a single-consumer command loop for a SCPI-style text protocol. Transports call
 * WriteToRequestQueue, which decodes each received buffer and appends it to a bounded list. A
 * background thread started by Initialize takes entries in arrival order and offers each one to an
 * optional external handler. Otherwise the entry goes through address parsing,
 * CommandRequest.Parse, matching in Commands and the command's handler. Responses are joined with
 * ';', optionally prefixed with a return address, and sent back through the same request object,
 * while failures are pushed into ErrorMgr. Unitialize stops the thread and clears the registered
 * commands and the error stack.
 */
using System.Net.Sockets;
using System.Text;
using Obdalio.Comm.Server;
using Obdalio.Protocols.Scpi.Command;

namespace Obdalio.Protocols.Scpi
{
    /// <summary>
    /// SCPI类
    /// </summary>
    public class SCPI
    {
        #region Internal Class

        /// <summary>
        /// 请求命令类
        /// </summary>
        public class Command
        {
            /// <summary>
            /// 请求命令消息
            /// </summary>
            public string Message
            {
                get;
                private set;
            }
            /// <summary>
            /// 请求命令 请求对象
            /// </summary>
            public IRequest Request
            {
                get;
                private set;
            }

            /// <summary>
            /// 构造
            /// </summary>
            /// <param name="msg">请求命令消息</param>
            /// <param name="request">请求命令 请求对象</param>
            public Command(string msg, IRequest request)
            {
                Message = msg;
                Request = request;
            }
        }

        #endregion

        #region delegate & event

        /// <summary>
        /// 日志委托
        /// </summary>
        /// <param name="type">触发日志的类型</param>
        /// <param name="message">日志消息</param>
        public delegate void LogFunctionHandler(Type type, string message);

        /// <summary>
        /// 请求命令处理委托
        /// </summary>
        /// <param name="message">请求命令消息</param>
        /// <param name="request">请求命令 请求对象</param>
        /// <param name="handled">请求命令是否已处理</param>
        /// <returns>如果处理请求命令成功，则返回true；否则返回false。 </returns>
        public delegate bool ProcessCommandHandler(string message, IRequest request, out bool handled);
        #endregion

        #region fields & property

        /// <summary>
        /// Non-null while the listening loop runs; Initialize and Unitialize check it so that
        /// neither starts a second thread nor stops the loop twice.
        /// </summary>
        private Thread? _ListeningThread = null;
        /// <summary>
        /// 记录请求命令日志
        /// </summary>
        internal LogFunctionHandler? LogInfo
        {
            get;
            private set;
        }
        /// <summary>
        /// 记录请求命令 异常日志
        /// </summary>
        internal LogFunctionHandler? LogError
        {
            get;
            private set;
        }
        /// <summary>
        /// 蜂鸣器操作方法
        /// </summary>
        internal Action? BeepAction
        {
            get;
            private set;
        }

        /// <summary>
        /// 本机地址 0-31
        /// </summary>
        public byte Address { get; set; } = 1;

        /// <summary>
        /// SCPI请求命令处理器集合
        /// </summary>
        public SCPICommandCollection Commands
        {
            get => _Commands;
        }
        private SCPICommandCollection _Commands = new SCPICommandCollection();

        /// <summary>
        /// 命令执行错误信息处理器
        /// </summary>
        public SCPIErrorManager ErrorMgr
        {
            get => _ErrorMgr;
        }
        /// <summary>
        /// 命令执行错误信息处理器
        /// </summary>
        public SCPIErrorManager _ErrorMgr = new SCPIErrorManager();
       
        #region Externals
        /// <summary>
        /// Signalled when a command is queued or on shutdown; the loop blocks on it only while the
        /// list is empty.
        /// </summary>
        private AutoResetEvent _ListenEvent = new AutoResetEvent(false);
        /// <summary>
        /// Checked at the top of each loop pass; Unitialize sets it before signalling the event, so
        /// the woken thread exits.
        /// </summary>
        private bool _ListenThreadExitFlag = false;
        /// <summary>
        /// Pending commands in arrival order, at most CommandRequestList_Size entries. Index 0 is
        /// the one being processed, and it stays in the list until processing finishes.
        /// </summary>
        private List<Command> _CommandList = new List<Command>();
        /// <summary>
        /// Guards _CommandList between the producer threads and the listening thread.
        /// </summary>
        private object syncObj = new object();
        /// <summary>
        /// An optional first-chance handler; when it reports handled, the built-in processing is
        /// skipped.
        /// </summary>
        private ProcessCommandHandler? ProcessCommandHandle { get; set; } = null;
        /// <summary>
        /// An optional replacement for InternalFormatResponse, called once per sub-command
        /// response.
        /// </summary>
        private Func<CommandRequest, CommandResponse, string>? FormatResponseHandle { get; set; } = null;
        #endregion

        /// <summary>
        /// 请求命令缓存队列大小
        /// </summary>
        public const int CommandRequestList_Size = 10;

        #endregion

        #region Public Function
        /// <summary>
        /// 构造
        /// </summary>
        public SCPI()
        {
        }
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="address">本地地址 0~31</param>
        public SCPI(byte address)
        {
            Address = address;
        }
        /// <summary>
        /// 载入
        /// </summary>
        public void Initialize()
        {
            // Calling again while running does nothing. The exit flag is reset so that a loop
            // started after Unitialize does not stop at once.
            if (_ListeningThread == null)
            {
                _ListenThreadExitFlag = false;
                _ListeningThread = new Thread(OnListenning);
                _ListeningThread.Start();
            }
        }
        /// <summary>
        /// 卸载
        /// </summary>
        public void Unitialize()
        {
            if (_ListeningThread != null)
            {
                // Order matters: set the flag, then wake the thread so that WaitOne returns and
                // the loop sees the flag. Join waits at most 100 ms before the reference is
                // dropped.
                _ListenThreadExitFlag = true;
                _ListenEvent.Set();
                _ListeningThread.Join(100);
                _ListeningThread = null;
                // A fresh event replaces the disposed one, so a later Initialize starts with an
                // unsignalled event.
                _ListenEvent.Dispose();
                _ListenEvent = new AutoResetEvent(false);
            }
            // Registered commands and queued errors are cleared even when no thread was running.
            Commands.Clear();
            ErrorMgr.ClearErrorStack();
        }
        /// <summary>
        /// 设置蜂鸣器操作方法AC
        /// </summary>
        /// <param name="beepAction"></param>
        public void SetBeepAction(Action beepAction)
        {
            BeepAction = beepAction;
        }
        /// <summary>
        /// 设置 日志输出委托
        /// </summary>
        /// <param name="logInfo">记录请求命令日志</param>
        /// <param name="logError">记录请求命令 异常日志</param>
        public void SetLogFunction(LogFunctionHandler? logInfo, LogFunctionHandler? logError)
        {
            LogInfo = logInfo;
            LogError = logError;
        }
        /// <summary>
        /// 设置 请求命令处理委托
        /// </summary>
        public void SetProcessCommandHandle(ProcessCommandHandler comandHandler)
        {
            ProcessCommandHandle = comandHandler;
        }
        /// <summary>
        /// 设置 格式化命令响应文本
        /// </summary>
        /// <param name="formatHandle">[请求命令,命令响应] - 命令响应文本</param>
        public void SetFormatResponseHandle(Func<CommandRequest, CommandResponse, string> formatHandle)
        {
            FormatResponseHandle = formatHandle;
        }
        /// <summary>
        /// 将消息放入 请求命令处理器集合 中
        /// </summary>
        /// <param name="request">实现请求命令的 请求对象</param>
        public void WriteToRequestQueue(IRequest request)
        {
            lock (syncObj)
            {
                if (request == null || request.RcvBuffer == null) return;
                // The whole buffer is decoded as UTF-8, then trimmed of whitespace and then of
                // NULs, so a zero-padded "*IDN?\0\0" becomes "*IDN?". Text that ends up empty is
                // not queued.
                string reqMsg = System.Text.Encoding.UTF8.GetString(
                    request.RcvBuffer, 0, request.RcvBuffer.Length);
                reqMsg = reqMsg.Trim().Trim('\0');
                if (string.IsNullOrEmpty(reqMsg)) return;
                // With 10 entries already pending, the request is dropped. The beep and the
                // Queue_overflow error entry happen only when a beep action has been set.
                if (_CommandList.Count < CommandRequestList_Size)
                {
                    _CommandList.Add(new Command(reqMsg, request));
                    // Wakes the listening thread if it is waiting on an empty list.
                    _ListenEvent.Set();
                }
                else
                {
                    if (BeepAction != null)
                    {
                        BeepAction();
                        ErrorMgr.PushErrorStack(
                            DeviceSpecificError.Queue_overflow);
                    }
                }
            }
        }
        /// <summary>
        /// 将消息放入 请求命令处理器集合 中
        /// </summary>
        /// <param name="requests">消息数组</param>
        public void WriteToRequestQueue(IRequest?[]? requests)
        {
            if (requests != null)
            {
                // Each element goes through the single-request overload, which skips null entries.
                foreach (var request in requests) WriteToRequestQueue(request);
            }
        }
        #endregion

        #region On Handle

        /// <summary>
        /// 监听命令
        /// </summary>
        void OnListenning()
        {
            while (!_ListenThreadExitFlag)
            {
                if (_CommandList.Count > 0)
                {
                    try
                    {
                        Command cmdMsg;
                        // The head entry is read under the lock but handled outside it, so
                        // producers can keep queuing while a handler runs.
                        lock (syncObj) cmdMsg = _CommandList[0];
                        bool handled = false;
                        // The external handler sees the message first. Its return value is
                        // ignored; only the handled flag decides whether built-in processing
                        // follows.
                        if (ProcessCommandHandle != null)
                        {
                            ProcessCommandHandle(cmdMsg.Message, cmdMsg.Request, out handled);
                        }
                        if (!handled)
                        {
                            // A false result (address error, unmatched header or missing handler)
                            // triggers the beep when one is set.
                            if (!InternalProcessCommand(cmdMsg.Message, cmdMsg.Request))
                            {
                                if (BeepAction != null) BeepAction();
                            }
                        }
                    }
                    catch (SocketException err)
                    {
                        // Exceptions from either path are logged and swallowed so the loop keeps
                        // running; socket errors also log their error code.
                        if (LogError != null) LogError(GetType(), 
                            $"SCPI: {err.Message}, {err.ErrorCode}");
                    }
                    catch (Exception err)
                    {
                        if (LogError != null) LogError(GetType(), $"SCPI: {err.Message}");
                    }
                    finally
                    {
                        // Removing the entry in finally dequeues it even when processing threw, so
                        // a failing command is not processed again.
                        lock (syncObj) _CommandList.RemoveAt(0);
                    }
                    // The queue size constant also serves as a 10 ms pause between commands.
                    Thread.Sleep(CommandRequestList_Size);
                }
                else
                {
                    // Blocks until WriteToRequestQueue or Unitialize signals the event.
                    _ListenEvent.WaitOne();
                }
            }
        }
        /// <summary>
        /// 内部处理命令方法
        /// </summary>
        bool InternalProcessCommand(string message, IRequest? request)
        {
            //命令拆分
            var ret = AnalyzeAddress(message, out var self, out string? self_tmp, out string? echo_address);
            // An address failure is logged, recorded as Command_address_error with the raw
            // message, and reported as false.
            if (!ret)
            {
                LogError?.Invoke(GetType(), $"messsage={message},command analyze address failed.");
                ErrorMgr.PushErrorStack(CommandError.Command_address_error, message);
                return false;
            }
            // Messages routed to another device are dropped without an error or a reply.
            if (!self) return true;
            // Only the address-stripped text is parsed, and the returned list is processed in
            // order.
            var cmdReqList = CommandRequest.Parse(self_tmp, request);
            bool ok = true;
            var cmdRespLits = new List<(CommandRequest, CommandResponse)>();
            foreach (var cmdReq in cmdReqList)
            {
                try
                {
                    //匹配命令
                    var cmdMatch = Commands.Match(cmdReq);
                    // An unmatched header, or a command without a handler, sets ok to false and
                    // stops the loop. No reply is then sent for the whole message, not even for
                    // sub-commands that already ran.
                    if (cmdMatch == null)
                    {
                        LogError?.Invoke(GetType(), $"messsage={cmdReq.Message},command match failed.");
                        ErrorMgr.PushErrorStack(CommandError.Command_header_error, cmdReq);
                        ok = false;
                        break;
                    }
                    //判断用户处理的命令文本是否有效
                    if (cmdMatch.Command.ExecuteHandle == null)
                    {
                        LogError?.Invoke(GetType(), $"messsage={cmdReq.Message},command ExecuteHandle is null.");
                        ErrorMgr.PushErrorStack(ExecutionError.Execution_error, cmdReq);
                        ok = false;
                        break;
                    }
                    //执行命令
                    var cmdResponse = cmdMatch.Command.ExecuteHandle(cmdReq);
                    // A null response pushes Execution_error but is still added below, so it keeps
                    // its place in the ';'-joined reply. The built-in formatter turns it into
                    // empty text.
                    if (cmdResponse == null)
                    {
                        ErrorMgr.PushErrorStack(ExecutionError.Execution_error, cmdReq);
                    }
                    else
                    {
                        //输出日志
                        if (LogInfo != null)
                        {
                            LogInfo!.Invoke(GetType(),
                                $"{DateTime.Now.ToString("HH:mm:ss")}: request={cmdReq.Message},response={cmdResponse.OutputString}");
                        }
                        //命令响应中的错误码输出
                        if (cmdResponse.ErrorCode != 0)
                        {
                            // A nonzero code in a returned response goes onto the error stack, and
                            // the response is still sent.
                            ErrorMgr.PushErrorStack(cmdResponse.ErrorCode, cmdReq);
                        }
                    }
                    cmdRespLits.Add((cmdReq, cmdResponse));
                }
                catch
                {
                    // Any exception from matching or execution is recorded as code -200 with the
                    // request text and stops the loop. However, ok stays true, so responses
                    // gathered before the exception are still sent.
                    string errMsg = ErrorMgr.FormatError(
                        -200, cmdReq);
                    ErrorMgr.PushErrorStack(errMsg);
                    break;
                }
            }
            if (ok && cmdRespLits.Count > 0)
            {
                StringBuilder respMessageBuilder = new StringBuilder();
                foreach (var rt in cmdRespLits)
                {
                    // Responses are joined with ';', so outputs "1.5" and "2" become "1.5;2".
                    if (respMessageBuilder.Length > 0) respMessageBuilder.Append(';');
                    string respMessage = string.Empty;
                    if (FormatResponseHandle != null)
                    {
                        respMessage = FormatResponseHandle(rt.Item1, rt.Item2);
                    }
                    else
                    {
                        respMessage = InternalFormatResponse(rt.Item1, rt.Item2);
                    }
                    //拼接结果
                    respMessageBuilder.Append(respMessage);
                }
                //根据返回地址加入标志                
                if (respMessageBuilder.Length > 0 && 
                    !string.IsNullOrEmpty(echo_address))
                {
                    respMessageBuilder.Insert(0, echo_address);
                }
                // The reply is sent once per message through the originating request; a null
                // request means no reply.
                request?.Send(respMessageBuilder.ToString());
            }
            return ok;
        }
        /// <summary>
        /// 对SCPI0.2协议寻址的解析
        /// </summary>
        /// <param name="message">请求的命令文本</param>
        /// <param name="isSelfMessage">请求的命令是自己命令集合中的命令</param>
        /// <param name="messageWithoutAddress">请求命令去掉地址标识后的文本</param>
        /// <param name="responseAddress">请求命令响应附加的返回地址</param>        
        /// <returns>解析成功返回true，否则返回false</returns>
        bool AnalyzeAddress(string message, out bool isSelfMessage,
            out string? messageWithoutAddress, out string? responseAddress)
        {
            // The defaults describe an unaddressed message: handled locally, text unchanged and
            // untrimmed, no reply prefix. The early returns below keep these defaults.
            isSelfMessage = true;
            messageWithoutAddress = message;
            responseAddress = string.Empty;

            message = message.Trim();
            //空消息
            if (string.IsNullOrEmpty(message))
            {
                return true;//解析成功，返回原始文本
            }
            //不带路由地址的消息，直接返回
            if (!message.StartsWith('@'))
            {
                return true;//解析成功，返回原始文本
            }
            //寻找第二个@位置，获取路由地址
            int pos = 1;
            // Scans for the closing '@' from index 1; for "@1:3@MEAS?" the scan stops at index 4.
            for (; pos < message.Length; pos++)
            {
                if (message[pos] == '@')
                {
                    break;
                }
            }
            //未找到第二个@，则对分析
            if (pos == message.Length)
            {
                // A missing closing '@', no text after it, or an empty address as in "@@X" each
                // mark the message as malformed.
                return false;
            }
            //“@”后面没有地址文本，返回解析失败
            if (pos == message.Length - 1)
            {
                return false;
            }
            //如果"@"后面的地址为""，表示地址不正确
            if (pos == 1)
            {
                return false;//不规范的寻址文本，默认返回为false
            }
            //拆分路由地址文本，例如：@3:8@s
            string addressText = message.Substring(1, pos - 1);
            //后续的命令文本
            messageWithoutAddress = message.Substring(pos + 1);

            // For "@1:3@MEAS?" the address text is "1:3" and the command text is "MEAS?". Fields
            // after a second ':' are ignored.
            var ts = addressText.Split(':');
            //正确的路由文本中包含“:”，例如：“3:8”，则分割后为2段
            if (ts.Length < 2)
            {
                return false;
            }
            //解析目标地址
            if (!byte.TryParse(ts[0], out byte dstAddress))
            {
                return false;
            }
            // 0 is rejected as a target, while 255 passes on as broadcast.
            if (dstAddress == 0)
            {
                return false;
            }
            //解析返回地址
            if (!byte.TryParse(ts[1], out byte srcAddress))
            {
                return false;
            }
            // The return address must be 1 to 254, since 0 and 255 are rejected.
            if (srcAddress == 0 || srcAddress == 255)
            {
                return false;
            }
            //非广播地址且非本机地址，不处理
            if (dstAddress != 255 && dstAddress != Address)
            {
                // A valid message for another address returns true with isSelfMessage false, so
                // the caller drops it without an error.
                isSelfMessage = false;
                return true;
            }
            // The reply prefix swaps the roles: with Address 1, "@1:3@..." gives "@3:1@". A
            // broadcast to 255 also answers with this device's own address.
            responseAddress = $"@{srcAddress}:{Address}@";
            return true;
        }

        /// <summary>
        /// 获取发送到请求发出端的响应文本
        /// </summary>
        /// <param name="cmdReq">请求命令对象</param>
        /// <param name="cmdResp">响应命令对象</param>
        string InternalFormatResponse(CommandRequest cmdReq, CommandResponse cmdResp)
        {
            // A null request or response, such as a handler returning null, gives an empty part in
            // the joined reply.
            if (cmdReq == null || cmdResp == null) return string.Empty;
            var reqHeader = cmdReq.HeaderInfo;
            // Echo requests repeat the original header, e.g. "VOLT:ECHO?,OK,1.5". On a nonzero
            // code they give "VOLT:ECHO?,ERROR," followed by the code and its quoted description.
            // Other requests return the handler output as is.
            if (cmdReq.HeaderInfo.IsEcho)
            {
                if (cmdResp.ErrorCode == 0)
                {
                    return $"{reqHeader.OriginalHeader},OK,{cmdResp.OutputString}";
                }
                else
                {
                    var errMessage = ErrorMgr.FormatError(cmdResp.ErrorCode);
                    return $"{reqHeader.OriginalHeader},ERROR,{errMessage}";
                }
            }
            else
            {
                return cmdResp.OutputString;
            }
        }
        #endregion
    }
}
