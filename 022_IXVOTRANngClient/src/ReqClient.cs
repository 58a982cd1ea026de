/*
 * Request-reply client through which all command calls go. SendAndReceive sends a named method
 * with a serialized model and waits for the single reply on one shared Req socket. Until the
 * connect loop succeeds, every call returns null instead of sending.
 */
using System;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Log;
using Obdalio.Message.NNG.Protocols;
using Obdalio.Message.NNG.Serialization;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;

namespace IXVOTRA.NngClient
{
    internal class ReqClient : ClientBase
    {
        private static Req _Instance;

        private static object _LockObj = new object();

        private static readonly Lazy<ReqClient> _Entity = new Lazy<ReqClient>(() => new ReqClient());
        internal static ReqClient Entity => _Entity.Value;

        private ReqClient()
        {
            _Instance = new Req();
        }

        /// <summary>
        /// Timeouts are set only after a successful dial: -1 for resend time and receive timeout,
        /// and 1000 ms for send timeout. ResetRecvOutTime later puts the receive timeout at 3000
        /// ms.
        /// </summary>
        protected override bool Connect()
        {
            int dialRet = _Instance.ReqDial(ConfigDefine.ReqTcpURI);
            if (dialRet == 0)
            {
                SetResendTime(-1);
                SetSendOutTime(1000);
                SetRecvOutTime(-1);
                return true;
            }
            return false;
        }

        protected override void Initialize()
        {

        }

        internal static int SetSendOutTime(int ms)
        {
            return _Instance.SocketSetMS("send-timeout", ms);
        }

        internal static int SetRecvOutTime(int ms)
        {
            return _Instance.SocketSetMS("recv-timeout", ms);
        }

        internal static int ResetRecvOutTime()
        {
            return SetRecvOutTime(3000);
        }

        internal static int SetResendTime(int ms)
        {
            return _Instance.SocketSetMS("req:resend-time", ms);
        }

        internal static NngCommMsg SendAndReceive(MethodName methodName, SerializeType serializeType = SerializeType.MessagePack)
        {
            return SendAndReceive<Object>(methodName, new object(), serializeType);
        }

        internal static NngCommMsg SendAndReceive<T>(MethodName methodName, T model, SerializeType serializeType = SerializeType.MessagePack)
        {
            NngCommMsg nngMsg = null;

            if (Entity.IsConnected)
            {
                // A Req socket pairs each send with the next receive, so the lock keeps concurrent
                // callers from interleaving and picking up each other's replies.
                lock (_LockObj)
                {
                    try
                    {
                        NngFunction.Check(_Instance.ReqSend<T>(methodName.ToString(), model, serializeType));
                        NngFunction.Check(_Instance.RepRecv(out nngMsg));
                    }
                    catch (Exception ex)
                    {
                        // Any failure while sending or receiving, including one from
                        // NngFunction.Check, becomes a reply with IsOK false, an empty body and
                        // the exception text in Msg, so callers get a message instead of an
                        // exception.
                        LogHelper.Error(ex);
                        nngMsg = new NngCommMsg(SerializeType.None, string.Empty, new byte[0]);
                        nngMsg.IsOK = false;
                        nngMsg.Msg = ex.Message;
                    }
                }
            }

            return nngMsg;
        }

        /// <summary>
        /// Returns false when the reply holds no boolean model, so a failed call and a false answer
        /// look the same.
        /// </summary>
        internal static bool AnalyzeBooleanMsg(NngCommMsg msg)
        {
            NngBooleanModel model = msg.GetNngModel<NngBooleanModel>();
            if (model == null)
            {
                return false;
            }

            return model.BooleanValue;
        }
    }
}
