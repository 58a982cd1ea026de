/*
 * Three pressure source states. Enough is 0, so it is the default.
 */
namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 气源状态
    /// </summary>
    public enum PressureSourceState
    {
        Enough,
        Insufficient,
        Overpressure
    }
}
