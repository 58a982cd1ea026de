using Obdalio.Comm.Server;

namespace IXVOTRA.Remote.Instruction
{
    /// <summary>
    /// A remote command set (SCPI, or one in a plug-in DLL): the servers get its protocol, and
    /// Initialize/Uninitialize own its command processor.
    /// </summary>
    public interface IInstruction
    {
        bool CloseServer { get; }
        IProtocol CreateProtocol();
        void Initialize(string name);
        void Uninitialize();
    }
}
