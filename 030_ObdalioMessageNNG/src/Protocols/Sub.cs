/*
 * Receives published messages on a dialed sub socket and routes them by topic. Subscribe registers
 * a handler and a "[topic]" prefix filter on the socket. SubscribeAll registers a catch-all
 * handler with an empty prefix. StartReceive runs a background loop that parses each frame and
 * calls the handlers, and Close cancels that loop before closing the socket.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obdalio.Log;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Serialization;
using Obdalio.NNG;

namespace Obdalio.Message.NNG.Protocols
{
    public class Sub
    {
        private SubSocket subSocket = new SubSocket();
        /// <summary>
        /// Keys are topics without brackets, matching what the parser extracts from received
        /// frames.
        /// </summary>
        private Dictionary<string, Action<NngPubSubCommMsg>> _MessageHandlerDic = new Dictionary<string, Action<NngPubSubCommMsg>>();
        //订阅所有消息
        Action<NngPubSubCommMsg> _AllMessageHandler = null;
        private CancellationTokenSource _CancellationToken = null;
        #region Function
        public int SubDial(string subURI)
        {
            return subSocket.Dial(subURI);
        }

        public int SubRecv(ref NngPubSubCommMsg msg)
        {
            byte[] bytes = null;
            int rtn = subSocket.ReceiveBytes(out bytes);
            if (rtn != 0)
            {
                return rtn;
            }
            msg = NngPubSubCommMsg.ToNNGPubSubCommMessge(bytes);
            return rtn;
        }
        /// <summary>
        /// 订阅某个类型
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        public int Subscribe(string topic, Action<NngPubSubCommMsg> handler)
        {
            _MessageHandlerDic[topic] = handler;
            // The brackets make the prefix end where the topic ends, so "ab" matches frames for
            // "[ab]" but not "[abc]".
            return subSocket.Subscribe($"[{topic}]");
        }
        /// <summary>
        /// 订阅所有消息
        /// </summary>
        /// <param name="handler"></param>
        /// <returns></returns>
        public int SubscribeAll(Action<NngPubSubCommMsg> handler)
        {
            _AllMessageHandler = handler;
            // An empty prefix matches every frame, so the catch-all also sees messages on topics
            // that have no handler.
            return subSocket.Subscribe($"");
        }
        public int Unsubscribe(string topic)
        {
            if (_MessageHandlerDic.ContainsKey(topic))
                _MessageHandlerDic.Remove(topic);
            return subSocket.Unsubscribe($"[{topic}]");
        }
        public int UnsubscribeAll()
        {
            _AllMessageHandler = null;
            // Only the empty prefix is removed; bracketed topic subscriptions stay, and so do
            // their handlers.
            return subSocket.Unsubscribe($"");
        }
        public int Close()
        {
            // The receive loop is stopped first, so the error the closed socket returns ends it.
            StopReceive();
            return subSocket.Close();
        }
        public void StartReceive()
        {
            // Each call replaces the stored token source, so StopReceive cancels only the loop
            // started last; the flag is checked only between receives.
            _CancellationToken = new CancellationTokenSource();
            CancellationToken token = _CancellationToken.Token;
            Task.Run(() =>
            {
                while (!token.IsCancellationRequested)
                {
                    NngPubSubCommMsg msg = null;
                    int rtn = SubRecv(ref msg);
                    if (rtn == 0)
                    {
                        HandReceivedMessage(msg);
                    }
                }
            });
        }
        public void StopReceive()
        {
            _CancellationToken?.Cancel();
        }

        private void HandReceivedMessage(NngPubSubCommMsg msg)
        {
            try
            {
                string methodName = msg.GetTopic();
                // The catch-all runs before the topic handler, and both run when a frame matches
                // each of them.
                if (_AllMessageHandler != null)
                {
                    _AllMessageHandler.Invoke(msg);
                }
                if (_MessageHandlerDic.ContainsKey(methodName))
                {
                    _MessageHandlerDic[methodName].Invoke(msg);
                }
            }
            catch (Exception ex)
            {
                // One try covers both calls, so an exception in the catch-all skips the topic
                // handler; it is logged and the loop goes on.
                LogHelper.Error(ex);
            }


        }
        #endregion
    }
}
