namespace IXVOTRA.OperatingData
{
    /// <summary>
    /// One board command as recorded in the operation data (type Command): its code, the
    /// parameters as text and whether the board accepted it.
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class OperationCommand
    {
        [ProtoBuf.ProtoMember(1)]
        public int Code { get; set; }
        [ProtoBuf.ProtoMember(2)]
        public string Parameters { get; set; }
        [ProtoBuf.ProtoMember(3)]
        public bool Result { get; set; }
    }
}
