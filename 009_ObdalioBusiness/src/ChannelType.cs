namespace Obdalio.Business;

/// <summary>
/// What a channel can do: measure, source, or both.
/// </summary>
public enum ChannelType
{
    /// <summary>
    /// 未知
    /// </summary>
    Unkown,
    /// <summary>
    /// 只测量
    /// </summary>
    Measure,
    /// <summary>
    /// 只激励
    /// </summary>
    Source,
    /// <summary>
    /// 可测量或激励
    /// </summary>
    Measure_Source,
    // A pressure module's channel only measures.
    Pressure = Measure,
}
