/*
 * Base type for remote-protocol settings, which keeps the protocol as the enum member's name;
 * without an argument that name is None.
 */
using IXVOTRA.Common.Enum;
using Newtonsoft.Json.Linq;
using System.ComponentModel.Design;
using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;

namespace IXVOTRA.ConfigCenter.Config.Communication.Remote
{
    public class RemoteConfigBase
    {
        /// <summary>
        /// Stored as a string, for example "RemoteProtocol_CPC", rather than as the enum value.
        /// </summary>
        public string ProtocolType { get; set; }
        public RemoteConfigBase()
        {
            ProtocolType = RemoteProtocolEnum.None.ToString();
        }
        public RemoteConfigBase(RemoteProtocolEnum protocolType)
        {
            ProtocolType = protocolType.ToString();
        }
    }
}
