/*
 * Dispatches ASCII commands over a client that raises data-received events instead of being polled
 * for a reply. Each event appends the available bytes to a receive buffer and cuts it at every
 * ResponseDelimiter occurrence. Frames starting with "*P" go to a bounded burst list, read by
 * ReadLastBurstData and ReadBurstDataList; the rest are parsed into a command-response list.
 * Execute clears that list, sends, then checks every 20 ms for a response with a matching command,
 * giving up after the policy timeout. Execute and the event handler share the lists through the
 * locks below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.Ascii
{
    public class AsyncAsciiDispatcher : IDispatcher
    {
        private ICommClient _Client = null;

        private IPolicy _defaultPolicy = new AsciiPolicy();
        public IPolicy DefaultPolicy
        {
            get { return _defaultPolicy; }
            set { _defaultPolicy = value; }
        }

        public ICommClient Client { get { return _Client; } }

        public AsyncAsciiDispatcher(ICommClient client)
        {
            _Client = client;
            // Throws PlatformNotSupportedException when the client cannot raise the event, since
            // without it no reply would ever be stored.
            IDataReceivedEventSupport asClient = _Client as IDataReceivedEventSupport;
            if(asClient != null)
                asClient.OnDataReceived += _Client_OnDataReceived;
            else
            {
                throw new PlatformNotSupportedException("client(ICommClient) is not inherit IDataReceivedEvent interface.");
            }
        }


        private char[] _ResponseDelimiter = { '\0' };
        /// <summary>
        /// A null or empty value is ignored, so at least one delimiter character always remains.
        /// Several characters are matched as one sequence, each compared with a received byte.
        /// </summary>
        public string ResponseDelimiter {
            get
            { 
                return new string(_ResponseDelimiter);
            }
            set
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    _ResponseDelimiter = value.ToCharArray();
                }
            }
        }

        /// <summary>
        /// Checked before new bytes are appended: if the unconsumed bytes already exceed this
        /// count, they are discarded whole.
        /// </summary>
        private int _RcvBufferMaxLength = 1024*10;
        public int RcvBufferMaxLength
        {
            get {
                return _RcvBufferMaxLength;
            }
            set {
                _RcvBufferMaxLength = value;
            }
        }


        private int _BurstDataListCapactity = 200;

        /// <summary>
        /// Values outside 1 to 999 are ignored.
        /// </summary>
        public int BurstDataListMaxCapactity
        {
            get
            {
                return _BurstDataListCapactity;
            }
            set
            {
                if (value > 0 && value < 1000)
                    _BurstDataListCapactity = value;
            }
        }

        private List<AsciiResponse> _CommandResponses = new List<AsciiResponse>(8);
        private List<string> _BurstDataList = new List<string>();
        private object _syncBurstDataListObj = new object();
        
        /// <summary>
        /// When the list is full, the newest text overwrites the last entry instead of being
        /// dropped, so the last element is always the most recent. With capacity 200, the 201st
        /// text replaces index 199.
        /// </summary>
        private void AddBurstData(string dataText)
        {
            lock (_syncBurstDataListObj)
            {
                int count = _BurstDataList.Count;
                if (count < BurstDataListMaxCapactity)
                    _BurstDataList.Add(dataText);
                else
                    _BurstDataList[count - 1] = dataText;
            }
        }

        public string ReadLastBurstData()
        {
            return ReadLastBurstData(true);
        }

        /// <summary>
        /// Returns the empty string when nothing is stored. With isClear true the whole list is
        /// emptied, not just the returned entry.
        /// </summary>
        public string ReadLastBurstData(bool isClear)
        {
            lock (_syncBurstDataListObj)
            {
                string ret = string.Empty;
                if (_BurstDataList.Count > 0)
                {
                    ret = _BurstDataList[_BurstDataList.Count - 1];
                    if (isClear)
                        _BurstDataList.Clear();
                }
                return ret;
            }
        }

        /// <summary>
        /// Copy and clear happen under one lock, so each burst text is returned to exactly one
        /// caller.
        /// </summary>
        public List<string> ReadBurstDataList()
        {
            lock (_syncBurstDataListObj)
            {
                List<string> buffer = new List<string>(_BurstDataList);
                _BurstDataList.Clear();
                return buffer;
            }
        }

        /// <summary>
        /// Locks are taken in the order receive buffer, response list, burst list, the same nesting
        /// the event handler uses. Keeping that order avoids deadlock.
        /// </summary>
        public void ClearReceived()
        {
            lock (_RcvList)
            {
                lock (_CommandResponses) _CommandResponses.Clear();
                lock (_syncBurstDataListObj) _BurstDataList.Clear();
                _RcvList.Clear();
            }
        }




        private List<byte> _RcvList = new List<byte>();
        /// <summary>
        /// Returns the index of the first byte of the first delimiter match at or after startIndex,
        /// or -1. endCheckIndex stops matching where fewer than dlen bytes remain, so no read
        /// passes the end. For "AB\0" and delimiter NUL, it checks indexes 0 to 2 and returns 2.
        /// </summary>
        private int FindDelimeters(List<byte> list, int startIndex, char[] delimeters)
        {
            int dlen = delimeters.Length;
            int rcvCnt = list.Count;
            int endCheckIndex = rcvCnt - dlen;

            if (dlen == 1)
            {
                for (int i = startIndex; i <= endCheckIndex; i++)
                {
                    if (list[i] == delimeters[0])
                        return i;
                }
            }
            else if (dlen == 2)
            {
                for (int i = startIndex; i <= endCheckIndex; i++)
                {
                    if (list[i] == delimeters[0] && list[i + 1] == delimeters[1])
                        return i;
                }
            }
            else
            {
                for (int i = startIndex; i <= endCheckIndex; i++)
                {
                    int j;
                    for (j = 0; j < dlen; j++)
                    {
                        if (list[i + j] != delimeters[j])
                            break;
                    }
                    if (j == dlen)
                        return i;
                }
            }
            return -1;
        }

        private void _Client_OnDataReceived(ICommClient client)
        {
            // A closed client discards any partial frame.
            lock (_RcvList)
            if (_Client.IsOpen == false)
            {
                _RcvList.Clear();
                return;
            }

            int availableDataSize = client.Available;
            lock (_RcvList)
            if (availableDataSize > 0)
            {
                byte[] buffer = new byte[availableDataSize];
                int dataSizeRead = client.Receive(buffer, 0, availableDataSize);

                if (dataSizeRead > 0)
                {
                    // rcvCnt is the count before the new bytes; it is used below to resume the
                    // delimiter scan.
                    int rcvCnt = _RcvList.Count;
                    if (rcvCnt > RcvBufferMaxLength)
                    {
                        _RcvList.Clear();  
                        rcvCnt = 0;
                    }

                    _RcvList.AddRange(buffer);


                    int startIndex = 0;
                    int retainIndex = 0;
                    // The scan starts one byte before the new data, so a two-byte delimiter whose
                    // first byte ended the previous chunk is still found.
                    int checkStartIndex = rcvCnt > 0 ? rcvCnt - 1 : 0;

                    int n;
                    // Each frame runs from startIndex up to the delimiter, excluding it, and empty
                    // frames from back-to-back delimiters are skipped. With NUL as delimiter and
                    // buffer "001:F:#01:OK\0*P12\0ab", "001:F:#01:OK" goes to the response list,
                    // "*P12" goes to the burst list, and "ab" stays for the next event.
                    while ((n = FindDelimeters(_RcvList, checkStartIndex, _ResponseDelimiter)) != -1)
                    {

                        buffer = _RcvList.GetRange(startIndex, n - startIndex).ToArray();
                        String rcvText = Encoding.ASCII.GetString(buffer, 0, buffer.Length);
                        if (string.IsNullOrEmpty(rcvText) == false)
                        {
                            if (rcvText.StartsWith("*P"))
                                AddBurstData(rcvText);
                            else
                            {
                                AsciiResponse rcvData = AsciiResponse.Parse(rcvText, _ResponseDelimiter);
                                lock (_CommandResponses) _CommandResponses.Add(rcvData);
                            }
                        }
                        int readLength = n + _ResponseDelimiter.Length;
                        checkStartIndex = readLength;
                        retainIndex = readLength;
                        startIndex = readLength;
                    }

                    // Only whole frames with their delimiters are removed; the unterminated tail
                    // stays at the front.
                    if (retainIndex > 0)
                        _RcvList.RemoveRange(0, retainIndex);
                }
            }
        }

        /// <summary>
        /// Find AsciiResponse backward from _CommandResponses.
        /// </summary>
        private AsciiResponse FindLastResponse(string command)
        {
            // Reduces "000:#001" to "#001" to match the Command field that Parse sets from the
            // third reply field. Returns null when nothing matches.
            if (string.IsNullOrEmpty(command) == false)
            {
                string[] cmdArray = command.Split(AsciiResponse.Separtor);
                string cmdText = command;
                if (cmdArray.Length == 1)
                {
                    cmdText = cmdArray[0];
                }
                else if (cmdArray.Length >= 2)
                {
                    cmdText = cmdArray[1];
                }

                lock (_CommandResponses)
                for (int i = _CommandResponses.Count - 1; i >= 0; i--)
                {
                    AsciiResponse response = _CommandResponses[i];
                    if (cmdText.Equals(response.Command))
                        return response;
                }
            }
            return null;
        }

        public IResponse Execute(ICommand command)
        {
            return Execute(_Client, command, DefaultPolicy);
        }

        public IResponse Execute(ICommand command,IPolicy policy)
        {
            return Execute(_Client, command, policy);
        }

        public virtual IResponse Execute(ICommClient client, ICommand command, IPolicy policy) 
        {
            if (client == null) return AsciiResponse.Empty;
            lock (client.Locker)
            {
                AsciiCommand cmd = command as AsciiCommand;
                AsciiPolicy plc = policy as AsciiPolicy;

                if (client == null || client.IsOpen == false || cmd == null || plc == null) return AsciiResponse.Empty;
                // Clearing before sending keeps earlier replies from satisfying this command.
                // Burst data and any partial frame in the receive buffer are left as they are.
                lock (_CommandResponses) _CommandResponses.Clear();
                client.Send(cmd.GetBytes());

                AsciiResponse rcv = null;
                int tickCountStart = Environment.TickCount;
                int lastRcvCmdResponsesCount = _CommandResponses.Count;
                while (true)
                {
                    System.Threading.Thread.Sleep(20);

                    // The count is read without the lock, and the list is only searched when the
                    // count has changed since the last poll.
                    int rcvCmdResponsesCount = _CommandResponses.Count;
                    if (rcvCmdResponsesCount != lastRcvCmdResponsesCount)
                    {
                        lastRcvCmdResponsesCount = rcvCmdResponsesCount;
                        rcv = FindLastResponse(cmd.Command);
                        if (rcv != null) break;
                    }

                    // The start tick is never reset, so the timeout counts from sending.
                    var duration = Environment.TickCount - tickCountStart;
                    if (duration >= 0)
                    {
                        if (duration > plc.Timeout)
                            break;
                    }
                    else
                    {
                        if (duration + Int32.MaxValue - Int32.MinValue > plc.Timeout)
                            break;
                    }
                }
                // Returns null on timeout, unlike the Empty returned for bad arguments.
                return rcv;
            }
        }
    }
}
