/*
 * Remote settings shared by the PACE5000 and PACE6000 protocols, with a Terminator and three
 * constructors that differ in which protocol and terminator they set.
 */
using IXVOTRA.Common.Enum;
using Newtonsoft.Json.Linq;
using System.ComponentModel.Design;
using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;

namespace IXVOTRA.ConfigCenter.Config.Communication.Remote
{
    public class RemoteConfigPace:RemoteConfigBase
    {
        public string Terminator { get; set; } 
        /// <summary>
        /// The terminator comes first and the protocol second, unlike the one-argument overload
        /// below.
        /// </summary>
        public RemoteConfigPace(string endChar,RemoteProtocolEnum protocolType)
            :base(protocolType)
        {
            Terminator = endChar;
        }
        /// <summary>
        /// Without arguments, an instance reports PACE6000; PACE5000 must be passed in explicitly.
        /// </summary>
        public RemoteConfigPace()
            : base(RemoteProtocolEnum.RemoteProtocol_PACE6000)
        {
            Terminator = "CR/LF";
        }
        public RemoteConfigPace(RemoteProtocolEnum protocolType) 
            : base(protocolType)
        {
            Terminator = "CR/LF";
        }
    }
}
