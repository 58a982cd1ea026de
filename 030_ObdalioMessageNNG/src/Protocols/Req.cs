/*
 * Sends calls to a rep server over a dialed req socket and reads the replies, framing each one as
 * an NngCommMsg. Each ReqSend overload ends in the NngCommMsg overload, and RepRecv then parses
 * the reply frame.
 */
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Serialization;
using Obdalio.NNG;

namespace Obdalio.Message.NNG.Protocols
{
    public class Req
    {
        private ReqSocket reqSocket = new ReqSocket();
        #region Function
        public int ReqDial(string reqURI)
        {
            return reqSocket.Dial(reqURI);
        }
        public int ReqSend(string methodName)
        {
            // Sends only the method name: a null payload with the Nothing flag becomes an empty
            // payload.
            return ReqSend(methodName, null, SerializeType.Nothing);
        }
        public int ReqSend<T>(string methodName, T model, SerializeType serializeType = SerializeType.Json)
        {
            byte[] payload = Serialization.Serialize.SerializeByType(serializeType, model);
            return ReqSend(methodName, payload, serializeType);
        }
        public int ReqSend(string methodName, byte[] payload, SerializeType serializeType = SerializeType.Nothing)
        {
            NngCommMsg msg = new NngCommMsg(serializeType,methodName, payload);
            return ReqSend(msg);
        }

        public int ReqSend(NngCommMsg msg)
        {
            return reqSocket.SendBytes(msg.ToBytes());
        }

        /// <summary>
        /// Reads the reply to the last request; on failure msg is null.
        /// </summary>
        public int RepRecv(out NngCommMsg msg)
        {
            msg = null;
            byte[] bytes = null;
            int rtn = reqSocket.ReceiveBytes(out bytes);
            if (rtn != 0)
            {
                return rtn;
            }
            // A reply that cannot be parsed still gives a non-null msg with IsOK false.
            msg = NngCommMsg.ToNngCommMessage(bytes);
            return rtn;
        }
        public int SocketSetMS(string optionString,int ms)
        {
            // The option name and millisecond value go unchanged to nng_socket_set_ms on this
            // socket's handle.
            return global::Obdalio.NNG.NNG.nng_socket_set_ms(reqSocket.socket, optionString, ms);
        }
        public int Close()
        {
            return reqSocket.Close();
        }
        #endregion
    }
}
