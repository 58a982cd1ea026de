/*
 * Represents one ASCII request, made of a device address, a command text and a terminator.
 * ToString produces its wire form: a three-digit address, a colon, the command, then the
 * terminator. GetBytes sends that text as ASCII, or in proxied mode a shorter form that starts
 * with the raw address byte. ResponseTerminator lists the characters the dispatchers treat as the
 * end of a reply.
 */
using System;
using System.Text;

using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.Ascii
{
    public class AsciiCommand : ICommand
    {
        private byte address;
        public byte Address { get { return address; } }

        private string command = string.Empty;
        public string Command { get { return command; } }

        private string terminator = "\r";
        public string Terminator { get { return terminator; } }

        /// <summary>
        /// Default reply terminators: NUL, CR or LF each end a reply in AsciiDispatcher. The
        /// constructor keeps this set when null is passed.
        /// </summary>
        private char[] responseTerminator = {'\0','\r','\n'};
        public char[] ResponseTerminator { get { return responseTerminator; } }

        private Boolean isProxied = false;

        public AsciiCommand(byte address, string command, Boolean isProxied)
            : this(address, command, "\r", null, isProxied)
        {
        }

        public AsciiCommand(byte address, string command)
            : this(address,command,"\r",null,false)
        {
           
        }

        public AsciiCommand(byte address, string command, string terminator)
            : this(address, command, terminator, null, false)
        {

        }

        public AsciiCommand(byte address, string command, string terminator, char[] respTerminator, Boolean isProxied)
        {
            this.address = address;
            // A leading ':' is stripped because ToString adds its own colon. Null or empty input
            // leaves Command as the empty string.
            if (string.IsNullOrEmpty(command) == false)
                this.command = command.TrimStart(':');
            this.terminator = terminator;
            if (respTerminator != null)
                responseTerminator = respTerminator;
            this.isProxied = isProxied;
        }

        // for avoiding that "=" can't be transmited with ProxyMode
        public byte[] GetBytes()
        {
            if (isProxied)
            {
                String cmdString = ToString();
                // In proxied form the raw address byte replaces the three digits, then the
                // characters from the colon on are copied except the last. For address 0, command
                // "#001" and terminator "\r", the 9-character text "000:#001\r" yields 6 bytes:
                // 0x00, ':', '#', '0', '0', '1'.
                byte[] cmdbytes = new byte[cmdString.Length - 3];
                cmdbytes[0] = address;
                Encoding.ASCII.GetBytes(cmdString, 3, cmdString.Length - 3 - 1, cmdbytes, 1);
                return cmdbytes;
            }
            else
                return Encoding.ASCII.GetBytes(ToString());
        }

        /// <summary>
        /// ex: "000:#001" is the formatted string of AsciiCommand
        /// where address is 0 and command is #001.
        /// </summary>
        /// <returns>return formatted string of AsciiCommand</returns>
        public override string ToString()
        {
            return string.Format("{0:d3}:{1}{2}", address, command, Terminator);
        }
    }
}
