/*
 * Splits a request header into the flags and text forms that command lookup needs. Parse trims the
 * text, strips a trailing '?' (query) and then a trailing ':ECHO' in any case (echo), and hands
 * the rest to the constructor. The constructor lowercases that text and derives the root node and
 * the parent path from it. The numeric-suffix map and the matched command header are filled in
 * later through the internal setters, so the indexer and CommandHeader only carry real values
 * after that.
 */
using Obdalio.Protocols.Scpi.Command;

namespace Obdalio.Protocols.Scpi
{
    /// <summary>
    /// 请求命令中的命令头解析后生成的对象信息
    /// </summary>
    public class RequestHeaderInfo
    {
        /// <summary>
        /// 是否查询命令
        /// </summary>
        public bool IsQuery
        {
            get;
            private set;
        }
        /// <summary>
        /// 是否Echo命令
        /// </summary>
        public bool IsEcho
        {
            get;
            private set;
        }
        /// <summary>
        /// 根节点文本
        /// </summary>
        public string RootNodeText
        {
            get;
            private set;
        }
        /// <summary>
        /// 父节点树文本
        /// </summary>
        public string ParentNodeTree
        {
            get;
            private set;
        }
        /// <summary>
        /// 命令头原始文本
        /// </summary>
        public string OriginalHeader
        {
            get;
            private set;
        }
        /// <summary>
        /// 处理过的，带问号的命令头文本
        /// </summary>
        public string PreporcessedHeaderWithQueryFlag
        {
            get;
            private set;
        }
        /// <summary>
        /// 处理过的，不带问号的命令头文本
        /// </summary>
        public string PreporcessedHeaderWithoutQueryFlag
        {
            get;
            private set;
        }
        /// <summary>
        /// 取节点文本对应的数字后缀，带后缀的命令参考：SCPICommand.HeaderFormat
        /// </summary>
        /// <param name="nodeText">命令节点文本（例如：“CURRents”）</param>
        public int this[string nodeText]
        {
            get
            {
                // The lookup lowercases the node text, so the map needs lowercase keys to match. A
                // missing map or key gives 1; e.g. this["CURR"] returns 1 until
                // SetNumericSuffixDic supplies a map holding "curr" with 2.
                if (_NodeNumericSuffix != null &&
                    _NodeNumericSuffix.TryGetValue(nodeText.ToLower(), out int suffix))
                {
                    return suffix;
                }
                return 1;
            }
        }
        private Dictionary<string, int> _NodeNumericSuffix = null;
        /// <summary>
        /// 实际执行命令的对象
        /// </summary>
        public SCPICommandHeader CommandHeader
        {
            get;
            private set;
        }
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="isEcho">是否Echo命令</param>
        /// <param name="isQuery">是否查询命令</param>
        /// <param name="header">请求命令头文本(已经过大小写转换)</param>
        /// <param name="preprocessedHeader">已预处理的命令头文本</param>
        public RequestHeaderInfo(
            bool isEcho, 
            bool isQuery, 
            string header, string preprocessedHeader)
        {
            IsEcho = isEcho;
            IsQuery = isQuery;
            OriginalHeader = header;

            // Lowercasing here makes every derived field case-insensitive; e.g. preprocessed
            // "MEAS:VOLT:DC" with isQuery true gives "meas:volt:dc?" and "meas:volt:dc".
            preprocessedHeader = preprocessedHeader.ToLower();
            PreporcessedHeaderWithQueryFlag = IsQuery ? preprocessedHeader + '?' : preprocessedHeader;
            PreporcessedHeaderWithoutQueryFlag = preprocessedHeader;

            // The root is the text before the first ':' and the parent path is the text before the
            // last ':'. So "meas:volt:dc" yields "meas" and "meas:volt", while a single node
            // "volt" leaves both empty.
            int pos = preprocessedHeader.IndexOf(':');
            if (pos != -1)
            {
                RootNodeText = preprocessedHeader.Substring(0, pos);
            }
            else
            {
                RootNodeText = string.Empty;
            }
            pos = preprocessedHeader.LastIndexOf(':');
            if (pos != -1)
            {
                ParentNodeTree = preprocessedHeader.Substring(0, pos);
            }
            else
            {
                ParentNodeTree = string.Empty;
            }
        }
        internal void SetNumericSuffixDic(Dictionary<string, int> suffixDic)
        {
            _NodeNumericSuffix = suffixDic;
        }
        internal void SetCommandHeader(SCPICommandHeader cmdHeader)
        {
            CommandHeader = cmdHeader;
        }
        /// <summary>
        /// 解析命令头
        /// </summary>
        /// <param name="reqCmdHeader">请求命令头文本</param>
        public static RequestHeaderInfo Parse(string reqCmdHeader)
        {
            bool isQuery = false;
            bool isEcho = false;
            // OriginalHeader keeps this trimmed text with its '?' and ':ECHO' still attached, and
            // echo responses repeat that text.
            reqCmdHeader = reqCmdHeader.Trim();
            string header = reqCmdHeader;

            //移除命令查询标志
            int headerLen = header.Length;
            // The '?' is removed before the echo check, so ':ECHO' is found only when it sits just
            // before the '?'; e.g. "volt:echo?" is both a query and an echo, leaving "volt".
            if (header.EndsWith('?'))
            {
                isQuery = true;
                header = header.Remove(headerLen - 1);
                headerLen--;
            }
            //移除命令Echo标志
            if (headerLen > 5)
            {
                // The strict length > 5 test means a header that is exactly ":ECHO" is not
                // stripped. The compare ignores case and looks only at the last five characters,
                // so "MEAS:echo" becomes "MEAS".
                if (String.Compare(
                    ":ECHO", 0, header, headerLen - 5, 5, true) == 0)
                {
                    isEcho = true;
                    header = header.Remove(headerLen - 5);
                }
            }
            return new RequestHeaderInfo(isEcho, isQuery, reqCmdHeader, header);
        }
    }
}
