/*
 * Builds and parses request/reply frames. Byte 0 holds the method-name length plus one, byte 1
 * holds the format flag, then comes the UTF-8 method name, then the payload. Senders build a
 * message from a format, a name and a payload, then call ToBytes. Receivers pass raw bytes to
 * ToNngCommMessage and read the result with GetMethodName and GetNngModel. A frame that cannot be
 * parsed comes back as a message with IsOK false and an empty name, not as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obdalio.Log;
using Obdalio.Message.NNG.Serialization;

namespace Obdalio.Message.NNG.CommMsg
{
    public class NngCommMsg
    {
        //HeaderLen(1byte)+Flag(1byte)+MethodName+Payload
        public byte HeaderLen { get; private set; }
        public byte Flag { get; private set; }
        public byte[] MethodName { get; private set; }
        public byte[] Payload { get; private set; }

        public NngCommMsg(SerializeType serializeType, string methodName, byte[] payLoad)
            :this((byte)serializeType,Encoding.UTF8.GetBytes(methodName?? string.Empty), payLoad)
        {
            
        }

        public bool IsOK { get; set; } = true;
        public string Msg { get; set; } = string.Empty;
        private NngCommMsg(byte flag, byte[] methodName, byte[] payLoad)
        {
            // Convert.ToByte throws OverflowException once the name is longer than 254 bytes; for
            // "Ping", which is 4 bytes, HeaderLen is 5.
            this.HeaderLen = Convert.ToByte(methodName.Length + 1);
            this.Flag = flag;
            this.MethodName = methodName;
            this.Payload = payLoad??new byte[0];
        }
        public string GetMethodName()
        {
            return Encoding.UTF8.GetString(this.MethodName);
        }
        public SerializeType GetSerializeType()
        {
            // Only the low four bits select the format, so any higher flag bits are ignored here.
            return (SerializeType)(byte)(this.Flag & 15);
        }
        public T GetNngModel<T>() where T : class, new()
        {
            var model = default(T);
            if (!IsOK)
                return model;
            if (this.GetSerializeType()==SerializeType.Nothing)
                return model;
            if (Payload==null||this.Payload.Length==0)
                return model;
            try
            {
                model = Serialization.Serialize.DeserializeByType<T>(this.GetSerializeType(), this.Payload);
            }
            catch(Exception ex)
            {
                LogHelper.Error(ex);
            }
            return model;
        }

        public byte[] ToBytes()
        {
            List<byte> bytes = new List<byte>();
            bytes.Add(this.HeaderLen);
            bytes.Add(this.Flag);
            bytes.AddRange(this.MethodName);
            bytes.AddRange(this.Payload);
            return bytes.ToArray();
        }

        public static NngCommMsg ToNngCommMessage(byte[] bytes)
        {
            var failMsg = new NngCommMsg(0,string.Empty, new byte[0]) { IsOK = false };

            //没有包含 headlen+flag
            if (bytes == null || bytes.Length < 2)
                return failMsg;

            //因为headLen主要表示后面MethodName的长度，所以有len的时候 size=len+1
            if (bytes.Length < 1)
                return failMsg;
            byte headLen = bytes[0];

            // A HeaderLen below 3 means a name shorter than two bytes, which is rejected; this
            // includes the empty name, whose HeaderLen is 1.
            if (headLen < 3)
                return failMsg;

            if (bytes.Length < headLen + 1)
                return failMsg;
            var flag = bytes[1];
            var methodName = new byte[headLen - 1];
            Array.Copy(bytes, 2, methodName, 0, methodName.Length);
            // With "Ping" the payload starts at index 6: two header bytes plus four name bytes.
            var payload = bytes.Skip(bytes[0] + 1).ToArray();
            return new NngCommMsg(flag, methodName, payload);
        }
    }
}
