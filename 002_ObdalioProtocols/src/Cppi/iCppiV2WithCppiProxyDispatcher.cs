using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.Cppi
{
    /// <summary>
    /// 透過 iCPPI 通訊器(<seealso cref="iCppiDispatcher"/>)轉發 iCPPI V2 電文之通訊器，可指定轉換 Target 位址，如：Global address
    /// </summary>
    /// <example> 建立 iCPPI Address 0x10 及 iCPPI Function Code 0x0024 之通訊器，轉換 Target 為 Global address。
    /// <code>
    /// IDispatcher _ivDispatcher = new iCppiV2WithCppiProxyDispatcher(_iDispatcher, 0x10, 0x0024, 0xff); 
    /// </code>
    /// </example>
    /// <example> 建立 iCPPI Address 0x10 及 iCPPI Function Code 0x0024 之通訊器，轉換 Target 為 0x80。
    /// <code>
    /// IDispatcher _ivDispatcher = new iCppiV2WithCppiProxyDispatcher(_iDispatcher, 0x10, 0x0024, 0x80); 
    /// </code>
    /// </example>
    public class iCppiV2WithCppiProxyDispatcher : IDispatcher
    {
        /// <summary>
        /// 通訊物件中目的地址
        /// </summary>
        byte ProxyAddress { set; get; }

        /// <summary>
        /// 通訊物件中功能代碼
        /// </summary>
        ushort ProxyFunCode { set; get; }

        /// <summary>
        /// 轉換 Target 位址，置於 iCPPI 電文 Object Info 的第一個位元組，其後接續 iCPPI V2 電文
        /// </summary>
        byte ForwardAddress { set; get; }

        /// <summary>
        /// 取得客戶連線
        /// </summary>
        public ICommClient? Client
        {
            get { return CppiDispatcher!.Client; }
        }

        /// <summary>
        /// 設定預設策略
        /// </summary>
        public IPolicy? DefaultPolicy
        {
            set
            {
                _defaultPolicy = value!;
            }
            get
            {
                return _defaultPolicy;
            }
        }

        iCppiDispatcher? CppiDispatcher { set; get; } = null;

        /// <summary>
        /// The default timeout is 1000 ms because each relayed exchange passes through the
        /// intermediate device.
        /// </summary>
        IPolicy _defaultPolicy = new iCppiV2Policy(1000);

        /// <summary>
        /// 接收資料暫存區
        /// </summary>
        private List<byte> data = new List<byte>(64);


        /// <summary>
        /// 建立 CPPI 與 iCPPI 設定值，以利 iCPPI 執行 CPPI指令
        /// </summary>
        /// <param name="cppiDispatcher">CPPI 通訊器物件，供 iCPPI V2 電文經由 CPPI 指令傳達</param>
        /// <param name="proxyAddress">CPPI 之 iCPPI 裝置位址</param>
        /// <param name="proxyFunCode">CPPI 之 iCPPI 功能代碼</param>
        /// <param name="forwardAddress">欲傳送 iCPPI V2 電文之轉換 Target</param>
        public iCppiV2WithCppiProxyDispatcher(iCppiDispatcher cppiDispatcher, byte proxyAddress, ushort proxyFunCode, byte forwardAddress)
        {
            this.CppiDispatcher = cppiDispatcher;
            this.ProxyAddress = proxyAddress;
            this.ProxyFunCode = proxyFunCode;
            this.ForwardAddress = forwardAddress;
        }

        /// <summary>
        /// 發送指令 <paramref name="command"/> 並指定以<seealso cref="DefaultPolicy"/>策略接收回應，<anchor cref="ICommand">詳細說明</anchor>
        /// </summary>
        /// <param name="command">發送的指令</param>
        /// <returns></returns>
        public IResponse Execute(ICommand command)
        {
            return Execute(CppiDispatcher!.Client!, command, DefaultPolicy!);
        }

        /// <summary>
        /// 發送指令 <paramref name="command"/> 並指定接收策略為 <paramref name="policy"/>，<anchor cref="ICommand">詳細說明</anchor>
        /// </summary>
        /// <param name="command">發送指令</param>
        /// <param name="policy">指定執行方式</param>
        /// <returns></returns>
        public IResponse Execute(ICommand command, IPolicy? policy)
        {
            return Execute(CppiDispatcher!.Client!, command, policy!);
        }

        /// <summary>
        /// 供客戶連線  <paramref name="client"/>  以指定執行方式 <paramref name="policy"/>  發送指令 <paramref name="command"/>
        /// </summary>
        /// <param name="client">客戶連線</param>
        /// <param name="command">指令</param>
        /// <param name="policy">執行方式</param>
        public IResponse Execute(ICommClient? client, ICommand command, IPolicy? policy)
        {
            // The client lock is taken here while the wrapped dispatcher takes the same lock
            // again. Monitor locks are reentrant on one thread, so this does not block.
            if (client is null) return new iCppiV2Telegram();
            lock (client.Locker)
            {
                // 發送資料 + 接收回應處理，若指令物件、策略物件
                iCppiV2Telegram Res = new iCppiV2Telegram();

                // A null policy falls back to DefaultPolicy before the type check.
                if (policy is null)
                    policy = DefaultPolicy;

                // Only the link owned by the wrapped V1 dispatcher is accepted, since sending goes
                // through that dispatcher and not this client.
                if (!(client is not null && client == CppiDispatcher!.Client && client.IsOpen && command is iCppiV2Telegram _gram) || policy is not iCppiV2Policy _policy)
                {
                    // Invalid Parameter: 傳入參數物件不合法
                    return Res;
                }

                // convert iCPPI V2 manual telegram to iCPPI V1 manual telegram

                byte[] iCPPI_V2_Telegram = _gram.Telegram!;

                // The V1 object info is ForwardAddress followed by the whole V2 telegram. A
                // 10-byte V2 frame gives 11 bytes.
                byte[] objectInfo = new byte[iCPPI_V2_Telegram.Length + 1];

                objectInfo[0] = ForwardAddress;
                System.Array.Copy(iCPPI_V2_Telegram!, 0, objectInfo, 1, iCPPI_V2_Telegram!.Length);

                /* Composite iCPPI V1 manual telegram process */
                iCppiTelegram command2iCPPI = new iCppiTelegram(ProxyAddress, ProxyFunCode, objectInfo);
                // Timeout and code check carry over. The V1 code check compares against
                // ProxyFunCode, not the V2 code.
                iCppiPolicy policy2iCPPI = new iCppiPolicy(_policy.Timeout, _policy.IsFunctionCodeCheck);
                iCppiTelegram iCPPIResult = (CppiDispatcher.Execute(command2iCPPI, policy2iCPPI) as iCppiTelegram)!;
                /* end of: Composite iCPPI V1 manual telegram */

                // receive OK response
                if (iCPPIResult!.Status == iCppiTelegramStatus.OK && iCPPIResult.Block!.Length > 0)
                {
                    // The V1 reply's object info is scanned for a V2 frame. Any leading bytes
                    // before CC DD, such as an address, are skipped by Parse.
                    return iCppiV2Telegram.Parse(new List<byte>(iCPPIResult.Block!));
                }
                else
                {
                    return new iCppiV2Telegram();
                }
            }
        }

    }
}
