namespace IXVOTRA.Remote
{
    /// <summary>
    /// The remote commands' form of IXVOTRA.Common.CommonMethod: protobuf as an extension call.
    /// </summary>
    public static class CommonMethod
    {
        public static byte[] ProtobufSerialize<T>(this T arg) => IXVOTRA.Common.CommonMethod.ProtobufSerialize(arg);
    }
}
