/*
 * Exposes a SCPI command handler through an ASCII protocol. The protocol pushes each batch of
 * incoming requests onto the SCPI object's request queue. Initialize creates and starts that
 * object, and Uninitialize stops and discards it, so requests arriving outside that window are
 * dropped.
 */
using IXVOTRA.Common;
using Obdalio.Comm.Server;
using Obdalio.Log;
using NLog.Layouts;
using Obdalio.Protocols.Scpi;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace IXVOTRA.Remote.Instruction.FLUKE6270;
public class FLUKE6270Instruction : IInstruction
{
    public SCPI SCPIEntity
    {
        get { return _SCPIEntity; }
        private set { _SCPIEntity = value; }
    }
    private SCPI _SCPIEntity = null;
    public bool CloseServer { get; private set; }
    public IProtocol CreateProtocol()
    {
        return new AsciiProtocol(requests =>
        {
            SCPIEntity?.WriteToRequestQueue(requests);
        });
    }
    public void Initialize(string name)
    {
        // The logging setup runs on a task that is not awaited, so the SCPI setup below may log
        // before the config file is loaded.
        Task.Run(() =>
        {
            LogHelper.CreateConfigFileLogger(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Obdalio.Log.config"));
            LogManager.Configuration.Variables["DynamicAddress"] = (Layout)ConfigDefine.Path_logs;
        });

        // A second Initialize call keeps the existing object and ignores the new name.
        if (SCPIEntity == null)
        {
            SCPIEntity = new SCPI();
            SCPICommonCommand.Initialize(SCPIEntity, name);
            SCPIEntity.SetLogFunction(LogInfo, LogError);
            SCPIEntity?.Initialize();
        }
    }
    /// <summary>
    /// The type argument is not used here or in LogError; only the message is logged.
    /// </summary>
    public void LogInfo(Type type, string message)
    {
        LogHelper.Info(message);
    }
    public void LogError(Type type, string message)
    {
        LogHelper.Error(message);
    }
    public void Uninitialize()
    {
        SCPIEntity?.Unitialize();
        SCPIEntity = null;
    }
}
