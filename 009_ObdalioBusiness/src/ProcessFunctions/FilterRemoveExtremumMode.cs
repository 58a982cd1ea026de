namespace Obdalio.Business.ProcessFunctions;

/// <summary>
/// 平均滤波中的去极值模式
/// </summary>
public enum FilterRemoveExtremumMode
{
    /// <summary>
    /// 不去除
    /// </summary>
    DoNotRemove,
    /// <summary>
    /// 自动
    /// </summary>
    Auto,
    /// <summary>
    /// 自定义
    /// </summary>
    Custom,
}
