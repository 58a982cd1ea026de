namespace IXVOTRA.Common.Protobuf
{
    /// <summary>
    /// State of a pressure part as the gas board reports it, by position (the liquid board's
    /// IXVOTRA.BLL.Controller.Liquid.Board.CommonAbnormalState has the same order).
    /// </summary>
    public enum CommonAbnormalState
    {
        Normal,
        CommunicationAbnormal,
        Overpressure,
        NotConnected,
        Abnormal,
    }
}
