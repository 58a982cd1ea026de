/*
 * Sends a CPPI 3 telegram over a communication client and polls for the reply while holding the
 * client's lock. The two shorter Execute overloads fill in the dispatcher's own client and
 * DefaultPolicy, then defer to the three-argument one. Received bytes build up in one list, which
 * CppiV3Telegram.Parse rescans after each byte. Waiting stops at the first result that
 * IsInvalidTelegram does not reject, or when no byte has arrived for longer than the policy's
 * Timeout.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Obdalio.Comm;
using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.CppiV3
{
    /// <summary>
    /// CPPI프로토콜 3.0을 사용하는 장비와 통신하기 위한 Dispatcher 클래스
    /// </summary>
    public class CppiV3Dispatcher : IDispatcher
    {
        ICommClient _client = null;
        /// <summary>
        /// 해당 특정 IDispatcher, 또는 IProtocolHandler가 사용하는 Client를 의미함
        /// </summary>
        public ICommClient Client { get { return this._client; } }

        IPolicy _defaultPolicy = new CppiV3Policy();
        /// <summary>
        /// 기본으로 사용되는 정책
        /// </summary>
        public IPolicy DefaultPolicy { get { return this._defaultPolicy; } set { this._defaultPolicy = value; } }

        /// <summary>
        /// CppiV3Dispatcher 생성자
        /// </summary>
        /// <param name="client"></param>
        public CppiV3Dispatcher(ICommClient client)
        {
            this._client = client;
        }

        /// <summary>
        /// 현재 client와 IDispatcher에 설정된 정책으로 명령을 전달
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public IResponse Execute(ICommand command)
        {
            return Execute(this.Client, command, this.DefaultPolicy);
        }

        /// <summary>
        /// 현재 client와 주어진 정책으로 명령을 전달함
        /// </summary>
        /// <param name="command"></param>
        /// <param name="policy"></param>
        /// <returns></returns>
        public IResponse Execute(ICommand command, IPolicy policy)
        {
            return Execute(this.Client, command, policy);
        }

        /// <summary>
        /// 주어진 client와 주어진 정책으로 명령을 전달함
        /// </summary>
        /// <param name="client"></param>
        /// <param name="command"></param>
        /// <param name="policy"></param>
        /// <returns></returns>
        public IResponse Execute(ICommClient client, ICommand command, IPolicy policy)
        {
            // Holding client.Locker for the whole exchange stops other code that locks the same
            // object from interleaving sends or reading reply bytes.
            lock (client.Locker)
            {
                CppiV3Telegram cmd = command as CppiV3Telegram;
                CppiV3Policy local = policy as CppiV3Policy;
                // A closed client, or a command or policy of another type, yields a default
                // telegram with status InvalidTelegram instead of an exception.
                if ((client.IsOpen == false) || (cmd == null) || (local == null))
                    return new CppiV3Telegram();

                List<byte> data = new List<byte>(128);

                // Stale input is discarded before sending, so leftover bytes from an earlier
                // exchange cannot be parsed as this reply.
                client.DiscardInputBuffer();
                client.Send(cmd.Telegram);

                if (local.Delay > 0)
                    System.Threading.Thread.Sleep(local.Delay);

                CppiV3Telegram res = null;
                int lastTick = Environment.TickCount;
                int beingIndex = 0;
                int dataCount = 0;
                while (true)
                {
                    Thread.Sleep(20);
                    int size = client.Available;
                    if (size > 0)
                    {
                        while (client.Available > 0)
                        {
                            data.Add((byte)client.ReceiveByte());

                            // The offset beingIndex + dataCount decides where the scan resumes.
                            // When no header was found, beingIndex ends at the old buffer length,
                            // so only the new byte is searched. When a header was found but bytes
                            // are still missing, dataCount is 0 and the scan restarts at that
                            // header.
                            res = CppiV3Telegram.Parse(data.ToArray(), beingIndex + dataCount, out beingIndex, out dataCount);
                            if (res.IsInvalidTelegram() == false)
                                break;
                        }

                        // The timeout clock restarts whenever bytes arrive, so Timeout bounds the
                        // silence between bytes, not the whole exchange. With the default 200 ms
                        // and 20 ms polls, about ten empty polls end the wait.
                        lastTick = Environment.TickCount;
                    }

                    if (res != null && res.IsInvalidTelegram() == false)
                        break;

                    int elapsed = Environment.TickCount - lastTick;
                    if (elapsed < 0)
                    {
                        if (elapsed + int.MaxValue - int.MinValue > local.Timeout)
                            break;
                    }
                    else
                    {
                        if (elapsed > local.Timeout)
                            break;
                    }
                }


                // A null res means no byte ever arrived. Otherwise the last parse result is
                // returned, even when it is still invalid.
                return (res == null ? new CppiV3Telegram() : res);
            }
        }
    }
}
