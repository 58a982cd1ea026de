/*
 * Maps a RemoteProtocolEnum value to the matching settings subclass. It either builds a new
 * default instance or reads one from an NNG message. Both methods share the same case list. They
 * return null for any protocol without a case, so callers must check for null before use.
 */
using IXVOTRA.Common.Enum;
using Newtonsoft.Json.Linq;
using System.ComponentModel.Design;
using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;

namespace IXVOTRA.ConfigCenter.Config.Communication.Remote
{
    public class RemoteConfigFactory
    {
        /// <summary>
        /// Builds fresh default settings; each subclass constructor sets its own ProtocolType and
        /// Terminator or Prefix.
        /// </summary>
        public static RemoteConfigBase GetInstance(RemoteProtocolEnum protocolType)
        {
            RemoteConfigBase o = null;
            switch (protocolType)
            {
                // PACE5000 and PACE6000 share the RemoteConfigPace class and differ only in the
                // ProtocolType string passed to its constructor.
                case RemoteProtocolEnum.RemoteProtocol_PACE5000:
                    o = new RemoteConfigPace(RemoteProtocolEnum.RemoteProtocol_PACE5000);
                    break;
                case RemoteProtocolEnum.RemoteProtocol_PACE6000:
                    o = new RemoteConfigPace(RemoteProtocolEnum.RemoteProtocol_PACE6000);
                    break;
                case RemoteProtocolEnum.RemoteProtocol_DPI520:
                    o = new RemoteConfigDPI();
                    break;
                case RemoteProtocolEnum.RemoteProtocol_6270A:
                    o = new RemoteConfigFluke6270();
                    break;
                case RemoteProtocolEnum.RemoteProtocol_CPC:
                    o = new RemoteConfigCPC();
                    break;
                // Includes None and any other member without a case, which all yield null.
                default:
                    o = null;
                    break;
            }
            return o;
        }
        /// <summary>
        /// The protocolType argument only chooses which concrete type GetNngModel reads from msg;
        /// this method does not set the returned object's ProtocolType from the argument.
        /// </summary>
        public static RemoteConfigBase GetInstanceFromNngMsg(RemoteProtocolEnum protocolType,NngCommMsg msg)
        {
            RemoteConfigBase o = null;
            switch (protocolType)
            {
                case RemoteProtocolEnum.RemoteProtocol_PACE5000:
                    o = msg.GetNngModel<RemoteConfigPace>();
                    break;
                // As in GetInstance, both PACE protocols read into the same RemoteConfigPace type.
                case RemoteProtocolEnum.RemoteProtocol_PACE6000:
                    o = msg.GetNngModel<RemoteConfigPace>();
                    break;
                case RemoteProtocolEnum.RemoteProtocol_DPI520:
                    o = msg.GetNngModel<RemoteConfigDPI>();
                    break;
                case RemoteProtocolEnum.RemoteProtocol_6270A:
                    o = msg.GetNngModel<RemoteConfigFluke6270>();
                    break;
                case RemoteProtocolEnum.RemoteProtocol_CPC:
                    o = msg.GetNngModel<RemoteConfigCPC>();
                    break;
                // Unlisted protocols return null without reading msg.
                default:
                    o = null;
                    break;
            }
            return o;
        }
    }
}
