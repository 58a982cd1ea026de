/*
 * Publishes screen-check commands. One Pub, created when the lazy singleton is first built,
 * listens on the IPC and TCP publish addresses. Each static ScreenCheck method publishes its own
 * Topic with the integer 0 as its payload.
 */
using System;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using Obdalio.Message.NNG.Protocols;
using Obdalio.Message.NNG.Serialization;

namespace IXVOTRA.BLL.NngService;

internal class ScreenCheckPubService : ServiceBase
{
	private sealed class _Entity
	{
		public static Lazy<ScreenCheckPubService> Entity { get; } = new Lazy<ScreenCheckPubService>(() => new ScreenCheckPubService());
	}

	private static Pub _Instance;

    /// <summary>
    /// The static senders use _Instance, which exists only after this property has first been read.
    /// </summary>
    internal static ScreenCheckPubService Entity => _Entity.Entity.Value;

    private ScreenCheckPubService()
    {
        _Instance = new Pub();
    }

    /// <summary>
    /// Publishing needs no setup beyond the listeners bound in Listen.
    /// </summary>
    protected override void Initialize()
    {
    }

    protected override void Listen()
    {
        _Instance.PubListen(ConfigDefine.ScPubIpcURI);
        _Instance.PubListen(ConfigDefine.ScPubTcpURI);
    }

    /// <summary>
    /// The topic string is the enum member's name, so subscribers must match that name. PubSend's
    /// return value is passed back, but every caller here ignores it.
    /// </summary>
    private static int Send<T>(Topic topic, T model, SerializeType serializeType = SerializeType.MessagePack)
    {
        return _Instance.PubSend(topic.ToString(), model, serializeType);
    }

    internal static void ScreenCheckTouchTest()
    {
        Send<int>(Topic.TouchTest, 0);
    }

    internal static void ScreenCheckDeadPixelsTest()
    {
        Send<int>(Topic.DeadPixelsTest, 0);
    }

    internal static void ScreenCheckAudioTest()
    {
        Send<int>(Topic.AudioTest, 0);
    }

    internal static void ScreenCheckLightTest()
    {
        Send<int>(Topic.LightTest, 0);
    }

    internal static void ScreenCheckGoHomepage()
    {
        Send<int>(Topic.MenuPage, 0);
    }
}
