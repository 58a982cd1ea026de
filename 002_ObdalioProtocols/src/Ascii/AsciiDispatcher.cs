/*
 * Sends an AsciiCommand over an ICommClient and waits synchronously for the reply, which it parses
 * into an AsciiResponse. The shorter Execute overloads pass the stored client and DefaultPolicy,
 * an AsciiPolicy of 250 ms, to the virtual three-argument Execute. That method clears pending
 * input and sends the command. Every 20 ms it then drains the available bytes, stopping when one
 * matches the command's ResponseTerminator or when no byte has arrived for longer than the policy
 * timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.Ascii
{
    public class AsciiDispatcher : IDispatcher
    {
        private ICommClient _Client = null;

        private IPolicy _defaultPolicy = new AsciiPolicy();
        public IPolicy DefaultPolicy
        {
            get { return _defaultPolicy; }
            set { _defaultPolicy = value; }
        }

        public ICommClient Client { get { return _Client; } }
        
        public AsciiDispatcher(ICommClient client) {
            _Client = client;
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
            // The client lock serialises exchanges on the link, and each call fills its own
            // buffer, so replies from concurrent commands cannot interleave.
            if (client == null) return AsciiResponse.Empty;
            lock (client.Locker)
            {
                AsciiCommand cmd = command as AsciiCommand;
                AsciiPolicy plc = policy as AsciiPolicy;

                // Returns Empty instead of throwing when the link is closed or when the command or
                // policy is not the ASCII type.
                if (client == null || client.IsOpen == false || cmd == null || plc == null) return AsciiResponse.Empty;

                List<byte> data = new List<byte>(64);
                // Dropping stale input keeps leftover bytes from an earlier exchange out of this
                // reply.
                client.DiscardInputBuffer();
                client.Send(cmd.GetBytes());

                string rcvText = null;
                int availableDataSize = 0;
                int tickCountStart = Environment.TickCount;
                bool isTerminated = false;
                while (true)
                {
                    System.Threading.Thread.Sleep(20);
                    while ((availableDataSize = client.Available) > 0)
                    {
                        byte[] buffer = new byte[availableDataSize];
                        int dataSizeRead = client.Receive(buffer, 0, buffer.Length);

                        for(int i = 0;i < dataSizeRead;i++)
                        {
                            byte ch = buffer[i];

                            // for avoiding incorrect data(garbage) to be inserted ahead of \0
                            if (data.Count == 0 && ch == 0)
                                continue;
                            data.Add(ch);

                            // Bytes of 128 or more cannot match a terminator. The terminator byte
                            // itself is kept in data, and any bytes after it in the same read are
                            // dropped.
                            if (ch < 128 && Array.IndexOf(cmd.ResponseTerminator, (char)ch) != -1)
                            {
                                isTerminated = true;
                                break;
                            }
                        }

                        if (isTerminated)
                            break;

                        // to alter receving timeout from IDLE BREAK to LAST BYTE BREAK
                        tickCountStart = Environment.TickCount;
                    }

                    if (isTerminated)
                        break;

                    // The start tick is reset after each drained read, so the timeout runs from
                    // the last byte. With 250 ms and bytes arriving at 100 ms, the wait ends at
                    // about 350 ms if nothing more comes.
                    if ((Environment.TickCount - tickCountStart) > plc.Timeout)
                        break;
                }

                // On timeout, whatever arrived is parsed; an empty buffer gives
                // AsciiResponse.Empty.
                rcvText = Encoding.ASCII.GetString(data.ToArray(), 0, data.Count);
                return AsciiResponse.Parse(rcvText, cmd.Command, cmd.ResponseTerminator);
            }
        }

    }
}
