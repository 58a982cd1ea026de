/*
 * Sends a CST loader V2 command over a communication client and assembles the reply frame byte by
 * byte. Execute holds the client's lock, clears stale input, sends the telegram and optionally
 * waits the policy's Delay. It then polls every 20 ms, feeding each received byte to DataParse
 * until DataParse returns a complete response or no byte has arrived for the policy's Timeout.
 * DataParse keeps its scan state in the caller's ref variables, so one set of them must be carried
 * across all calls for a single reply. A closed client, wrong argument types or a timeout give a
 * response built from null rather than a null reference.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;
using Obdalio.Check.CRC;

namespace Obdalio.Protocols.CSTLoaderV2
{
    /// <summary>
    /// CST Client Command Processor
    /// </summary>
    public class CSTLoaderV2Dispatcher : IDispatcher
    {
        /// <summary>
        /// Communication Client
        /// </summary>
        public ICommClient Client
        {
            get { return _client; }
        }


        /// <summary>
        /// Dispatch policy
        /// </summary>
        public IPolicy DefaultPolicy
        {
            get
            {
                return _defaultPolicy;
            }
            set
            {
                _defaultPolicy = value;
            }
        }

        private ICommClient _client = null;

        /// <summary>
        /// Used by the overloads that take no policy. Execute accepts only a CSTLoaderV2Policy, so
        /// assigning another IPolicy type makes those calls return an empty response.
        /// </summary>
        private IPolicy _defaultPolicy = new CSTLoaderV2Policy();

        /// <summary>
        /// CST Client Command Processor
        /// </summary>
        /// <param name="client"></param>
        public CSTLoaderV2Dispatcher(ICommClient client)
        {
            _client = client;
        }


        public IResponse Execute(ICommand command)
        {
            return Execute(Client, command, DefaultPolicy);
        }

        public IResponse Execute(ICommand command, IPolicy policy)
        {
            return Execute(Client, command, policy);
        }

        public IResponse Execute(ICommClient client, ICommand command, IPolicy policy)
        {
            // Locking on the client's Locker serialises whole request/reply exchanges among all
            // callers that lock the same object.
            lock (client.Locker)
            {
                CSTLoaderV2Command? cmd = command as CSTLoaderV2Command;
                CSTLoaderV2Policy? dispatcherPolicy = policy as CSTLoaderV2Policy;
                // A closed client or the wrong command or policy type returns an empty response
                // without touching the line.
                if (!client.IsOpen || cmd == null || dispatcherPolicy == null) return new CSTLoaderV2Response(null);

                List<byte> data = new List<byte>(128);
                // Discarding first keeps bytes left over from an earlier exchange out of this
                // reply's frame search.
                client.DiscardInputBuffer();
                client.Send(cmd.Telegram);
                if(dispatcherPolicy.Delay > 0) Thread.Sleep(dispatcherPolicy.Delay);
                CSTLoaderV2Response? response = null;
                int tick = Environment.TickCount;
                // index, isHeaderOk, isHeaderCRCOk and totalLength are DataParse's running state
                // for this one reply; index is where the candidate frame starts in data.
                int index = 0;

                bool isHeaderOk = false;
                bool isHeaderCRCOk = false;
                int totalLength = 0;
                while (true)
                {
                    Thread.Sleep(20);
                    int available = client.Available;
                    if (available > 0)
                    {
                        while (client.Available > 0)
                        {
                            // DataParse is called after every single byte. Its header scan
                            // advances at most one position per call and depends on this pacing.
                            data.Add((byte)client.ReceiveByte());
                            response = DataParse(data, ref index, ref isHeaderOk, ref isHeaderCRCOk, ref totalLength);
                            if (response != null)
                            {
                                break;
                            }
                        }
                        // Resetting tick whenever data arrives makes Timeout a limit on silence,
                        // not on the whole exchange. A reply that keeps trickling in is waited for
                        // as long as bytes keep arriving.
                        tick = Environment.TickCount;
                    }
                    if (response != null)
                    {
                        break;
                    }
                    int times = Environment.TickCount - tick;
                    if (times < 0)
                    {
                        if (times + int.MaxValue - int.MinValue > dispatcherPolicy.Timeout)
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (times > dispatcherPolicy.Timeout)
                        {
                            break;
                        }
                    }
                }
                return response == null ? new CSTLoaderV2Response(null) : response;
            }
        }

        /// <summary>
        /// Finds a frame incrementally in three stages. First it matches HEADER at startIndex,
        /// sliding one byte on a mismatch. Once RESPONSE_HEADER_LENGTH bytes follow startIndex, it
        /// compares the big-endian CRC in frame bytes 8–9 with CRC-16/CCITT-FALSE of the bytes
        /// before it and reads the data length from bytes 5–6. Then it waits for the full frame. It
        /// returns null until the whole frame is present, and then a response over a copy of just
        /// that range.
        /// </summary>
        public static CSTLoaderV2Response? DataParse(List<byte> data, ref int startIndex, ref bool headerOk, ref bool headerCRCOk, ref int dataLength)
        {
            if(data.Count >= CSTLoaderV2Telegram.HEADER.Length)
            {
                if (!headerOk)
                {
                    int i = startIndex;
                    // Assumes data.Count is at least startIndex + HEADER.Length, which holds when
                    // one byte is appended per call.
                    for (; i < startIndex + CSTLoaderV2Telegram.HEADER.Length; i++)
                    {
                        if (data[i] != CSTLoaderV2Telegram.HEADER[i - startIndex])
                        {
                            break;
                        }
                    }
                    // On a match nothing more is read; the next byte moves parsing on to the
                    // header CRC stage.
                    if (i == startIndex + CSTLoaderV2Telegram.HEADER.Length) headerOk = true;
                    else startIndex++;
                }
                else
                {
                    if(data.Count - startIndex >= CSTLoaderV2Response.RESPONSE_HEADER_LENGTH)
                    {
                        if (!headerCRCOk)
                        {
                            UInt16 instHeaderCRC = (UInt16)(data[startIndex + 8] << 8 | data[startIndex + 9]);
                            if(instHeaderCRC == (UInt16)CRC16.CCITT_FALSE.CheckSum(data, startIndex, CSTLoaderV2Response.RESPONSE_HEADER_LENGTH - 2))
                            {
                                headerCRCOk = true;
                                dataLength = (UInt16)(data[startIndex + 5] << 8 | data[startIndex + 6]);
                                int readyReceivedLength = CSTLoaderV2Response.RESPONSE_HEADER_LENGTH;
                                // Example: a length field of 4 gives RESPONSE_HEADER_LENGTH + 4 +
                                // 2 bytes, the 2 being the data CRC. A length of 0 means the
                                // header alone, as in the command frame. The data CRC itself is
                                // not checked here.
                                if (dataLength > 0) readyReceivedLength = CSTLoaderV2Response.RESPONSE_HEADER_LENGTH + dataLength + 2;
                                if (data.Count - startIndex >= readyReceivedLength)
                                {
                                    return new CSTLoaderV2Response(data.GetRange(startIndex, readyReceivedLength));
                                }
                            }
                            else
                            {
                                // A bad header CRC means the prefix match was a coincidence, so
                                // parsing drops back to the header search one byte further on.
                                headerOk = false;
                                startIndex++;
                                dataLength = 0;
                            }
                            
                        }
                        else
                        {
                            // The header CRC already passed on an earlier call, so this only waits
                            // for the rest of the computed length.
                            int readyReceivedLength = CSTLoaderV2Response.RESPONSE_HEADER_LENGTH;
                            if (dataLength > 0) readyReceivedLength = CSTLoaderV2Response.RESPONSE_HEADER_LENGTH + dataLength + 2;
                            if (data.Count - startIndex >= readyReceivedLength)
                            {
                                return new CSTLoaderV2Response(data.GetRange(startIndex, readyReceivedLength));
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
