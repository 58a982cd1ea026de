namespace Obdalio.Business.ProcessFunctions;

/// <summary>
/// How stability is judged over the stability time.
/// </summary>
public enum StabilityType
{
    /// <summary>
    /// 峰峰值
    /// </summary>
    PeakToPeak,
    /// <summary>
    /// 平均值
    /// </summary>
    Average,
}
