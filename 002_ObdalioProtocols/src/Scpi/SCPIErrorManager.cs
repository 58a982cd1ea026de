/*
 * Keeps a table of error codes and descriptions, plus a bounded stack of formatted error messages.
 * The constructor seeds the table with code 0 and the members of four error enums. Every
 * FormatError overload ends in an int form that produces text like code,"description" or
 * code,"description;command". The PushErrorStack overloads format and push, capping the stack at
 * MaxCountOfErrorStack, and PopErrorStack returns the newest entry or the no-error text.
 * GetErrorType classifies a code by its numeric range.
 */
namespace Obdalio.Protocols.Scpi
{
    /// <summary>
    /// SCPI错误信息管理
    /// </summary>
    public class SCPIErrorManager
    {
        #region internal Datas
        public const int NoError = 0;
        public const string Msg_NoError = "No error";
        public const string Msg_Unkown = "Unkown error";
        #endregion

        #region Properties
        /// <summary>
        /// 根据错误码获取描述
        /// </summary>
        /// <param name="errorCode">错误码</param>
        public string this[int errorCode]
        {
            get
            {
                // Codes missing from the table map to Msg_Unkown instead of throwing.
                if (_ErrorDic.TryGetValue(errorCode, out var value)) return value;
                return Msg_Unkown;
            }
        }
        private Stack<string> ErrorStack
        {
            get => _ErrorStack;
            set => _ErrorStack = value;
        }
        private Stack<string> _ErrorStack;
        /// <summary>
        /// 缓存的错误消息最大数量
        /// </summary>
        public int MaxCountOfErrorStack
        {
            get;
            private set;
        }
        #endregion

        #region internal Field
        private Dictionary<int, string> _ErrorDic = new Dictionary<int, string>();
        #endregion

        #region Public Function
        /// <summary>
        /// 构造
        /// </summary>
        public SCPIErrorManager()
        {
            MaxCountOfErrorStack = 20;
            // The capacity is one above the limit to hold the extra entry that PushErrorStack adds
            // when the limit is reached.
            ErrorStack = new Stack<string>(MaxCountOfErrorStack + 1);
            InitializeInternalErrorDictionary();
        }
        /// <summary>
        /// 注册枚举定义的所有错误
        /// </summary>
        /// <typeparam name="TEnum">枚举类型</typeparam>
        public void RegisterErrors<TEnum>() where TEnum : struct, Enum
        {
            var errors = Enum.GetValues<TEnum>();
            if (errors != null)
            {
                foreach (var err in errors)
                {
                    // Keys come from each value's GetHashCode(), and names have '_' replaced by
                    // spaces, so Queue_overflow is stored as "Queue overflow". A later enum value
                    // with the same key overwrites the earlier text.
                    _ErrorDic[err.GetHashCode()] = err.ToString().Replace('_', ' ');
                }
            }
        }
        /// <summary>
        /// 初始化内置的错误信息
        /// </summary>
        private void InitializeInternalErrorDictionary()
        {
            // Code 0 is added first so that the empty-stack text from PopErrorStack reads "No
            // error".
            _ErrorDic[NoError] = Msg_NoError;
            RegisterErrors<CommandError>();
            RegisterErrors<ExecutionError>();
            RegisterErrors<DeviceSpecificError>();
            RegisterErrors<QueryError>();
        }
        #region FormatError
        /// <summary>
        /// 根据命令对象请求，格式化错误码输出格式。
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="cmdReq">命令请求对象</param>
        /// <returns>格式化方法错误码输出文本。</returns>
        public string FormatError(int errorCode, CommandRequest cmdReq)
        {
            // Header and parameter text are joined with a space, and null parts become empty; e.g.
            // header "VOLT" and parameter "5" give "VOLT 5".
            string command = $"{cmdReq?.HeaderInfo?.OriginalHeader} {cmdReq?.ParameterInfo?.OriginParameter}";
            return FormatError(errorCode, command);
        }
        /// <summary>
        /// 根据错误码与命令对象请求文本，格式化错误码输出格式。
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="command">请求命令文本</param>
        /// <returns>格式化方法错误码输出文本。</returns>
        public string FormatError(int errorCode, string command)
        {
            // For code c with description d and command "VOLT 5", the result is c,"d;VOLT 5". The
            // description comes from the indexer, so unknown codes read "Unkown error".
            return $"{errorCode},\"{this[errorCode]};{command}\"";
        }
        /// <summary>
        /// 根据错误码，格式化错误码输出格式。
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <returns>格式化方法错误码输出文本。</returns>
        public string FormatError(int errorCode)
        {
            // The same form without the command part; e.g. 0 gives 0,"No error".
            return $"{errorCode},\"{this[errorCode]}\"";
        }
        /// <summary>
        /// 根据错误码描述文本与对应的命令对象请求，格式化错误码输出格式。
        /// </summary>
        /// <param name="error">格式化错误码</param>
        /// <param name="cmdReq">命令请求对象</param>
        /// <returns>格式化方法错误码输出文本。</returns>
        public string FormatError(CommandError error, CommandRequest cmdReq)
        {
            // The typed overloads cast the enum to int, so the enum values themselves are the
            // codes looked up in the table.
            return FormatError((int)error, cmdReq);
        }
        /// <summary>
        /// 根据错误码描述文本与请求命令文本，格式化错误码输出格式。
        /// </summary>
        /// <param name="error">格式化错误码</param>
        /// <param name="commmand">请求命令文本</param>
        /// <returns>格式化方法错误码输出文本。</returns>
        public string FormatError(CommandError error, string commmand)
        {
            return FormatError((int)error, commmand);
        }
        /// <summary>
        /// 根据错误码描述文本与对应的命令对象请求，格式化错误码输出格式。
        /// </summary>
        /// <param name="error">格式化错误码</param>
        /// <param name="cmdReq">命令请求对象</param>
        /// <returns>格式化方法错误码输出文本。</returns>
        public string FormatError(ExecutionError error, CommandRequest cmdReq)
        {
            return FormatError((int)error, cmdReq);
        }
        /// <summary>
        /// 根据错误码描述文本，格式化错误码输出格式。
        /// </summary>
        /// <param name="error">格式化错误码</param>
        /// <returns>格式化方法错误码输出文本。</returns>
        public string FormatError(DeviceSpecificError error)
        {
            return FormatError((int)error);
        }
        /// <summary>
        /// 根据错误码描述文本与对应的命令对象请求，格式化错误码输出格式。
        /// </summary>
        /// <param name="error">格式化错误码</param>
        /// <param name="cmdReq">命令请求对象</param>
        /// <returns>格式化方法错误码输出文本。</returns>
        public string FormatError(QueryError error, CommandRequest cmdReq)
        {
            return FormatError((int)error, cmdReq);
        }
        #endregion
        #region PushErrorStack
        /// <summary>
        /// 将错误加入错误列表
        /// </summary>
        /// <param name="errorCode">错误码</param>
        public void PushErrorStack(int errorCode)
        {
            // Each push formats first, so the stack holds finished text rather than codes.
            PushErrorStack(FormatError(errorCode));
        }
        /// <summary>
        /// 将错误加入错误列表
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="cmdReq">命令请求对象</param>
        public void PushErrorStack(int errorCode, CommandRequest cmdReq)
        {
            PushErrorStack(FormatError(errorCode, cmdReq));
        }
        /// <summary>
        /// 将错误加入错误列表
        /// </summary>
        /// <param name="error">错误码描述</param>
        /// <param name="cmdReq">命令请求对象</param>
        public void PushErrorStack(CommandError error, CommandRequest cmdReq)
        {
            PushErrorStack(FormatError(error, cmdReq));
        }
        /// <summary>
        /// 将错误加入错误列表
        /// </summary>
        /// <param name="error">错误码描述</param>
        /// <param name="commmand">请求命令文本</param>
        public void PushErrorStack(CommandError error, string commmand)
        {
            PushErrorStack(FormatError(error, commmand));
        }
        /// <summary>
        /// 将错误加入错误列表
        /// </summary>
        /// <param name="error">错误码描述</param>
        /// <param name="cmdReq">命令请求对象</param>
        public void PushErrorStack(ExecutionError error, CommandRequest cmdReq)
        {
            PushErrorStack(FormatError(error, cmdReq));
        }
        /// <summary>
        /// 将错误加入错误列表
        /// </summary>
        /// <param name="error">错误码描述</param>
        public void PushErrorStack(DeviceSpecificError error)
        {
            PushErrorStack(FormatError(error));
        }
        /// <summary>
        /// 将错误加入错误列表
        /// </summary>
        /// <param name="error">错误码描述</param>
        /// <param name="cmdReq">命令请求对象</param>
        public void PushErrorStack(QueryError error, CommandRequest cmdReq)
        {
            PushErrorStack(FormatError(error, cmdReq));
        }
        /// <summary>
        /// 将错误加入错误列表
        /// </summary>
        /// <param name="errorMessage">错误描述文本</param>
        public void PushErrorStack(string errorMessage)
        {
            // Below the limit, or with a limit of 0 meaning no cap, the message is pushed. At
            // exactly 20 entries a formatted -350 entry is pushed instead, making 21. After that,
            // further messages are discarded until entries are popped.
            if (MaxCountOfErrorStack == 0 ||
                _ErrorStack.Count < MaxCountOfErrorStack)
            {
                _ErrorStack.Push(errorMessage);
            }
            else if (_ErrorStack.Count == MaxCountOfErrorStack)
            {
                _ErrorStack.Push(FormatError(-350));
            }
        }
        #endregion
        /// <summary>
        /// 从错误列表里弹出错误。等同于Pop()
        /// </summary>
        public string PopErrorStack()
        {
            string message;
            // Returns the most recently pushed entry first, since the store is a stack. An empty
            // stack yields the formatted code 0 text.
            if (_ErrorStack.Count != 0)
            {
                _ErrorStack.TryPop(out message);
            }
            else
            {
                message = FormatError(NoError);
            }
            return message;
        }
        /// <summary>
        /// 清空错误列表
        /// </summary>
        public void ClearErrorStack()
        {
            // Drops every stored entry, including the -350 entry, so pushes are accepted again.
            _ErrorStack.Clear();
        }
        #endregion

        #region Static Function
        /// <summary>
        /// 获取错误码类型
        /// </summary>
        /// <param name="errorCode">错误码</param>
        public static ErrorType GetErrorType(int errorCode)
        {
            // Ranges are inclusive: -200 to -299 is execution, -300 to -399 device-specific and
            // -400 to -499 query. Anything else, including 0, positive codes and -100 to -199,
            // falls to CommandError; e.g. -222 gives ExecutionError.
            if (errorCode <= -200 && errorCode >= -299) return ErrorType.ExecutionError;
            else if (errorCode <= -300 && errorCode >= -399) return ErrorType.DeviceSpecificError;
            else if (errorCode <= -400 && errorCode >= -499) return ErrorType.QueryError;
            else return ErrorType.CommandError;
        }
        #endregion
    }
}
