using IXVOTRA.Common.Enum;

// Message models: plain data that travels between the service (017) and its clients (022, 023, 027).
namespace IXVOTRA.NngComm.BusinessModel.Remote
{
    public class NngRemoteForwardRequest
    {
        public string Cmd { get; set; }
        public byte Address { get; set; }
    }
    public class NngRemoteForwardResponse
    {
        public bool IsSuccess { get; set; }
        public string Data { get; set; }
        public string ResponseData { get; set; }
    }
    public class NngSCPIProcessItem
    {
        public NngCalibrationRole Role { get; set; }
        public ProcessItem Item { get; set; }
    }
}
