/*
 * Bridges a remote ASCII link to a SCPI command engine. Initialize builds the SCPI object, reads
 * the line terminator from the remote protocol config, starts a Python engine on the PACE script,
 * registers commands and installs the response formatter. CreateProtocol then passes each received
 * request batch into the SCPI request queue. When the script reloads, the registered commands are
 * cleared and set up again.
 */
using IXVOTRA.ConfigCenter.Config.Communication.Remote;
using IXVOTRA.NngClient.API;
using IXVOTRA.Scripts.Python;
using System.Text;
using Obdalio.Comm.Server;
using Obdalio.Log;
using Obdalio.Protocols.Scpi;
using Obdalio.Protocols.Scpi.Command;

namespace IXVOTRA.Remote.Instruction.PACE6000
{
    public class PaceSCPIInstruction : IInstruction
    {
        public SCPI SCPIEntity
        {
            get => _SCPIEntity;
            private set => _SCPIEntity = value;
        }
        /// <summary>
        /// Null means not initialized, and Initialize checks this before doing any setup.
        /// </summary>
        SCPI _SCPIEntity = null;
        public PythonEngine PyEngine { get; private set; } = null;

        /// <summary>
        /// Stays empty unless the config is a RemoteConfigPace whose terminator is cr, lf or cr/lf,
        /// compared case-insensitively.
        /// </summary>
        internal string Terminator { get; private set; } = string.Empty;
        internal string Name { get; set; } = string.Empty;

        public PaceSCPIInstruction()
        {
        }
        public bool CloseServer { get; private set; }

        public void Initialize(string name)
        {
            // Repeated calls do nothing until Uninitialize sets SCPIEntity back to null.
            if (null == SCPIEntity)
            {
                SCPIEntity = new SCPI();
                Name = name;

                if (CommunicationAPI.GetRemoteProtocolConfig(name) is RemoteConfigPace remoteConfigPace)
                {
                    if (remoteConfigPace.Terminator.ToLower().Equals("cr"))
                        Terminator = @"\r";
                    else if (remoteConfigPace.Terminator.ToLower().Equals("lf"))
                        Terminator = @"\n";
                    else if (remoteConfigPace.Terminator.ToLower().Equals("cr/lf"))
                        Terminator = @"\r\n";
                }

                LogHelper.Debug("PyEngine new instance......");
                PyEngine = new PythonEngine(@"PythonScript\PACE\PACE.py");
                PyEngine.OnScriptChangedBeforeReload += PyEngine_OnScriptChangedBeforeReload;
                PyEngine.OnScriptChangedAfterReload += PyEngine_OnScriptChangedAfterReload;

                // Commands and the formatter are set up before SCPIEntity.Initialize runs.
                SCPIPythonEnvironment.Initialize(PyEngine, SCPIEntity);
                SCPICommonCommand.Initialize(SCPIEntity, name);
                SCPIEntity?.SetFormatResponseHandle(FormatSCPIResponse);
                SCPIEntity?.Initialize();
            }
        }

        public void Uninitialize()
        {
            SCPIEntity?.Unitialize();
            SCPIEntity = null;
        }
        // protocol
        public IProtocol CreateProtocol()
        {
            // Terminator is read when the protocol is created, so Initialize must run first or the
            // protocol gets an empty terminator.
            return new AsciiProtocol(requests =>
            {
                // SCPIEntity is read on each callback, so requests that arrive after Uninitialize
                // are dropped.
                SCPIEntity?.WriteToRequestQueue(requests);

            }, Terminator);
        }

        private void PyEngine_OnScriptChangedBeforeReload(PythonEngine sender)
        {
            // Clearing first stops commands from the old script from staying next to the ones
            // registered after reload.
            SCPIEntity?.Commands.Clear();
        }

        private void PyEngine_OnScriptChangedAfterReload(PythonEngine sender)
        {
            SCPIPythonEnvironment.Initialize(PyEngine, SCPIEntity);
            SCPICommonCommand.Initialize(SCPIEntity, Name);
        }
        /// <summary>
        /// Returns an empty string for a non-query, a missing header or an empty output.
        /// </summary>
        private string FormatSCPIResponse(CommandRequest cmdReq, CommandResponse cmdResp)
        {
            RequestHeaderInfo reqHeaderInfo = cmdReq.HeaderInfo;

            if (cmdReq.HeaderInfo.IsQuery)
            {
                SCPICommandHeader headerInfo = reqHeaderInfo.CommandHeader;
                if (headerInfo is not null && !string.IsNullOrEmpty(cmdResp.OutputString))
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    foreach (SCPICommandHeadNode node in headerInfo.CommandHeadNodes)
                    {
                        string nodeText = node.ShortFormText;
                        int index = reqHeaderInfo[nodeText];
                        // Common commands such as *IDN get no leading colon. For nodes SOUR then
                        // PRES, both with index 1, and output 1.5, the result is ":SOUR:PRES 1.5".
                        if (!nodeText.StartsWith('*'))
                            stringBuilder.Append(":");

                        stringBuilder.Append(nodeText);
                        // A suffix is added only when the node's index is above 1, so index 2 on
                        // PRES gives PRES2.
                        if (index > 1)
                            stringBuilder.Append(index);
                    }
                    return $"{stringBuilder} {cmdResp.OutputString}";
                }
            }
            return string.Empty;
        }
    }
}
