using IXVOTRA.Common.Enum;

namespace IXVOTRA.Common.OperationDataModel
{
    /// <summary>
    /// One operation-data record: what it is, when (local "yyyyMMdd HH:mm:ss.fff") and the
    /// protobuf bytes of the record itself.
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class OperationData
    {
        [ProtoBuf.ProtoMember(1)]
        public OperationDataType Type { get; set; }
        [ProtoBuf.ProtoMember(2)]
        public string DateTime { get; set; }
        [ProtoBuf.ProtoMember(3)]
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// Diagnosis entries collected at one moment, as "code:param,param;" text.
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class OperationDiagnosis
    {
        [ProtoBuf.ProtoMember(1)]
        public string Diagnosis { get; set; }
    }
}
