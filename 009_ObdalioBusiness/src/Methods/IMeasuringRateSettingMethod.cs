/*
 * Extends IExtendMethod with a call that sets the reading rate from a number of seconds and a
 * count, and reports success as a bool.
 */
namespace Obdalio.Business.Methods;

public interface IMeasuringRateSettingMethod : IExtendMethod
{
    bool SetReadingRate(int seconds, int count);
}
