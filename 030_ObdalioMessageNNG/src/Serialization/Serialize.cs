/*
 * Maps each format flag to a serializer: Newtonsoft Json encoded as UTF-8, protobuf-net through a
 * memory stream, and MessagePack with the contractless resolver, so types need no attributes for
 * MessagePack.
 */
using MessagePack;
using MessagePack.Resolvers;
using Newtonsoft.Json;
using ProtoBuf;
using System.IO;
using System.Text;

namespace Obdalio.Message.NNG.Serialization
{
    /// <summary>
    /// Each value is a single bit within the low four, which GetSerializeType masks; the aliases
    /// share those values.
    /// </summary>
    public enum SerializeType : byte
    {
        Nothing = 0,
        Json = 1,
        Protobuf = (1 << 1),
        MsgPack = (1 << 2),
        // Other names the callers use for the same formats.
        None = Nothing,
        JsonSerialize = Json,
        JSON = Json,
        MessagePack = MsgPack,
    }
    public class Serialize
    {
        public static byte[] ProtobufSerialize<T>(T arg)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serializer.Serialize(ms, arg);
                // The length is read after serializing, then the stream is rewound and copied into
                // an array of exactly that size.
                byte[] bytes = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(bytes, 0, bytes.Length);
                return bytes;
            }
        }

        public static T ProtobufDeserialize<T>(byte[] bytes)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The bytes are copied into the stream and the stream is rewound, so
                // deserialization starts at the first byte.
                ms.Write(bytes, 0, bytes.Length);
                ms.Position = 0;
                return Serializer.Deserialize<T>(ms);
            }
        }

        /// <summary>
        /// Returns null for Nothing or any value that is not exactly Json, Protobuf or MsgPack, so combined
        /// flags produce no payload.
        /// </summary>
        public static byte[] SerializeByType<T>(SerializeType type, T model)
        {
            switch (type)
            {
                case SerializeType.Json:
                    // JsonConvert serializes a null model as the text null, so Json never yields
                    // an empty payload.
                    return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(model));
                case SerializeType.Protobuf:
                    return ProtobufSerialize(model);
                case SerializeType.MsgPack:
                    return MessagePackSerializer.Serialize(model, ContractlessStandardResolver.Options);
            }
            return null;
        }

        /// <summary>
        /// Nothing and unknown flags return null, so callers get null instead of an exception.
        /// </summary>
        public static T DeserializeByType<T>(SerializeType type, byte[] bytes) where T : class
        {
            switch (type)
            {
                case SerializeType.Json:
                    return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes));
                case SerializeType.Protobuf:
                    return ProtobufDeserialize<T>(bytes);
                case SerializeType.MsgPack:
                    return MessagePackSerializer.Deserialize<T>(bytes, ContractlessStandardResolver.Options);
            }
            return null;
        }

    }
}
