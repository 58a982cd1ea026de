using System;
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.ScpiClient
{
    public class ScpiResponse : IResponse
    {
        private static readonly char separtor = ',';

        /// <summary>
        /// Received Data
        /// </summary>
        public string Response
        {
            get
            {
                return response;
            }
        }

        /// <summary>
        /// Request commadn echo
        /// </summary>
        public string Command
        {
            get
            {
                return command;
            }
        }

        /// <summary>
        /// Response
        /// </summary>
        public string Data
        {
            get
            {
                return data;
            }
        }

        /// <summary>
        /// Data is null or empty
        /// </summary>
        public bool IsDataNullOrEmpty
        {
            get
            {
                return string.IsNullOrEmpty(Data);
            }
        }

        /// <summary>
        /// whether isOk or not
        /// </summary>
        public bool IsOk
        {
            get
            {
                return isOk;
            }
        }

        /// <summary>
        /// check process result, is null or not ok
        /// </summary>
        /// <param name="response"></param>
        /// <returns>status : true / false</returns>
        public static bool IsNullOrNotOk(ScpiResponse response)
        {
            if (response == null) return true;
            return !response.isOk;
        }

        /// <summary>
        /// check process result, is not null and ok
        /// </summary>
        /// <param name="response"></param>
        /// <returns>status : true / false</returns>
        public static bool IsStatusOk(ScpiResponse response)
        {
            if (response == null || !response.isOk) return false;
            return true;
        }

        /// <summary>
        /// Received Data
        /// </summary>
        private string response = string.Empty;

        /// <summary>
        /// Request commadn echo
        /// </summary>
        private string command = string.Empty;

        /// <summary>
        /// Response
        /// </summary>
        private string data = string.Empty;

        /// <summary>
        /// status
        /// </summary>
        private bool isOk = false;

        /// <summary>
        /// ScpiResponse
        /// </summary>
        private ScpiResponse() : this(string.Empty, string.Empty) { }

        /// <summary>
        /// ScpiResponse
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="requestCmd"></param>
        private ScpiResponse(string resp, string requestCmd)
        {
            response = resp;
            command = requestCmd;
        }

        /// <summary>
        /// ScpiResponse
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="status"></param>
        /// <param name="command"></param>
        /// <param name="data"></param>
        private ScpiResponse(string resp, bool status, string command, string data)
        {
            this.response = resp;
            this.isOk = status;
            this.command = command;
            this.data = data;
        }

        public static ScpiResponse Parse(string received, string requestCommand, char[] terminator)
        {
            if (string.IsNullOrEmpty(received) || string.IsNullOrEmpty(requestCommand)) return new ScpiResponse(received, requestCommand);
            // A valid reply is "echoed command,status,data"; fewer than three fields or a
            // differing echo gives a reply that is not OK with empty data.
            string[] result = received.Trim().Split(separtor);
            if (result.Length < 3 || !string.Equals(result[0], requestCommand, StringComparison.OrdinalIgnoreCase)) return new ScpiResponse(received, requestCommand);
            bool status = string.Equals(result[1], "OK", StringComparison.OrdinalIgnoreCase);
            // Data is cut from the untrimmed text after the first two fields, so commas inside the
            // data are kept: "CMD,OK,1,2" gives "1,2".
            int startIndex = result[0].Length + 1 + result[1].Length + 1;
            // Only terminator characters are trimmed from the end.
            string data = received.Substring(startIndex).TrimEnd(terminator);
            return new ScpiResponse(received, status, requestCommand, data);
        }

        public static readonly ScpiResponse Empty = new ScpiResponse();

    }

}
