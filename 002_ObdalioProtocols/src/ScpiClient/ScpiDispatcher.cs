/*
 * Runs a SCPI client exchange. Under the client's lock it clears pending input and sends the
 * command's bytes. It then collects reply bytes until one of the command's response terminators
 * arrives or the policy's Timeout passes with nothing received. Whatever was collected is decoded
 * as UTF-8 and handed to ScpiResponse.Parse with the echoed FinalCommand, so a missing, cut-off or
 * foreign reply becomes a not-OK response.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.ScpiClient
{

    public class ScpiDispatcher : IDispatcher
    {
        /// <summary>
        /// Communication Client
        /// </summary>
        public ICommClient Client
        {
            get => _Client;
        }

        /// <summary>
        /// Communication Client
        /// </summary>
        private ICommClient _Client = null;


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
        private IPolicy _defaultPolicy = new ScpiPolicy();



        public ScpiDispatcher(ICommClient client)
        {
            _Client = client;
        }

        public IResponse Execute(ICommand command)
        {
            return Execute(_Client, command, DefaultPolicy);
        }

        public IResponse Execute(ICommand command, IPolicy policy)
        {
            return Execute(_Client, command, policy);
        }

        public virtual IResponse Execute(ICommClient client, ICommand command, IPolicy policy)
        {
            // Checked before the lock, because locking needs the client's Locker.
            if (client == null) return ScpiResponse.Empty;
            lock (client.Locker)
            {
                ScpiCommand? scpiCmd = command as ScpiCommand;
                ScpiPolicy? scpiPolicy = policy as ScpiPolicy;
                if (client == null || !client.IsOpen || scpiCmd == null || scpiPolicy == null) return ScpiResponse.Empty;
                // Each call fills its own buffer, so calls on different clients do not share
                // replies.
                var data = new System.Collections.Generic.List<byte>(64);
                string resultStr = null;

                // Any exception from the client ends the reading, and the bytes gathered so far
                // are still parsed.
                try
                {
                    client.DiscardInputBuffer();
                    client.Send(scpiCmd.GetBytes());

                    int available = 0;
                    int tick = Environment.TickCount;
                    bool isEnd = false;
                    while (!isEnd)
                    {
                        Thread.Sleep(20);
                        // Reads until the buffer runs dry or a terminator is seen; the terminator
                        // byte stays in data and Parse strips it later.
                        while (!isEnd && (available = client.Available) > 0)
                        {
                            while (available-- > 0)
                            {
                                // Only bytes below 128 are compared with the terminators, so bytes
                                // that belong to multi-byte UTF-8 characters never end the reply.
                                byte value = (byte)client.ReceiveByte();
                                data.Add(value);
                                //response end
                                if (value < 128 && Array.IndexOf(scpiCmd.ResponseTerminator, (char)value) != -1)
                                {
                                    isEnd = true;
                                    break;
                                }
                            }
                            // Timeout counts from the last received batch, so it limits silence
                            // rather than total time.
                            tick = Environment.TickCount;
                        }
                        if (!isEnd && Environment.TickCount - tick > scpiPolicy.Timeout)
                        {
                            break;
                        }
                    }
                }
                catch { }
                
                resultStr = Encoding.UTF8.GetString(data.ToArray(), 0, data.Count);
                // Example: for FinalCommand "VOLT:ECHO", the reply "VOLT:ECHO,OK,5.00" ending in
                // LF parses as OK with data "5.00".
                return ScpiResponse.Parse(resultStr, scpiCmd.FinalCommand, scpiCmd.ResponseTerminator);
            }
        }
    }
}
