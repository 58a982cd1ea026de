/*
 * Remote settings for the DPI520 protocol, which adds a Terminator that is either passed in or
 * defaulted.
 */
using IXVOTRA.Common.Enum;
using Newtonsoft.Json.Linq;
using System.ComponentModel.Design;
using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;

namespace IXVOTRA.ConfigCenter.Config.Communication.Remote
{
    public class RemoteConfigDPI:RemoteConfigBase
    {
        public string Terminator { get; set; } 

        public RemoteConfigDPI(string terminate)
            :base(RemoteProtocolEnum.RemoteProtocol_DPI520)
        {
            Terminator = terminate;
        }

        /// <summary>
        /// The parameterless constructor chains to the other one with the five-character text
        /// "CR/LF", not with actual carriage-return and line-feed characters.
        /// </summary>
        public RemoteConfigDPI()
            : this("CR/LF")
        {
        }
    }
}
