/*
 * Outcomes of a CppiV3 telegram check, from missing header to OK.
 */
namespace Obdalio.Protocols.CppiV3
{
    public enum CppiV3TelegramStatus
    {
        NotFoundHeader,
        NotEnoughLength_Head,
        NotEnoughLength_Telegram,
        InvalidTelegram,
        WrongTelegramVerification,
        OK
    }
}
