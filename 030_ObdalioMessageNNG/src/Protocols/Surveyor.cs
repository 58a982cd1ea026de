/*
 * Sends surveys from a listening surveyor socket and collects the responses, framing both as
 * NngCommMsg. SetSurveyTime sets how long, in milliseconds, the survey stays open. SurveyorRecv is
 * called repeatedly to gather one response per call.
 */
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Serialization;
using Obdalio.NNG;

namespace Obdalio.Message.NNG.Protocols
{
    public class Surveyor
    {
        private SurveyorSocket surveyorSocket = new SurveyorSocket();
        #region Function
        public int SurveyorListen(string uri)
        {
            return surveyorSocket.Listen(uri);
        }
        public int SurveyorSend(NngCommMsg msg)
        {
            return surveyorSocket.SendBytes(msg.ToBytes());
        }
        public int SurveyorSend(string methodName)
        {
            // The null literal binds to the byte-array overload, giving an empty payload with the
            // Nothing flag.
            return SurveyorSend(methodName, null);
        }
        public int SurveyorSend<T>(string methodName, T model, SerializeType serializeType = SerializeType.Json)
        {
            byte[] payload = Serialization.Serialize.SerializeByType(serializeType, model);
            return SurveyorSend(methodName, payload, serializeType);
        }
        public int SurveyorSend(string methodName, byte[] payload, SerializeType serializeType = SerializeType.Nothing)
        {
            NngCommMsg msg = new NngCommMsg(serializeType, methodName, payload);
            return SurveyorSend(msg);
        }
        public int SurveyorRecv(ref NngCommMsg msg)
        {
            byte[] bytes = null;
            int rtn = surveyorSocket.ReceiveBytes(out bytes);
            // A nonzero code returns at once and leaves msg as it was passed; an unparseable
            // response gives a message with IsOK false.
            if (rtn != 0)
            {
                return rtn;
            }
            msg = NngCommMsg.ToNngCommMessage(bytes);
            return rtn;
        }
        public int Close()
        {
            return surveyorSocket.Close();
        }
        public int SetSurveyTime(int time)
        {
            // The value goes to NNG's surveyor:survey-time option, in milliseconds.
            return global::Obdalio.NNG.NNG.nng_socket_set_ms(surveyorSocket.socket, "surveyor:survey-time", time);
        }
        #endregion
    }
}
