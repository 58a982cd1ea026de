/*
 * Frames publish/subscribe messages as the UTF-8 text "[topic]", followed by a length byte, a
 * format flag and the payload, so the subscriber's prefix filter can match the bracketed topic.
 * Pub builds one from a model and calls ToBytes. Sub passes the received bytes to
 * ToNNGPubSubCommMessge and hands the result to its topic handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obdalio.Log;
using Obdalio.Message.NNG.Serialization;

namespace Obdalio.Message.NNG.CommMsg
{
    public class NngPubSubCommMsg
    {
        public NngPubSubCommMsg(byte headerLen, byte flag, string topic, byte[] payLoad)
        {
            this.TopicStr = topic;
            this.HeaderLen = headerLen;
            this.Flag = flag;
            this.Payload = payLoad;
        }
        public byte HeaderLen { get; set; }
        public byte Flag { get; set; }
        public string TopicStr { get; set; }
        public byte[] Payload { get; set; }

        public string GetTopic()
        {
            return this.TopicStr;
        }
        public SerializeType GetSerializeType()
        {
            return (SerializeType)(byte)(this.Flag & 15);
        }
        public T GetNngModel<T>() where T : class, new()
        {
            var model = default(T);
            try
            {
                model= Serialization.Serialize.DeserializeByType<T>(this.GetSerializeType(), this.Payload);
            }
            catch (Exception ex)
            {
                // Unlike NngCommMsg, a deserialization error yields a new empty T rather than
                // null; an unsupported flag still yields null.
                model = new T();
                LogHelper.Error(ex);
            }
            return model;
        }

        public byte[] ToBytes()
        {
            List<byte> bytes = new List<byte>();
            byte[] topicBytes = Encoding.UTF8.GetBytes("[" + this.TopicStr + "]");
            bytes.AddRange(topicBytes);
            bytes.Add(this.HeaderLen);
            bytes.Add(this.Flag);
            bytes.AddRange(this.Payload ?? new byte[0]);
            return bytes.ToArray();
        }
        /// <summary>
        /// NNG中pub-sub协议是基于whitelist进行数据过滤的，数据的前N个字节与频道（topic）说明符进行匹配，所以接受到的数据是 topic+len+flag+payload
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static NngPubSubCommMsg ToNNGPubSubCommMessge(byte[] bytes)
        {
            if (bytes == null)
            {
                return new NngPubSubCommMsg(0,0, string.Empty, new byte[0]);
            }
            // The topic ends at the first ']' byte, so a topic that contains ']' is cut short
            // there.
            int index = Array.IndexOf(bytes, Convert.ToByte(']'));
            if (index < 1 || bytes.Length < index + 3)
            {
                return new NngPubSubCommMsg(0,0, string.Empty, new byte[0]);
            }

            // The topic is read from byte 1 up to the bracket. For "[ab]" the bracket is at 3,
            // HeaderLen 1 is at 4 and the flag is at 5, so the payload starts at 3+2+1=6.
            return new NngPubSubCommMsg(bytes[index+1], bytes[index + 2],
                Encoding.UTF8.GetString(bytes, 1, index - 1),bytes.Skip(index+2+bytes[index+1]).ToArray());
        }
    }
}
