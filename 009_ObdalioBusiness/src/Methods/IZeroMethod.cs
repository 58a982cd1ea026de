/*
 * Extends IExtendMethod with a zeroing call that takes a reference value and reports success as a
 * bool.
 */
namespace Obdalio.Business.Methods;

public interface IZeroMethod: IExtendMethod
{
    bool Zero(double referenceValue);
}
