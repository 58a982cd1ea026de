/*
 * Sends an ASCII command to a device behind a proxy. The command's bytes go in the data block of
 * an iCppiTelegram addressed to the proxy with a given function code. Replies are read one byte at
 * a time until a whole telegram has arrived or the timeout runs out. A telegram with OK status has
 * its block decoded as ASCII and parsed like a direct reply.
 */
using System;
using System.Collections.Generic;
using System.Text;


using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;
using Obdalio.Protocols.Cppi;

namespace Obdalio.Protocols.Ascii
{
    public class AsciiWithCppiProxyDispatcher : AsciiDispatcher
    {
        byte _ProxyAddress;
        ushort _ProxyFunCode;

        public AsciiWithCppiProxyDispatcher(ICommClient client, byte proxyAddress, ushort proxyFunCode) : base(client) 
        {
            _ProxyAddress = proxyAddress;
            _ProxyFunCode = proxyFunCode;
        }

        public override IResponse Execute(ICommClient client, ICommand command, IPolicy policy)
        {
            if (client == null) return AsciiResponse.Empty;
            lock (client.Locker)
            {
                AsciiCommand cmd = command as AsciiCommand;
                AsciiPolicy plc = policy as AsciiPolicy;

                if (client == null || client.IsOpen == false || cmd == null || plc == null) return AsciiResponse.Empty;

                // The command's GetBytes is used as is, so only commands built with isProxied true
                // get the binary-address form.
                iCppiTelegram reqTelegram = new iCppiTelegram(_ProxyAddress, _ProxyFunCode, cmd.GetBytes());
                List<byte> data = new List<byte>(64);
                client.DiscardInputBuffer();
                client.Send(reqTelegram.Telegram);
                
                bool isCppiTelegramMatchedHeader = false;
                bool isCppiTelegramGet = false;
                int dataCnt = 0;
                int tickCountStart = Environment.TickCount;

                while (true)
                {
                    
                    System.Threading.Thread.Sleep(20);
                    int availableDataSize = client.Available;
                    if (availableDataSize > 0)
                    {
                        while (client.Available > 0)
                        {
                            data.Add((byte)client.ReceiveByte());
                            dataCnt = data.Count;

                            // The header is compared once, when exactly four bytes are held. If
                            // those four bytes are not the header, no later match is possible and
                            // the loop runs until timeout.
                            if (dataCnt == iCppiTelegram.HEADER.Length)
                            {
                                int i = 0;
                                for (i = 0; i < dataCnt; i++)
                                {
                                    if (data[i] != iCppiTelegram.HEADER[i])
                                        break;
                                }
                                if (dataCnt == i)
                                    isCppiTelegramMatchedHeader = true;
                            }
                            // Completion uses the big-endian length field in bytes 8 and 9 plus
                            // the 16 fixed bytes. A length of 12 means the telegram is whole at 28
                            // bytes.
                            if ((isCppiTelegramMatchedHeader == true) &&
                                (dataCnt >= 10) &&
                                (dataCnt == (ushort)((data[8] << 8) | data[9]) + iCppiTelegram.MIN_LENGTH_CRC))
                            {
                                isCppiTelegramGet = true;
                                break;
                            }
                        }
                    }

                    if (isCppiTelegramGet == true) 
                        break;

                    // Unlike in AsciiDispatcher, the start tick is never reset, so the timeout
                    // counts from sending, not from the last byte.
                    int duration = Environment.TickCount - tickCountStart;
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

                // Passing the request's code gives a reply with another function code the
                // FunctionCodeMismatched status. Fewer than 16 bytes gives a zero-filled telegram
                // with InvalidTelegram status.
                iCppiTelegram getTelegram = new iCppiTelegram(data, reqTelegram.Code);
                if (getTelegram.Status == iCppiTelegramStatus.OK)
                {
                    string rcvText = Encoding.ASCII.GetString(getTelegram.Block, 0, getTelegram.Length);
                    return AsciiResponse.Parse(rcvText, cmd.Command, cmd.ResponseTerminator);
                }

                // Any status other than OK returns null, while bad arguments above return
                // AsciiResponse.Empty, so callers must handle both.
                return null;
            }
        }

    }
}
