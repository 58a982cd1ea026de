namespace Obdalio.Business.Config;

/// <summary>
/// 单位制
/// </summary>
public enum UnitsType
{
    /// <summary>
    /// 国际制
    /// </summary>
    SI,

    /// <summary>
    /// 英制
    /// </summary>
    BI,
}
