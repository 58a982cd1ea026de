/*
 * Forwards a raw command string to a remote target and returns its reply through out parameters.
 * Forward addresses a device by byte address, while ForwardControlBoard always uses address 0
 * under a separate method key. Both return false, with empty out strings, when the reply has no
 * model or reports IsSuccess false.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.Common.Helper;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Remote;
using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Serialization;

namespace IXVOTRA.NngClient.API
{
    public class RemoteAPI
    {
        public static bool Forward(byte address, string cmd, out string data, out string responseData)
        {
            // Out parameters are set before the request so every return path, failure included,
            // leaves them empty rather than unassigned, as C# requires.
            data = string.Empty;
            responseData = string.Empty;

            NngRemoteForwardRequest request = new NngRemoteForwardRequest();
            request.Cmd = cmd;
            request.Address = address;

            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.RemoteForward, request, SerializeType.Json);

            NngRemoteForwardResponse? response = msg.GetNngModel<NngRemoteForwardResponse>();
            if (response == null || !response.IsSuccess) return false;

            data = response.Data;
            responseData = response.ResponseData;
            return true;
        }

        public static bool ForwardControlBoard(string cmd, out string responseData)
        {
            responseData = string.Empty;

            NngRemoteForwardRequest request = new NngRemoteForwardRequest();
            request.Cmd = cmd;
            // Address is fixed at 0. Unlike Forward, this method hands back only ResponseData; the
            // reply's Data field is dropped.
            request.Address = 0;

            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.Remote_ForwardController, request, SerializeType.Json);

            NngRemoteForwardResponse? response = msg.GetNngModel<NngRemoteForwardResponse>();
            if (response == null || !response.IsSuccess) return false;

            responseData = response.ResponseData;
            return true;
        }
    }
}
