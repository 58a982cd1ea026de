/*
 * Three receive stages for iCppi V2: header, control, data length.
 */
namespace Obdalio.Protocols.Cppi{
    public enum iCppiV2ReceiveState
    {
        RCV_Header,
        RCV_Control,
        RCV_DataLength
    }
}
