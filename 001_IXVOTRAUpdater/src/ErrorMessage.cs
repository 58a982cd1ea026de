/*
 * Pairs a numeric error code with message text; ToString gives "100,Controller upgrade firmware
 * error." style log lines.
 */
namespace IXVOTRA.Updater
{
    public struct ErrorMessage
    {
        public int ErrorCode;

        public string Message;

        public override string ToString()
        {
            return string.Format("{0},{1}", ErrorCode, Message);
        }
    }
}
