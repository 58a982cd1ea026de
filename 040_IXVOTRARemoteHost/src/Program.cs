using System.Reflection;
using IXVOTRA.NngClient;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.Remote.Comm;
using IXVOTRA.Remote.Instruction;
using IXVOTRA.Remote.Instruction.Scpi;
using Obdalio.Log;

namespace IXVOTRA.Remote.Host
{
    /// <summary>
    /// The remote-control host: waits for the service, loads the command set its protocol setting
    /// selects (again each time the service publishes UpdateProtocol) and serves it through ServerManager.
    /// </summary>
    static class Program
    {
        static IInstruction s_Instruction;
        static readonly object s_SyncObj = new object();

        static void Main()
        {
            ClientManager.InitializeSync();
            CommunicationAPI.UpdateProtocol += Load;
            ServerManager.Initialize();
            Load(CommunicationAPI.GetCommunicationProtocolInfo());
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// A protocol with no DLL is the built-in SCPI; a DLL path is taken from the host's folder.
        /// </summary>
        static void Load(NngCommunicationProtocolInfo info)
        {
            lock (s_SyncObj)
            {
                s_Instruction?.Uninitialize();
                if (string.IsNullOrEmpty(info?.dllPath))
                    s_Instruction = new ScpiInstruction();
                else
                {
                    var dll = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, info.dllPath.Replace('\\', Path.DirectorySeparatorChar)));
                    s_Instruction = (IInstruction)Activator.CreateInstance(dll.GetTypes().First(t => typeof(IInstruction).IsAssignableFrom(t) && !t.IsAbstract));
                }
                s_Instruction.Initialize(info?.Name ?? "SCPI");
                ServerManager.SetProtocol(s_Instruction.CreateProtocol());
                LogHelper.Info($"Remote command set: {info?.Name ?? "SCPI"}");
            }
        }
    }
}
