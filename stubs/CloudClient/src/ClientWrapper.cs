// Stand-in for the maker's cloud service client (an MQTT link to the maker's server that binds the
// device to an organisation). There is no such server here: the client stays offline, so no
// subscription ever arrives and the actions below never fire. Called members only.
using System;

namespace IXVOTRA.CloudClient
{
    /// <summary>
    /// A message the cloud server pushed on a subscribed topic; Message holds the protobuf bytes.
    /// </summary>
    public class MqttSubscribeParm
    {
        public string Topic { get; set; }
        public byte[] Message { get; set; } = new byte[0];
    }

    public static class ClientWrapper
    {
        /// <summary>The server answered a group query (Base.MQResult).</summary>
        public static Action<MqttSubscribeParm> RefreshGroupAction;
        /// <summary>The server asks to confirm a binding (Base.MQRequest); answered by ConfirmBinding.</summary>
        public static Action<MqttSubscribeParm> BindingVerifyAction;
        /// <summary>The server reports an unbinding (Base.MQResult).</summary>
        public static Action<MqttSubscribeParm> UnBindAction;

        /// <summary>Never true: there is no cloud server to reach.</summary>
        public static bool IsOnline { get; private set; }

        /// <summary>The link for the device's identity can't be made.</summary>
        public static void Enable(string sn, string productId)
        {
            IsOnline = false;
        }

        public static void OffOline() => IsOnline = false;

        /// <summary>Asks for the bound organisation; offline, no answer comes.</summary>
        public static void QueryOrg() { }

        public static void Unbind() { }

        public static void ConfirmBinding(MqttSubscribeParm request, bool allowed) { }
    }
}

namespace IXVOTRA.CloudClient.LinkToServer
{
    /// <summary>Which cloud platform and server the link goes to (set by SCPI).</summary>
    public static class LinkProfile
    {
        public static string CompanyName { get; set; } = "telveria";
        public static string ServerIP { get; set; } = "127.0.0.1";
        public static int ServerPort { get; set; } = 8870;
    }
}
