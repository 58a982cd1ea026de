/*
 * Sends iCPPI telegrams over a client and assembles the reply byte by byte in the calling thread.
 * Execute holds client.Locker for the whole exchange: it discards pending input, sends, then polls
 * every 20 ms, reading while bytes are available. It stops once a header-prefixed frame reaches
 * the length its own length field announces, or once the client stays silent longer than the
 * policy timeout. iCppiPolicy supplies that timeout and whether the reply is built together with
 * the sent function code.
 */
using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.Cppi
{

    #region 01_iCppi

    /// <summary>
    /// 此類別提供 iCPPI 通訊協定之指令傳輸介面
    /// </summary>
    public class iCppiDispatcher : IDispatcher
    {

        /// <summary>
        /// 取得客戶連線
        /// </summary>
        public ICommClient? Client { get { return _Client; } }

        /// <summary>
        /// 設定預設策略
        /// </summary>
        public IPolicy? DefaultPolicy
        {
            set
            {
                // Null passes through here; Execute then returns an empty iCppiTelegram, because
                // the policy is not an iCppiPolicy.
                _defaultPolicy = value!;
            }
            get
            {
                return _defaultPolicy;
            }
        }

        /// <summary>
        /// This stays null when the parameterless constructor is used; the overloads without a
        /// client argument then return an empty iCppiTelegram.
        /// </summary>
        ICommClient? _Client = null;
        IPolicy _defaultPolicy = new iCppiPolicy();

        /// <summary>
        /// 建構此物件實體
        /// </summary>
        public iCppiDispatcher()
        {
        }

        /// <summary>
        /// 建構此物件實體
        /// </summary>
        /// <param name="client">通訊用物件</param>
        public iCppiDispatcher(ICommClient client)
        {
            _Client = client;
        }

        /// <summary>
        /// 發送指令 <paramref name="command"/> 並指定以<seealso cref="DefaultPolicy"/>策略接收回應，<anchor cref="ICommand">詳細說明</anchor>
        /// </summary>
        /// <param name="command">發送的指令</param>
        /// <returns></returns>
        public IResponse Execute(ICommand command)
        {
            return Execute(_Client, command, DefaultPolicy);
        }

        /// <summary>
        /// 發送指令 <paramref name="command"/> 並指定接收策略為 <paramref name="policy"/>，<anchor cref="ICommand">詳細說明</anchor>
        /// </summary>
        /// <param name="command">發送指令</param>
        /// <param name="policy">指定執行方式</param>
        /// <returns></returns>
        public IResponse Execute(ICommand command, IPolicy policy)
        {
            return Execute(_Client, command, policy);
        }

        /// <summary>
        /// 供客戶連線  <paramref name="client"/>  以指定執行方式 <paramref name="policy"/>  發送指令 <paramref name="command"/>
        /// </summary>
        /// <param name="client">客戶連線</param>
        /// <param name="command">指令</param>
        /// <param name="policy">執行方式</param>
        public IResponse Execute(ICommClient client, ICommand command, IPolicy policy)
        {
            if (client is null)
            {
                // Invalid Parameter: 傳入參數物件不合法
                return new iCppiTelegram();
            }
            lock (client.Locker)
            {
                // 發送資料 + 接收回應處理，若指令物件、策略物件
                iCppiTelegram Res = new iCppiTelegram();

                // An open client, an iCppiTelegram command and an iCppiPolicy are all required;
                // otherwise nothing is sent.
                if (!(client is not null && client.IsOpen && command is iCppiTelegram _gram) || policy is not iCppiPolicy _policy)
                {
                    // Invalid Parameter: 傳入參數物件不合法
                    return Res;
                }
                List<byte> data = new List<byte>(64);

                // clear input buffer before output data
                client.DiscardInputBuffer();

                client.Send(_gram.Telegram);

                bool isHeaderOK = false;
                bool doRecv = false;
                int rcvLength = 0;

                int idleTime = Environment.TickCount;

                while (true)
                {
                    Thread.Sleep(20);

                    if (client.Available > 0)
                    {
                        // Reads one byte per call and tests for a complete frame after each one,
                        // so bytes past the frame stay unread.
                        while (client.Available > 0)
                        {
                            data.Add((byte)client.ReceiveByte());

                            rcvLength = data.Count;

                            // The header is tested only once, when the count equals HEADER.Length.
                            // If it does not match, isHeaderOK stays false and reading goes on
                            // until the timeout.
                            if (rcvLength == iCppiTelegram.HEADER.Length)
                            {
                                int endIndex = 0;
                                for (endIndex = 0; endIndex < rcvLength; endIndex++)
                                {
                                    if (data[endIndex] != iCppiTelegram.HEADER[endIndex])
                                    {
                                        break;
                                    }
                                }
                                if (rcvLength == endIndex)
                                    isHeaderOK = true;
                            }

                            // Bytes 8 and 9 hold a big-endian length, and the frame is complete
                            // when the count equals that length plus MIN_LENGTH_CRC. Example:
                            // 0x00, 0x05 gives 5, so reading stops at 5 + MIN_LENGTH_CRC bytes.
                            if (isHeaderOK && rcvLength >= 10)
                            {
                                int lengthValue = (UInt16)(((ushort)data[8]) << 8 | ((ushort)data[9]));
                                if (rcvLength == lengthValue + iCppiTelegram.MIN_LENGTH_CRC)
                                {
                                    doRecv = true;
                                    break;
                                }
                            }

                        }

                        // The idle clock restarts after each batch of received bytes, so the
                        // timeout limits silence between bytes, not the whole exchange.
                        idleTime = Environment.TickCount;
                    }

                    // Finished
                    if (doRecv)
                    {
                        break;
                    }

                    // Command timeout
                    int elapsed = Environment.TickCount - idleTime;
                    // The elapsed time is in milliseconds; the loop ends once silence exceeds the
                    // policy timeout.
                    if (elapsed >= 0)
                    {
                        if (elapsed > _policy.Timeout)
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (elapsed + int.MaxValue - int.MinValue > _policy.Timeout)
                        {
                            break;
                        }
                    }
                }

                // The reply is built from whatever was read, even after a timeout. With
                // IsFunctionCodeCheck set, the sent code is also passed to the telegram
                // constructor.
                Res = _policy.IsFunctionCodeCheck ? new iCppiTelegram(data, _gram.Code) : new iCppiTelegram(data);
                return Res;
            }
        }

    }

    /// <summary>
    /// iCPPI 通訊協定執行方式
    /// </summary>
    public class iCppiPolicy : IPolicy
    {

        /// <summary>
        /// iCPPI 通訊協定client.Available判斷逾時值
        /// </summary>
        public int Timeout
        {
            set
            {
                _timeout = value;
            }
            get { return _timeout; }
        }

        /// <summary>
        /// 是否進行接收資料判斷,不使用時，可用於監聽 burst 資料。
        /// </summary>
        public bool IsFunctionCodeCheck
        {
            set
            {
                _IsFunctionCodeCheck = value;
            }
            get { return _IsFunctionCodeCheck; }
        }

        /// <summary>
        /// iCPPI 通訊協定執行方式
        /// </summary>
        public iCppiPolicy() : this(200)
        {
        }

        /// <summary>
        /// Defaults are a 200 ms idle timeout and function-code checking turned on.
        /// </summary>
        int _timeout = 200;
        bool _IsFunctionCodeCheck = true;

        /// <summary>
        /// 設定 CPPI 通訊協定client.Available判斷逾時值<paramref name="timeoutMilliseconds"/>建構實例
        /// </summary>
        public iCppiPolicy(int timeoutMilliseconds)
        {
            Timeout = timeoutMilliseconds;
        }

        /// <summary>
        /// 設定是否進行接收資料判斷<paramref name="isFunctionCodeCheck"/>設定 CPPI 通訊協定client.Available判斷逾時值<paramref name="timeoutMilliseconds"/>建構實例
        /// </summary>
        public iCppiPolicy(int timeoutMilliseconds, bool isFunctionCodeCheck)
        {
            Timeout = timeoutMilliseconds;
            IsFunctionCodeCheck = isFunctionCodeCheck;
        }
    }
    #endregion
}
