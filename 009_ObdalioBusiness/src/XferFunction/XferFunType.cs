/*
 * Transfer-function kinds: five curve types numbered 0 to 4, with Switch at 0x10 and Formula at
 * 0x20 set apart from them.
 */
namespace Obdalio.Business.XferFunction;

/// <summary>
/// 传递函数类型
/// </summary>
public enum XferFunType
{
    Linear,
    SquareRoot,
    Square,
    Pow3SquareRoot,
    Pow5SquareRoot,
    Switch = 0x10,
    Formula = 0x20
}
