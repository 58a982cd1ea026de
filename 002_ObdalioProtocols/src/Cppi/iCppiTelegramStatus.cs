/*
 * None, -1, marks a status iCppiTelegram.Status has not yet computed.
 */
namespace Obdalio.Protocols.Cppi{
    public enum iCppiTelegramStatus
    {
        None = -1,
        OK = 0,
        CError = 1,
        InvalidTelegram = 2,
        CRCError = 3,

        FunctionCodeMismatched = 4,
    }
}
