/*
 * Receives iCPPI V2 frames in the background through the client's data-received event, and answers
 * command calls by polling what that handler has collected. Each event appends the available bytes
 * to a shared receive list and cuts out every complete frame. Frames whose function code equals
 * ContinousCode go to a bounded burst list, which the ReadBurst methods read. All other frames go
 * to a command-response list. Execute clears that response list, sends the telegram, then polls
 * every 20 ms for the newest response carrying the sent code until the policy timeout. Each list
 * has its own lock, so the event thread and callers can run at the same time.
 */
using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.Cppi
{
    /// <summary>
    /// 提供非同步(async)執行的 iCppi V2 通訊藉由 Client 多執行緒機制(<seealso cref="IDataReceivedEventSupport"/>)運作
    /// </summary>
    public class AsyncICppiV2Dispatcher : IDispatcher
    {

        #region Public Properties

        /// <summary>
        /// 取得預設 Client 通訊物件
        /// </summary>
        public ICommClient? Client { get { return _Client; } }

        /// <summary>
        /// 設定發送指令時使用的預設<seealso cref="IPolicy"/>
        /// </summary>
        public IPolicy? DefaultPolicy
        {
            set
            {
                // Null passes through here; Execute then sees a policy that is not an
                // iCppiV2Policy and returns an empty telegram without sending.
                _defaultPolicy = value!;
            }
            get
            {
                return _defaultPolicy;
            }
        }
        #endregion
        #region CodeContinousCode

        /// <summary>
        /// 取得或設定 Code 1000-1127 Continous Code 定義
        /// </summary>
        /// <remarks>參考 Code 1000-1127 Continous Code 定義，供 iCPPI V2 輔助辨識區分 sCommandReply 指令</remarks>
        public ushort ContinousCode
        {
            set
            {
                // A new value applies to frames the receive handler routes after the change;
                // frames already stored stay in the list they were put in.
                _continousCode = value;
            }
            get { return _continousCode; }
        }

        ICommClient? _Client = null;
        IPolicy _defaultPolicy = new iCppiV2Policy();
        /// <summary>
        /// Holds bytes received but not yet cut into frames; it is also the lock object for parsing
        /// and ClearReceived.
        /// </summary>
        List<byte> _RcvList = new List<byte>();
        /// <summary>
        /// Holds non-burst frames. Execute clears it before each send, so it holds only frames that
        /// arrived during the current command.
        /// </summary>
        List<iCppiV2Telegram> _CommandResponses = new List<iCppiV2Telegram>(8);
        object _syncBurstDataListObj = new object();
        /// <summary>
        /// Holds frames whose function code equals ContinousCode, guarded by _syncBurstDataListObj.
        /// </summary>
        List<iCppiV2Telegram> _BurstDataList = new List<iCppiV2Telegram>();
        ushort _continousCode;
        int _RcvBufferMaxLength = 10240;
        int _BurstDataListCapactity = 200;

        #endregion

        /// <summary>
        /// 建構此物件實體
        /// </summary>
        /// <param name="client">通訊用物件</param>
        /// <param name="continousCode">Code 1000-1127 Continous Code 定義</param>
        public AsyncICppiV2Dispatcher(ICommClient client, ushort continousCode)
        {
            _Client = client;
            _continousCode = continousCode;
            // The pattern match both checks and subscribes. Without the event no responses could
            // ever arrive, so construction fails instead.
            if (client is IDataReceivedEventSupport _client)
                _client.OnDataReceived += _Client_OnDataReceived;
            else
                throw new PlatformNotSupportedException("client(ICommClient) is not inherit IDataReceivedEvent interface.");
        }


        /// <summary>
        /// 取得或設定 RcvBuffer 最多存放資料量, 預設 10KB
        /// </summary>
        public int RcvBufferMaxLength
        {
            get { return _RcvBufferMaxLength; }
            set { _RcvBufferMaxLength = value; }
        }

        /// <summary>
        /// 取得或設定 BurstDataList 容量大小(最大數量), 若 <see cref="_BurstDataList"/> 容量大小已達此設置大小，則會以新資料覆蓋最後一筆資料
        /// </summary>
        public int BurstDataListMaxCapactity
        {
            get { return _BurstDataListCapactity; }
            set
            {
                // Values outside 1 to 999 are ignored, and the previous capacity stays.
                if (value > 0 && value < 1000)
                    _BurstDataListCapactity = value;
            }
        }

        private void _Client_OnDataReceived(ICommClient client)
        {
            // The lock covers the whole if/else, so parsing never interleaves with ClearReceived
            // on the same list.
            lock (_RcvList)
            if (!_Client!.IsOpen)
            {
                // A closed link drops any partial frame, so old bytes are not joined to later
                // data.
                _RcvList.Clear();
            }
            else
            {
                int len = client.Available;
                if (len > 0)
                {
                    byte[] RcvBuffer = new byte[len];
                    int rcv_count = client.Receive(RcvBuffer, 0, len);

                    if (rcv_count > 0)
                    {
                        // Checked before appending. Once the stored bytes pass the limit, the
                        // whole backlog, including any partial frame, is discarded.
                        if (_RcvList.Count > RcvBufferMaxLength)
                        {
                            _RcvList.Clear();
                        }
                        _RcvList.AddRange(RcvBuffer);

                        // _part1stIndex is where the current candidate frame starts; _RemoveCnt
                        // counts the leading bytes already consumed by complete frames.
                        int _part1stIndex = 0;
                        int _RemoveCnt = 0;
                        ushort _funCode = 0;
                        bool _headerOk = false;
                        bool _lengthOK = false;
                        iCppiV2TelegramType _tType = iCppiV2TelegramType.None;

                        // The scan covers every stored byte, including bytes kept from earlier
                        // events, so a frame split across reads is rebuilt here. endIndex is the
                        // number of bytes from the list start through i.
                        for (int i = 0; i < _RcvList.Count; i++)
                        {
                            int endIndex = i + 1;

                            // Compares the bytes from the candidate start against HEADER. On the
                            // first mismatch the start moves forward by one, and the compare runs
                            // again on the next iteration.
                            if (endIndex >= iCppiV2Telegram.HEADER.Length && !_headerOk)
                            {
                                int j;
                                for (j = _part1stIndex; j < endIndex; j++)
                                {
                                    if (_RcvList[j] != iCppiV2Telegram.HEADER[j - _part1stIndex])
                                    {
                                        _part1stIndex++;
                                        break;
                                    }
                                }
                                if (j == endIndex)
                                    _headerOk = true;
                            }

                            // When the control byte at candidate offset 3 arrives, its bit 0
                            // selects Standard or Expand, with the same cast iCppiV2Telegram.Type
                            // uses.
                            if (endIndex == iCppiV2Telegram.HEADER.Length + _part1stIndex + 2)
                                _tType = (iCppiV2TelegramType)(_RcvList[iCppiV2Telegram.HEADER.Length + _part1stIndex + 1] & 0x01);

                            if (_headerOk)
                            {
                                // For a Standard frame, the length byte is at offset 5 and the
                                // total is length + 7 (header, address, control, code, length,
                                // CRC8). Example: a length byte of 3 completes the frame at 10
                                // bytes from the candidate start.
                                if (_tType == iCppiV2TelegramType.Standard &&
                                    endIndex >= (6 + _part1stIndex) &&
                                    endIndex == (_RcvList[5 + _part1stIndex]) + 7 + _part1stIndex)
                                {
                                    _funCode = _RcvList[4 + _part1stIndex];
                                    _lengthOK = true;
                                }
                                else if (_tType == iCppiV2TelegramType.Expand &&
                                    endIndex >= (8 + _part1stIndex) &&
                                    endIndex == ((_RcvList[6 + _part1stIndex] << 8) | (_RcvList[7 + _part1stIndex])) + 10 + _part1stIndex)
                                {
                                    _funCode = (ushort)(((_RcvList[4 + _part1stIndex] << 8) | (_RcvList[5 + _part1stIndex])) & 0x7fff);
                                    _lengthOK = true;
                                }
                            }

                            if (_headerOk & _lengthOK)
                            {
                                // The frame bytes are copied into a new telegram. No CRC check
                                // happens here; readers use Status for that.
                                iCppiV2Telegram gram = new iCppiV2Telegram(_RcvList.GetRange(_part1stIndex, endIndex - _part1stIndex));

                                // Burst frames never enter _CommandResponses, so Execute cannot
                                // take one as a reply.
                                if (_funCode == ContinousCode)
                                    AddBurstData(gram);
                                else
                                    lock (_CommandResponses) _CommandResponses.Add(gram);

                                // Resets the flags and starts the next candidate right after this
                                // frame, recording how far the list is consumed.
                                _headerOk = false; _lengthOK = false;
                                _part1stIndex = endIndex;
                                _RemoveCnt = endIndex;
                            }
                        }

                        // Only complete frames are removed; a trailing partial frame stays at the
                        // head of the list for the next event.
                        if (_RemoveCnt > 0)
                        {
                            _RcvList.RemoveRange(0, _RemoveCnt);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// When the list is full, the newest frame overwrites the last slot, so the list keeps its
        /// oldest entries plus the latest one.
        /// </summary>
        private void AddBurstData(iCppiV2Telegram burstTelegram)
        {
            lock (_syncBurstDataListObj)
            {
                int _cnt = _BurstDataList.Count;
                if (_cnt < BurstDataListMaxCapactity)
                    _BurstDataList.Add(burstTelegram);
                else
                    _BurstDataList[_cnt - 1] = burstTelegram;
            }
        }

        /// <summary>
        /// 取得最近<c>(<seealso cref="_BurstDataList"/>最後一筆)</c>突發事件資料並清除至空集合，若<seealso cref="_BurstDataList"/>為空集合則回傳空電文
        /// </summary>
        public iCppiV2Telegram ReadLastBurstData()
        {
            return ReadLastBurstData(true);
        }

        /// <summary>
        /// 取得最近<c>(<seealso cref="_BurstDataList"/>最後一筆)</c>突發事件資料，若<seealso cref="_BurstDataList"/>為空集合則回傳空電文，且可設定取出後是否清空(至空集合)內容
        /// </summary>
        /// <param name="isClear">指定取出後是否清空內容</param>
        /// <returns></returns>
        public iCppiV2Telegram ReadLastBurstData(bool isClear)
        {
            lock (_syncBurstDataListObj)
            {
                // This default telegram is what callers get when nothing is stored.
                iCppiV2Telegram gram = new iCppiV2Telegram();

                if (_BurstDataList.Count > 0)
                {
                    gram = _BurstDataList[_BurstDataList.Count - 1];
                    // Clearing drops every stored burst, not only the one returned.
                    if (isClear) _BurstDataList.Clear();
                }

                return gram;
            }
        }

        /// <summary>
        /// 讀取突發事件資料<c>_BurstDataList</c>，收集到的資料後將清除至空集合
        /// </summary>
        public List<iCppiV2Telegram> ReadBurstDataList()
        {
            lock (_syncBurstDataListObj)
            {
                // Copies and empties the list under one lock, so each burst is handed out once.
                List<iCppiV2Telegram> _reList = new List<iCppiV2Telegram>(_BurstDataList);
                _BurstDataList.Clear();

                return _reList;
            }
        }

        /// <summary>
        /// 將儲存至暫存區之資料清空至空集合
        /// </summary>
        public void ClearReceived()
        {
            // Takes _RcvList first and the inner locks after it, the same nesting order the
            // receive handler uses.
            lock (_RcvList)
            {
                lock (_CommandResponses) _CommandResponses.Clear();
                lock (_syncBurstDataListObj) _BurstDataList.Clear();
                _RcvList.Clear();
            }
        }

        /// <summary>
        /// Searches from the end, so the newest matching frame wins when several share a code;
        /// returns null when none match.
        /// </summary>
        private iCppiV2Telegram? FindLastResponse(ushort code)
        {
            lock (_CommandResponses)
            {
                int cnt = _CommandResponses.Count;

                for (int i = cnt - 1; i >= 0; i--)
                {
                    iCppiV2Telegram response = _CommandResponses[i];
                    if (response.Code == code)
                        return response;
                }

                return null;
            }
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
        public virtual IResponse Execute(ICommClient client, ICommand command, IPolicy policy)
        {
            // A null client returns here, before client.Locker is touched.
            if (client is null) return new iCppiV2Telegram();
            // client.Locker serialises senders on this client. The receive handler does not take
            // it, so replies keep arriving while this method waits.
            lock (client.Locker)
            {
                iCppiV2Telegram Res = new iCppiV2Telegram();

                // An open client, an iCppiV2Telegram command and an iCppiV2Policy are all
                // required; otherwise the empty telegram is returned and nothing is sent.
                if (!(client is not null && client.IsOpen && command is iCppiV2Telegram gram) || policy is not iCppiV2Policy _policy)
                {
                    return Res;
                }

                // Cleared before sending, so a reply left from an earlier command with the same
                // code cannot be returned.
                lock (_CommandResponses) _CommandResponses.Clear();

                client.Send(gram.Telegram);

                // The wait counts from the send and is never restarted, so unrelated incoming
                // frames do not extend it.
                int idleTime = Environment.TickCount;
                int rcvCnt;
                lock (_CommandResponses) rcvCnt = _CommandResponses.Count;

                while (true)
                {
                    Thread.Sleep(20);

                    int rcvCnt2;
                    lock (_CommandResponses) rcvCnt2 = _CommandResponses.Count;
                    // The responses are searched again only when the count has changed since the
                    // last poll.
                    if (rcvCnt2 != rcvCnt)
                    {
                        rcvCnt = rcvCnt2;
                        iCppiV2Telegram? found = FindLastResponse(gram.Code);
                        if (found is not null)
                        {
                            Res = found;
                            break;
                        }
                    }

                    // This is the elapsed time in milliseconds. Once it exceeds the policy timeout
                    // the loop ends, and Res stays the empty telegram.
                    int deltaT = Environment.TickCount - idleTime;
                    if (deltaT >= 0)
                    {
                        if (deltaT > _policy.Timeout)
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (deltaT + int.MaxValue - int.MinValue > _policy.Timeout)
                        {
                            break;
                        }
                    }
                }

                return Res;
            }
        }

    }
}
