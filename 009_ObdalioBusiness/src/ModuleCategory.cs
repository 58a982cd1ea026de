namespace Obdalio.Business;

/// <summary>
/// HT is set explicitly to 10.
/// </summary>
public enum ModuleCategory
{
    /// <summary>
    /// 未知
    /// </summary>
    Unkown,
    /// <summary>
    /// 气压
    /// </summary>
    Pressure,

    HT=10,
}
