/*
 * Subscribes to the controller's live data topic and stores each decoded message in
 * NngControllerData.NngLiveData, then signals ControllerAPI. When CacheEnable is on, a status
 * recently set through UpdateCache replaces the received ControlStatus until it is older than
 * LiveTimeMilliseconds.
 */
using System;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Protocols;
using IXVOTRA.Common.Enum;
using IXVOTRA.Common;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngClient.NngData;
using IXVOTRA.NngClient.API;

namespace IXVOTRA.NngClient
{
    internal class ControllerSubClient : ClientBase
    {
        public static bool CacheEnable { get; set; } = false;

        private static Sub _Instance;

        private static readonly Lazy<ControllerSubClient> _Entity = new Lazy<ControllerSubClient>(() => new ControllerSubClient());
        internal static ControllerSubClient Entity => _Entity.Value;

        private static ControllerStateCache StateCache = new ControllerStateCache(LiveDataReceived);
        private static object livedataLockObj = new object();

        private ControllerSubClient()
        {
            _Instance = new Sub();
        }

        protected override bool Connect()
        {
            int dialRet = _Instance.SubDial(ConfigDefine.ModuleSubTcpURI);
            return dialRet == 0;
        }

        protected override void Initialize()
        {
            RegisterMessageHandler();

            _Instance.StartReceive();
        }

        private static void RegisterMessageHandler(Topic topic, Action<NngPubSubCommMsg> handler)
        {
            _Instance.Subscribe(topic.ToString(), handler);
        }

        private static void RegisterMessageHandler()
        {
            RegisterMessageHandler(Topic.LiveData, LiveDataReceived);
        }

        private static void LiveDataReceived(NngPubSubCommMsg msg)
        {
            lock (livedataLockObj)
            {
                NngLiveData data = null;

                // A null message comes from the cache callback and means the last stored live data
                // is reused instead of a new one being decoded.
                if (msg == null)
                {
                    data = NngControllerData.NngLiveData;
                }
                else
                {
                    data = msg.GetNngModel<NngLiveData>();
                }

                if (CacheEnable)
                {
                    if (StateCache.Cached)
                    {
                        // Example: a status is cached at tick 1000 with a 300 ms window. Data
                        // arriving at 1200 gets the cached status and IsStabled false, while data
                        // at 1350 clears the flag and passes through unchanged, as does all data
                        // after it until the next UpdateCache.
                        if (Environment.TickCount64 - StateCache.Tick < StateCache.LiveTimeMilliseconds)
                        {
                            data.ControlStatus = StateCache.RuningStatus;
                            data.IsStabled = false;
                        }
                        else
                        {
                            StateCache.SetCachedFlag(false);
                        }
                    }
                }

                NngControllerData.NngLiveData = data;

                ControllerAPI.SetLiveDataReceived();
            }
        }

        /// <summary>
        /// Stores a status to show ahead of the controller's own report. The nested callback
        /// re-enters livedataLockObj on the same thread, which a C# lock allows.
        /// </summary>
        internal static void UpdateCache(ControllerRunningStatus status)
        {
            // Takes the live-data lock first, the same order as LiveDataReceived uses.
            lock (livedataLockObj)
            {
                StateCache.UpdateCacheStatus(status);
            }
        }
    }
}
