/*
 * Versions V3_0 and V3_1 are 0 and 1; None is 9.
 */
namespace Obdalio.Protocols.CppiV3
{
    public enum CppiV3TelegramVersion
    {
        V3_0 = 0,
        V3_1 = 1,
        None = 9,
    }
}
