using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;

namespace IXVOTRA.NngClient.NngData
{
    /// <summary>
    /// Last controller live data received from the service, raw and converted.
    /// </summary>
    internal static class NngControllerData
    {
        public static NngLiveData NngLiveData { get; set; }
        public static LiveData LiveData { get; set; }
    }

    /// <summary>
    /// Last system data published by the service.
    /// </summary>
    internal static class NngSystemData
    {
        public static NngDiagnosisCollections LiveDiagnosisCollections { get; set; }
        public static NngDateTimeInfo NngDateTimeInfo { get; set; }
        public static NngVolumeInfo NngVolumeInfo { get; set; }
    }
}
