/*
 * Same names and values as iCppiTelegramStatus, with None at -1.
 */
namespace Obdalio.Protocols.Cppi{
    public enum iCppiV2TelegramStatus
    {
        None = -1,
        OK = 0,
        CError = 1,
        InvalidTelegram = 2,
        CRCError = 3,

        FunctionCodeMismatched = 4,
    }
}
