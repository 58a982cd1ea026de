/*
 * Runs a single reply-side endpoint for the service. The lazily built singleton creates one Rep,
 * Listen binds it to the IPC and TCP reply addresses from ConfigDefine, and Initialize runs
 * RepMgr.Initialize and then starts receiving. Handlers are registered by method name through the
 * static RegisterMessageHandler.
 */
using System;
using IXVOTRA.BLL.AuthoriaztionManager;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.DataCenter;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Electrical;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.Platform;
using Obdalio.Business;
using Obdalio.Business.Pressure;
using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Protocols;

namespace IXVOTRA.BLL.NngService;

internal class RepService : ServiceBase
{
	private sealed class _Entity
	{
		/// <summary>
		/// Lazy&lt;T&gt; with its default mode runs the factory at most once, even under concurrent
		/// first access.
		/// </summary>
		public static Lazy<RepService> Entity { get; } = new Lazy<RepService>(() => new RepService());
	}

	/// <summary>
	/// Makes repeated Initialize calls do nothing after the first.
	/// </summary>
	private bool initialized = false;

	private static Rep _Instance;

    internal static RepService Entity => _Entity.Entity.Value;

    private RepService()
    {
        _Instance = new Rep();
    }

    protected override void Listen()
    {
        _Instance.RepListen(ConfigDefine.RepIpcURI);
        _Instance.RepListen(ConfigDefine.RepTcpURI);
    }

    protected override void Initialize()
    {
        if (!initialized)
        {
            RepMgr.Initialize();
            _Instance.StartReceive();
            initialized = true;
        }
    }

    /// <summary>
    /// Uses _Instance, which is set only in the constructor, so Entity must be touched first; the
    /// handler key is the enum member's name.
    /// </summary>
    internal static void RegisterMessageHandler(MethodName methodName, Func<NngCommMsg, object> handler)
    {
        _Instance.RegisterMessageHandler(methodName.ToString(), handler);
    }
}
