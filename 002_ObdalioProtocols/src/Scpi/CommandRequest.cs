using System.Text;
using Obdalio.Comm.Server;

namespace Obdalio.Protocols.Scpi
{
    /// <summary>
    /// Handles a matched command and returns its reply or error code.
    /// </summary>
    public delegate CommandResponse OnCommandExecuteHandler(CommandRequest request);

    /// <summary>
    /// One command of a request line: header and parameters, and the request it came with.
    /// </summary>
    public class CommandRequest
    {
        /// <summary>
        /// The command's own text, as it stood between ';'
        /// </summary>
        public string Message { get; private set; }
        public IRequest Request { get; private set; }
        public RequestHeaderInfo HeaderInfo { get; private set; }
        public RequestParameterInfo ParameterInfo { get; private set; }

        public CommandRequest(string message, IRequest request, RequestHeaderInfo headerInfo, RequestParameterInfo parameterInfo)
        {
            Message = message;
            Request = request;
            HeaderInfo = headerInfo;
            ParameterInfo = parameterInfo;
        }

        /// <summary>
        /// Splits a line into commands at ';' outside quotes. As SCPI defines, a header without a leading ':' continues
        /// from the previous command's parent nodes ("MEAS:VOLT?;CURR?" asks MEAS:CURR?); a leading ':' starts at the
        /// root, and common commands ("*IDN?") neither use nor change that path.
        /// </summary>
        public static IEnumerable<CommandRequest> Parse(string msg, IRequest req)
        {
            var list = new List<CommandRequest>();
            if (string.IsNullOrEmpty(msg)) return list;
            string parent = string.Empty;
            foreach (string part in SplitOutsideQuotes(msg))
            {
                string text = part.Trim();
                if (text.Length == 0) continue;
                int pos = text.IndexOfAny(new[] { ' ', '\t' });
                string header = pos == -1 ? text : text.Substring(0, pos);
                string parameter = pos == -1 ? string.Empty : text.Substring(pos + 1).Trim();
                bool common = header.StartsWith('*');
                if (header.StartsWith(':')) header = header.Substring(1);
                else if (!common && parent.Length > 0) header = parent + ":" + header;
                var headerInfo = RequestHeaderInfo.Parse(header);
                if (!common) parent = headerInfo.ParentNodeTree;
                var parameterInfo = parameter.Length == 0 ? RequestParameterInfo.Empty : RequestParameterInfo.Parse(parameter);
                list.Add(new CommandRequest(text, req, headerInfo, parameterInfo));
            }
            return list;
        }

        private static IEnumerable<string> SplitOutsideQuotes(string msg)
        {
            var sb = new StringBuilder();
            char quote = '\0';
            foreach (char c in msg)
            {
                if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '"' || c == '\'') quote = c;
                else if (c == ';') { yield return sb.ToString(); sb.Clear(); continue; }
                sb.Append(c);
            }
            yield return sb.ToString();
        }
    }
}
