namespace Obdalio.Protocols.Scpi
{
    /// <summary>
    /// A command's reply: output text, or an error code (0 = none) that goes to the error queue.
    /// </summary>
    public class CommandResponse
    {
        public static readonly CommandResponse Success = new CommandResponse(string.Empty);

        public string OutputString { get; private set; }
        public int ErrorCode { get; private set; }

        public CommandResponse(string output)
        {
            OutputString = output ?? string.Empty;
        }
        public CommandResponse(ExecutionError error) : this((int)error) { }
        public CommandResponse(CommandError error) : this((int)error) { }
        private CommandResponse(int errorCode)
        {
            OutputString = string.Empty;
            ErrorCode = errorCode;
        }
    }
}
