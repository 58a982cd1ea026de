/*
 * Answers surveys on a listening respondent socket. It uses the same NngCommMsg framing and send
 * overloads as Rep, but has no receive loop: callers call RespondentRecv and then send the reply.
 */
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Serialization;
using Obdalio.NNG;

namespace Obdalio.Message.NNG.Protocols
{
    public class Respondent
    {
        private RespondentSocket respondentSocket = new RespondentSocket();
        #region Function
        public int RespondentListen(string URI)
        {
            return respondentSocket.Listen(URI);
        }
        public int RespondentSend(NngCommMsg msg)
        {
            return respondentSocket.SendBytes(msg.ToBytes());
        }
        public int RespondentSend(string methodName)
        {
            // The null literal binds to the byte-array overload, giving an empty payload with the
            // Nothing flag.
            return RespondentSend(methodName, null);
        }
        public int RespondentSend<T>(string methodName, T model, SerializeType serializeType = SerializeType.Json)
        {
            byte[] payload = Serialization.Serialize.SerializeByType(serializeType, model);
            return RespondentSend(methodName, payload, serializeType);
        }
        public int RespondentSend(string methodName, byte[] payload, SerializeType serializeType = SerializeType.Nothing)
        {
            NngCommMsg msg = new NngCommMsg(serializeType, methodName, payload);
            return RespondentSend(msg);
        }
        public int RespondentRecv(ref NngCommMsg msg)
        {
            byte[] bytes = null;
            // On a nonzero code, msg keeps the value the caller passed in; otherwise an
            // unparseable frame yields a message with IsOK false.
            int rtn = respondentSocket.ReceiveBytes(out bytes);
            if (rtn != 0)
            {
                return rtn;
            }
            msg = NngCommMsg.ToNngCommMessage(bytes);
            return rtn;
        }
        public int Close()
        {
            return respondentSocket.Close();
        }
        #endregion
    }
}
