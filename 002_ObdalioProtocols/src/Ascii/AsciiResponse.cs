/*
 * Turns received ASCII text into an address, a status flag, a command and a data part, assuming
 * the "address:status:command:data" shape. A status field of "F" marks a normal response. Any
 * other status, or text that doesn't fit the shape, leaves IsNormalResponse false and Address at
 * 255, keeping only the raw text. The static helpers test a possibly null response, and Empty is
 * one shared instance returned for missing input.
 */
using System;
using System.Text;

using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.Ascii
{
    public class AsciiResponse : IResponse
    {
        internal static readonly char Separtor = ':';
        public static readonly AsciiResponse Empty = new AsciiResponse();

        private string response = string.Empty;
        public string Response { get { return response; } }

        /// <summary>
        /// 255 is kept when the address was absent or could not be parsed as a byte.
        /// </summary>
        private byte address = 255;
        public byte Address { get { return address; } }

        private string command = string.Empty;
        public string Command { get { return command; } }

        private string data = string.Empty;
        public string Data { get { return data; } }

        private bool isNormalResponse = false;
        public bool IsNormalResponse { get { return isNormalResponse; } }

        private AsciiResponse() { }
        private AsciiResponse(string resp)
        {
            response = resp;
        }

        private AsciiResponse(string resp, bool status, byte address, string command, string data)
        {
            response = resp;
            isNormalResponse = status;
            this.address = address;
            this.command = command;
            this.data = data;
        }

        public static Boolean IsNullOrNotNormalResponse(AsciiResponse response)
        {
            if(response == null) return true;
            return !response.isNormalResponse;
        }

        /// <summary>
        /// True only for a normal response whose data starts with "OK" in any letter case; null
        /// gives false.
        /// </summary>
        public static Boolean ResponsedDataIsOK(AsciiResponse response)
        {
            if (response == null || !response.isNormalResponse)
                return false;
            return response.Data.StartsWith("OK", StringComparison.OrdinalIgnoreCase);
        }

        public static Boolean ResponseDataIsNormalResponse(AsciiResponse response)
        {
            if (response == null)
                return false;
            return response.IsNormalResponse;

        }

        public static AsciiResponse Parse(string received, string command, char[] terminator)
        {
            if (string.IsNullOrEmpty(received) || string.IsNullOrEmpty(command)) return AsciiResponse.Empty;

            int pos = 0;
            byte addrOut = 255;
            bool status = false;

            // Only the part after the first ':' of the sent command is searched for, so "000:#001"
            // looks for "#001". A command with no colon is used whole.
            string[] cmdArray = command.Split(Separtor);
            string cmdText = string.Empty;
            if (cmdArray.Length == 1)
            {
                cmdText = cmdArray[0];
            }
            else
            {
                cmdText = cmdArray[1];
            }

            if ((pos = received.IndexOf(cmdText )) != -1)
            {
                // The text before the command must split into at least two fields, address then
                // status. For received "001:F:#001:OK\r" and command "#001", the prefix "001:F:"
                // gives address 1 and status true. Data becomes "OK" after trimming the colon and
                // terminator. The stored Command is the full sent command, not the searched part.
                string[] nears = received.Substring(0, pos).Split(Separtor);
                if (nears.Length >= 2)
                {
                    try { addrOut = Byte.Parse(nears[0]); }
                    catch { }
                    string response = received.Substring(pos + cmdText.Length).TrimStart(Separtor).TrimEnd(terminator);
                    
                    if (nears[1].Equals("F"))
                    {
                        status = true;
                    }
                    return new AsciiResponse(received, status, addrOut, command, response);
                }
            }

            return new AsciiResponse(received);
        }

        internal static AsciiResponse Parse(string received, char[] terminator)
        {
            if (string.IsNullOrEmpty(received)) return AsciiResponse.Empty;

            byte addrOut = 255;
            bool status = false;

            // Used by the asynchronous dispatcher, which has no sent command. It needs at least
            // four ':'-fields and takes the third as Command, so "002:F:#010:12.5" yields address
            // 2, command "#010" and data "12.5".
            string[] responses = received.Split(Separtor);
            if(responses.Length >= 4)
            {
                try { addrOut = Byte.Parse(responses[0]); }
                catch { }

                if(responses[1].Equals("F"))
                {
                    status = true;
                }

                string command = responses[2];

                int pos = received.IndexOf(command);
                
                string data = received.Substring(pos + command.Length).TrimStart(Separtor).TrimEnd(terminator);

                return new AsciiResponse(received, status, addrOut, command, data);
            }
            
            return new AsciiResponse(received);
        }

        
    }
}
