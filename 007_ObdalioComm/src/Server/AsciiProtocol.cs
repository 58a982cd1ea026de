/*
 * Splits a byte stream into line-style requests ended by CR, LF or a zero byte, and wraps each as
 * an AsciiRequest that replies with a terminator appended. A server passes OnReceive its growing
 * receive buffer and the offset where new bytes begin. OnReceive returns the complete requests and
 * removes their bytes, leaving any unterminated tail for the next call. For serial clients it
 * briefly waits after a lone CR or LF to catch the second byte of a pair.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Obdalio.Comm.Client;
namespace Obdalio.Comm.Server
{
    public class AsciiProtocol : IProtocol
    {
        /// <summary>
        /// Dispatcher Action
        /// </summary>
        public Action<IRequest[]> Dispatcher { get; private set; }
        /// <summary>
        /// 结束符文本,会被解析该文本中的\n、\r为实际的回车/换行字符
        /// </summary>
        public string EndChar { get; private set; }

        /// <summary>
        /// 初始化一个新的AsciiProtocol类的实例
        /// </summary>
        /// <param name="dispatcher">转发器</param>
        public AsciiProtocol(Action<IRequest[]> dispatcher) : this(dispatcher, string.Empty)
        {

        }

        /// <summary>
        /// 初始化一个新的AsciiProtocol类的实例
        /// </summary>
        /// <param name="dispatcher">转发器</param>
        /// <param name="endchar">结束符文本,会被解析该文本中的\n、\r为实际的回车/换行字符</param>
        public AsciiProtocol(Action<IRequest[]> dispatcher, string endchar)
        {
            Dispatcher = dispatcher;
            // An empty value lets each request keep the terminator it actually arrived with; a
            // non-empty one replaces it for every request. A null argument throws here.
            EndChar = endchar.Replace("\\n", "\n").Replace("\\r", "\r");
        }

        /// <summary>
        /// OnReceive AsciiProtocol协议解析方法
        /// </summary>
        /// <param name="commClient">客户端</param>
        /// <param name="buffer">接收缓存区</param>
        /// <param name="offset">接收缓存区读取偏移</param>
        /// <returns>解析返回得到的请求(IRequest)</returns>
        public IRequest[] OnReceive(Obdalio.Comm.Client.ICommClient commClient, List<byte> buffer, int offset)
        {
            // lastPos starts at 0 rather than offset because bytes before offset are the previous
            // call's unterminated tail, so they begin the first request; scanning from offset
            // still works since that tail holds no terminator.
            int lastPos = 0;
            List<AsciiRequest> requests = new List<AsciiRequest>();
            AsciiRequest request = null;

            int buffLen = buffer.Count;

            for (var i = offset; i < buffLen; i++)
            {
                byte current = buffer[i];
                if (current == '\r' || current == '\n' || current == 0)
                {
                    int cmdLen = i - lastPos;
                    byte[] rcvBytes = buffer.GetRange(lastPos, cmdLen).ToArray();
                    lastPos = i + 1;
                    StringBuilder endChar = new StringBuilder();
                    endChar.Append((char)current);
                    if ((i + 1) < buffLen)   //持续判断换行符\n,\r或\n\r是否为0,没0就是设置为真正的终止符
                    {
                        byte next = buffer[i + 1];
                        // Example: for "AB\r\nCD", the request is "AB" with end "\r\n", and
                        // lastPos moves to 4 so "CD" stays in the buffer. Only one extra byte is
                        // absorbed, so "\r\n\r\n" yields "AB" followed by an empty request.
                        if (next == '\r' || next == '\n' || next == '\0')
                        {
                            if (current != 0 && next != 0)   //current非0且next非0,那么就说明是\n\r或\r\n两个终止符的合并
                                endChar.Append((char)next);
                            ++i;
                            ++lastPos;
                        }
                    }
                    request = new AsciiRequest(commClient, rcvBytes, string.IsNullOrEmpty(EndChar) ? endChar.ToString() : EndChar);
                    requests.Add(request);
                }
            }

            if (lastPos > 0)   //存在请求
            {
                buffer.RemoveRange(0, lastPos);   //移除掉使用过的数据,剩余数据将是组包后可能粘连下一个请求的头部
                if (commClient is XSerialClient serialClient && serialClient.Client != null)   //针对串口请求做的优化处理
                {
                    // Runs only when every byte was consumed and the last request ended in a
                    // single CR or LF. Its partner byte may still be arriving, and without this a
                    // split CR LF would produce an extra empty request on the next call.
                    if (buffer.Count == 0 && request != null && request.EndOfChars.Length == 1 && (request.EndOfChars[0] == '\n' || request.EndOfChars[0] == '\r'))
                    {
                        // About 1.5 characters of 11 bits each, that is 16.5 bits divided by the
                        // baud rate, in ms. At 9600 baud 16500/9600 = 1.72, truncated to 1 ms; at
                        // 115200 it is 0 ms.
                        int sleepMs = (int)(16500f / serialClient.Client.BaudRate);
                        System.Threading.Thread.Sleep(sleepMs);
                        if (serialClient.Available > 0)   //睡眠1.5个字符再检查串口弹出的字符是否为终止符,是的话就加入
                        {
                            // A CR or LF completes the last request's terminator; any other byte
                            // stays in the buffer as the start of the next request.
                            int c = serialClient.ReceiveByte();
                            if (c != -1)
                            {
                                if (c == '\n' || c == '\r')
                                    request.SetEndOfChars(request.EndOfChars + ((char)c).ToString());
                                else
                                    buffer.Add((byte)c);
                            }
                        }
                    }
                }
            }
            return requests.ToArray();
        }

    }


    public class AsciiRequest : IRequest
    {
        public ICommClient Client { get; private set; }
        public byte[] RcvBuffer { get; private set; }
        public string EndOfChars { get { return _EndOfChars; } private set { _EndOfChars = value; } }
        private string _EndOfChars = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsciiRequest"/> class.
        /// </summary>
        /// <param name="client"></param>
        /// <param name="rcvBytes"></param>
        /// <param name="endOfChars"></param>
        public AsciiRequest(ICommClient client, byte[] rcvBytes, string endOfChars)
        {
            Client = client;
            RcvBuffer = rcvBytes;
            EndOfChars = endOfChars;
        }

        internal void SetEndOfChars(string endOfChars)
        {
            EndOfChars = endOfChars;
        }

        /// <summary>
        /// Appends the terminator as UTF-8 bytes. A null buffer sends nothing, an empty one sends
        /// just the terminator, and a null Client drops the reply.
        /// </summary>
        public void Send(byte[] buffer)
        {
            if (buffer != null)
            {
                byte[] endbytes = null;
                if (!string.IsNullOrEmpty(EndOfChars))
                    endbytes = Encoding.UTF8.GetBytes(EndOfChars);
                var list = new List<byte>(buffer);
                if (endbytes != null)
                    list.AddRange(endbytes);
                Client?.Send(list.ToArray());
            }
        }

        /// <summary>
        /// Unlike the byte overload, a null or empty command sends nothing at all, not even the
        /// terminator.
        /// </summary>
        public void Send(string command)
        {
            if (!string.IsNullOrEmpty(command))
            {
                StringBuilder sb = new StringBuilder(command);
                sb.Append(EndOfChars);
                Client?.Send(Encoding.UTF8.GetBytes(sb.ToString()));
            }
        }
    }
}
