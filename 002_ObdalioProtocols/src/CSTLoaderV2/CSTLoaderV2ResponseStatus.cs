/*
 * Outcomes a CSTLoaderV2 response check can report, from OK to CRC error.
 */
namespace Obdalio.Protocols.CSTLoaderV2{
    public enum CSTLoaderV2ResponseStatus
    {
        OK,
        ErrorCode,
        InvalidTelegram,
        CRCError,
    }
}
