/*
 * Wraps one SCPI engine. Initialize builds and starts it only when none exists. Uninitialize tears
 * it down and clears it. Protocols from CreateProtocol feed received requests into its queue.
 */
using IXVOTRA.Remote.Commands;
using Obdalio.Comm.Server;
using Obdalio.Log;
using Obdalio.Protocols.Scpi;

namespace IXVOTRA.Remote.Instruction.Scpi
{
    /// <summary>
    /// The built-in SCPI command set (the instruction item "SCPI", which names no DLL).
    /// </summary>
    public class ScpiInstruction : IInstruction
    {
        public SCPI SCPIEntity { get; private set; }
        public bool CloseServer { get; private set; }

        /// <summary>
        /// SCPIEntity is read at each call, so requests reaching a protocol before Initialize or
        /// after Uninitialize are ignored.
        /// </summary>
        public IProtocol CreateProtocol() => new AsciiProtocol(requests => SCPIEntity?.WriteToRequestQueue(requests));

        public void Initialize(string name)
        {
            if (SCPIEntity == null)
            {
                SCPIEntity = new SCPI();
                SCPICommonCommand.Initialize(SCPIEntity, name);
                SCPIEntity.SetLogFunction((type, message) => LogHelper.Info(message), (type, message) => LogHelper.Error(message));
                SCPIEntity.Initialize();
            }
        }

        public void Uninitialize()
        {
            SCPIEntity?.Unitialize();
            SCPIEntity = null;
        }
    }
}
