/*
 * Publishes models on a listening pub socket, framing each one as a bracketed topic, a header
 * byte, a format flag and the payload.
 */
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Serialization;
using Obdalio.NNG;

namespace Obdalio.Message.NNG.Protocols
{
    public class Pub
    {
        private PubSocket pubSocket = new PubSocket();
        #region Function
        public int PubListen(string pubURI)
        {
            return pubSocket.Listen(pubURI);
        }

        public int PubSend<T>(string topic, T model, SerializeType serializeType = SerializeType.Json)
        {
            byte typeByte = (byte)serializeType;
            // An unsupported format gives a null payload, which ToBytes sends as an empty one.
            byte[] payload = Serialization.Serialize.SerializeByType(serializeType, model);

            // HeaderLen 1 is the number the subscriber's parser adds to the bracket position to
            // find where the payload starts.
            NngPubSubCommMsg msg = new NngPubSubCommMsg(1, typeByte, topic, payload);
            return PubSend(msg);
        }
        public int PubSend(NngPubSubCommMsg msg)
        {
            return pubSocket.SendBytes(msg.ToBytes());
        }
        public int Close()
        {
            return pubSocket.Close();
        }
        #endregion
    }
}
