namespace Obdalio.Business;

/// <summary>
/// Categories are numbered in tens apart from Unkown and Electrical.
/// </summary>
public enum SignalCategory
{
    /// <summary>
    /// 未知
    /// </summary>
    Unkown,
    /// <summary>
    /// 电信号
    /// </summary>
    Electrical,
    /// <summary>
    /// 压力
    /// </summary>
    Pressure=10,
    /// <summary>
    /// 温度
    /// </summary>
    Temperature=20,
    /// <summary>
    /// 湿度
    /// </summary>
    Humidity=30,
}
