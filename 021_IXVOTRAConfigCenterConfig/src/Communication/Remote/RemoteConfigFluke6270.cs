/*
 * Remote settings for the 6270A protocol, which adds a Terminator defaulting to the text "CR/LF".
 */
using IXVOTRA.Common.Enum;
using Newtonsoft.Json.Linq;
using System.ComponentModel.Design;
using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;

namespace IXVOTRA.ConfigCenter.Config.Communication.Remote
{
    public class RemoteConfigFluke6270:RemoteConfigBase
    {
        public string Terminator { get; set; } 
        public RemoteConfigFluke6270()
            :base(RemoteProtocolEnum.RemoteProtocol_6270A)
        {
            // The text is the five characters "CR/LF", and the public setter can replace it.
            Terminator = "CR/LF";
        }
    }
}
