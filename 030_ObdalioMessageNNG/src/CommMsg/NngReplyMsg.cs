/*
 * A reply that carries a success flag and a text, mapped to protobuf fields 1 and 2.
 */
using ProtoBuf;

namespace Obdalio.Message.NNG.CommMsg
{
    [ProtoContract]
    public class NngReplyMsg
    {
        [ProtoMember(1)]
        public bool IsOK = true;
        [ProtoMember(2)]
        public string Msg { get; set; } = string.Empty;
    }
}
