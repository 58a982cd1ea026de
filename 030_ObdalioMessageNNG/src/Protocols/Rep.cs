/*
 * Serves request/reply calls on a listening rep socket. Callers can work by hand through RepRecv
 * and RepSend, or use a background loop that dispatches on method name. RegisterMessageHandler
 * maps a name to a function. StartReceive then receives each frame, runs the matching function and
 * sends its return value back as Json under the same name. The handler table is shared by the
 * registering caller and the loop's thread. Close cancels the loop and then closes the socket.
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
    public class Rep
    {
        private RepSocket repSocket = new RepSocket();
        /// <summary>
        /// Keys are method names as decoded from received frames; registering a name again replaces
        /// its handler.
        /// </summary>
        private Dictionary<string, Func<NngCommMsg, Object>> _MessageHandlerDic = new Dictionary<string, Func<NngCommMsg, Object>>();
        private CancellationTokenSource _CancellationToken = null;

        #region Function
        /// <summary>
        /// 监听URI
        /// </summary>
        /// <param name="repURI"></param>
        /// <returns></returns>
        public int RepListen(string repURI)
        {
            return repSocket.Listen(repURI);
        }
        /// <summary>
        /// Rep发送数据
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public int RepSend(NngCommMsg msg)
        {
            return repSocket.SendBytes(msg.ToBytes());
        }
        /// <summary>
        /// Rep发送数据
        /// </summary>
        /// <param name="methodName"></param>
        /// <returns></returns>
        public int RepSend(string methodName)
        {
            // The null literal binds to the byte-array overload, so this sends an empty payload
            // with the Nothing flag.
            return this.RepSend(methodName, null);
        }
        /// <summary>
        /// Rep发送数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="methodName"></param>
        /// <param name="model"></param>
        /// <param name="serializeType"></param>
        /// <returns></returns>
        public int RepSend<T>(string methodName, T model, SerializeType serializeType = SerializeType.Json)
        {
            // SerializeByType returns null for Nothing and for unknown formats; the message
            // constructor turns that null into an empty payload.
            byte[] payload = Serialization.Serialize.SerializeByType(serializeType, model);
            return this.RepSend(methodName, payload, serializeType);
        }
        public int RepSend(string methodName, byte[] payload, SerializeType serializeType = SerializeType.Nothing)
        {
            NngCommMsg msg = new NngCommMsg(serializeType, methodName, payload);
            return this.RepSend(msg);
        }
        /// <summary>
        /// Rep接收消息
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public int RepRecv(ref NngCommMsg msg)
        {
            // On a nonzero code, msg is left as the caller passed it.
            int rtn = repSocket.ReceiveBytes(out byte[] bytes);
            if (rtn != 0)
            {
                return rtn;
            }
            // An unparseable frame yields a message with IsOK false and an empty method name, not
            // null.
            msg = NngCommMsg.ToNngCommMessage(bytes);
            return rtn;
        }
        public int Close()
        {
            // The receive loop is stopped first, so the error the closed socket returns ends it.
            StopReceive();
            return repSocket.Close();
        }
        #endregion
        #region
        /// <summary>
        /// 注册消息处理函数，并返回值，将返回值传回对端。
        /// </summary>
        /// <param name="messageName">消息名</param>
        /// <param name="handler">处理句柄</param>
        public void RegisterMessageHandler(string messageName, Func<NngCommMsg, Object> handler)
        {
            _MessageHandlerDic[messageName] = handler;
        }
        public void UnregisterMessageHandler(string messageName)
        {
            if (_MessageHandlerDic.ContainsKey(messageName))
                _MessageHandlerDic.Remove(messageName);
        }
        public void ClearMessageHandler()
        {
            _MessageHandlerDic.Clear();
        }
        public void StartReceive()
        {
            // Each call replaces the stored token source, so StopReceive cancels only the loop
            // started last.
            _CancellationToken = new CancellationTokenSource();
            CancellationToken token = _CancellationToken.Token;
            Task.Run(() =>
            {
                // Cancellation is checked only between receives; a receive that is already waiting
                // returns first.
                while (!token.IsCancellationRequested)
                {
                    NngCommMsg msg = null;
                    int rtn = RepRecv(ref msg);
                    // Nonzero results are skipped without delay; Close stops the loop before it
                    // closes the socket.
                    if (rtn==0)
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

        private void HandReceivedMessage(NngCommMsg msg)
        {
            Object rtnObj = null;
            string methodName = msg.GetMethodName();
            try
            {
                if (_MessageHandlerDic.ContainsKey(methodName))
                {
                    // The handler's return value, even null, becomes the reply body.
                    rtnObj = _MessageHandlerDic[methodName].Invoke(msg);
                }
                else
                {
                    // An unregistered name, including the empty name of an unparseable frame,
                    // still gets a failure reply.
                    rtnObj = new NngReplyMsg { IsOK = false, Msg = "Unkown" };
                }
            }
            catch (Exception ex)
            {
                rtnObj = new NngReplyMsg { IsOK = false, Msg = ex.ToString() };
                LogHelper.Error(ex);
            }
            // A reply is sent for every received frame, whether the handler succeeded, threw or
            // was missing.
            this.RepSend(methodName, rtnObj, SerializeType.Json);

        }
        #endregion
    }
}
