/*
 * Subscribes to the five screen-check topics and turns each incoming message into the matching
 * ScreenCheckAPI event. Only the topic matters; the message contents are not read.
 */
using System;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Protocols;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngClient
{
    internal class ScreenCheckSubClient : ClientBase
    {
        private static Sub _Instance;

        private static readonly Lazy<ScreenCheckSubClient> _Entity = new Lazy<ScreenCheckSubClient>(() => new ScreenCheckSubClient());
        internal static ScreenCheckSubClient Entity => _Entity.Value;

        private ScreenCheckSubClient()
        {
            _Instance = new Sub();
        }

        protected override bool Connect()
        {
            int dialRet = _Instance.SubDial(ConfigDefine.ScSubTcpURI);
            return dialRet == 0;
        }

        /// <summary>
        /// Handlers are subscribed before StartReceive, so receiving starts with every topic
        /// already in place.
        /// </summary>
        protected override void Initialize()
        {
            RegisterMessageHandler();

            _Instance.StartReceive();
        }

        /// <summary>
        /// The subscription key is the Topic enum's name as text, so it must match the topic string
        /// the publisher uses.
        /// </summary>
        private static void RegisterMessageHandler(Topic topic, Action<NngPubSubCommMsg> handler)
        {
            _Instance.Subscribe(topic.ToString(), handler);
        }

        private static void RegisterMessageHandler()
        {
            // The MenuPage topic maps to the MenuPage event, while ScreenCheckAPI's outgoing menu
            // command sends GoBack, so the incoming and outgoing names differ.
            RegisterMessageHandler(Topic.MenuPage, MenuPage);
            RegisterMessageHandler(Topic.DeadPixelsTest, DeadPixelsTest);
            RegisterMessageHandler(Topic.AudioTest, AudioTest);
            RegisterMessageHandler(Topic.LightTest, LightTest);
            RegisterMessageHandler(Topic.TouchTest, TouchTest);
        }

        /// <summary>
        /// Each handler ignores obj and forwards to the event raiser of the same name.
        /// </summary>
        private static void MenuPage(NngPubSubCommMsg obj)
        {
            ScreenCheckAPI.MenuPage();
        }

        private static void DeadPixelsTest(NngPubSubCommMsg obj)
        {
            ScreenCheckAPI.DeadPixelsTest();
        }

        private static void AudioTest(NngPubSubCommMsg obj)
        {
            ScreenCheckAPI.AudioTest();
        }

        private static void LightTest(NngPubSubCommMsg obj)
        {
            ScreenCheckAPI.LightTest();
        }

        private static void TouchTest(NngPubSubCommMsg obj)
        {
            ScreenCheckAPI.TouchTest();
        }
    }
}
