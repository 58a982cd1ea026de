/*
 * Lists selectable remote command protocols: thirteen named sets plus None.
 */
namespace IXVOTRA.Common.Enum
{
    public enum RemoteProtocolEnum
    {
        /// <summary>
        /// SCPI is 0 and None is 13, so a zero-initialized value reads as SCPI.
        /// </summary>
        RemoteProtocol_SCPI,
        RemoteProtocol_PACE5000,
        RemoteProtocol_PACE6000,
        RemoteProtocol_DPI520,
        RemoteProtocol_6270A,
        RemoteProtocol_ConST820_822,
        RemoteProtocol_Telveria780,
        RemoteProtocol_7250,
        RemoteProtocol_8270,
        RemoteProtocol_Ruska6000,
        RemoteProtocol_PPC3,
        RemoteProtocol_WIKA_SCPI,
        RemoteProtocol_CPC,
        /// <summary>
        /// No remote command set chosen (RemoteConfigBase default).
        /// </summary>
        None
    }
}
