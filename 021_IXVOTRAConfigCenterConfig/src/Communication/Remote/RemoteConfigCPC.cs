/*
 * Remote settings for the CPC protocol, which adds a Prefix and fixes the protocol name at
 * construction.
 */
using IXVOTRA.Common.Enum;
using Newtonsoft.Json.Linq;
using System.ComponentModel.Design;
using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;

namespace IXVOTRA.ConfigCenter.Config.Communication.Remote
{
    public class RemoteConfigCPC:RemoteConfigBase
    {
        public string Prefix { get; set; } 
        public RemoteConfigCPC()
            :base(RemoteProtocolEnum.RemoteProtocol_CPC)
        {
            // Defaults to "E", but the public setter allows any string, including null.
            Prefix = "E";
        }
    }
}
