/*
 * Represents one outgoing SCPI client command. The constructor splits the text into a command word
 * and its data, then derives FinalCommand by inserting ":ECHO" before any trailing '?'. ToString
 * and GetBytes give the wire form: FinalCommand, then a space and the data if any, then
 * Terminator. ResponseTerminator lists the characters that ScpiDispatcher treats as the end of a
 * reply.
 */
using System;
using System.Text;
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.ScpiClient
{
    public class ScpiCommand : ICommand
    {
        /// <summary>
        /// receipt command
        /// </summary>
        public string Command
        { 
            get
            {
                return command;
            }
        }

        /// <summary>
        /// actual command need to be sent
        /// </summary>
        public string FinalCommand
        { 
            get { return finalCommand; }
            private set { finalCommand = value; } 
        }
        public string Data
        {
            get { return data; }
            private set { data = value; }
        }
        /// <summary>
        /// default terminator = '\0'
        /// </summary>
        public string Terminator
        {
            get
            {
                return terminator;
            }
        }

        public char[] ResponseTerminator
        {
            get
            {
                return responseTerminator;
            }
        }

        public ScpiCommand(string command) : this(command, string.Empty)
        {

        }

        /// <summary>
        /// The default wire terminator is a single NUL, and the reply terminators default to NUL,
        /// CR and LF.
        /// </summary>
        public ScpiCommand(string command, string data) : this(command, data, "\0", null)
        {

        }

        private string command = string.Empty;
        public string finalCommand = string.Empty;
        private string data = string.Empty;
        private string terminator = "\0";
        private char[] responseTerminator = { '\0', '\r', '\n' };

        /// <summary>
        /// ScpiCommand, For SCPI protocol
        /// </summary>
        /// <param name="command"></param>
        /// <param name="data"></param>
        /// <param name="terminator"></param>
        /// <param name="respTerminator"></param>
        public ScpiCommand(string command, string data, string terminator, char[]? respTerminator)
        {
            // A null or empty command leaves both texts empty, and ScpiResponse.Parse then returns
            // a not-OK response.
            if (!string.IsNullOrEmpty(command))
            {
                string cmd = command.Trim();
                // With no separate data, the first space inside the command splits it: "VOLT 5"
                // gives command "VOLT" and data "5".
                if (string.IsNullOrEmpty(data))
                {
                    int index = cmd.IndexOf(' ');
                    if (index > 0)
                    {
                        this.command = cmd.Substring(0, index).Trim();
                        this.data = cmd.Substring(index + 1).Trim();
                    }
                    else
                    {
                        this.command = cmd;
                    }
                }
                else
                {
                    this.command = cmd;
                    this.data = data;
                }
                int cmdLength = this.command.Length;
                // Example: "*IDN?" becomes "*IDN:ECHO?" and "VOLT" becomes "VOLT:ECHO".
                // ScpiResponse.Parse expects the reply to begin with this text.
                if (this.command[cmdLength - 1] == '?') cmdLength--;
                FinalCommand = this.command.Insert(cmdLength, ":ECHO");
            }
            //modify default terminator
            this.terminator = terminator;

            // A null array keeps the default reply terminators.
            if (respTerminator != null) responseTerminator = respTerminator;
        }

        public byte[] GetBytes()
        {
            return Encoding.UTF8.GetBytes(ToString());
        }

        public override string ToString()
        {
            // Example: command "VOLT" with data "5" is sent as "VOLT:ECHO 5" followed by the
            // terminator.
            if (string.IsNullOrEmpty(Data)) return string.Format("{0}{1}", FinalCommand, Terminator);
            return string.Format("{0} {1}{2}", FinalCommand, Data, Terminator);
        }

    }
}
