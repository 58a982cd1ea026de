/*
 * Standard and Expand telegram kinds, with None at -1.
 */
namespace Obdalio.Protocols.Cppi{
    public enum iCppiV2TelegramType
    {
        None = -1,
        Standard = 0,
        Expand = 1
    }
}
