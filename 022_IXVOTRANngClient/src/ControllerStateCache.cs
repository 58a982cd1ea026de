/*
 * Holds the last controller running status stored by this process, along with the tick at which it
 * was stored, so incoming live data can be overridden for a short time.
 */
using System;
using Environment = System.Environment;
using Obdalio.Message.NNG.CommMsg;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngClient
{
    internal class ControllerStateCache
    {
        private object lockObj = new object();

        public long LiveTimeMilliseconds { get; set; } = 300;

        public long Tick { get; set; } = Environment.TickCount64;

        public ControllerRunningStatus RuningStatus { get; set; } = ControllerRunningStatus.Unknown;

        public bool Cached { get; private set; } = false;

        private Action<NngPubSubCommMsg> OnLiveDataReceived = null;

        public ControllerStateCache(Action<NngPubSubCommMsg> onLiveDataReceived)
        {
            OnLiveDataReceived = onLiveDataReceived;
        }

        /// <summary>
        /// Stamps the time and status and marks the cache valid, then calls the callback with null
        /// so the current live data is republished with the new status straight away.
        /// </summary>
        public void UpdateCacheStatus(ControllerRunningStatus status)
        {
            lock (lockObj)
            {
                Tick = Environment.TickCount64;

                RuningStatus = status;

                SetCachedFlag(true);

                OnLiveDataReceived?.Invoke(null);
            }
        }

        public void SetCachedFlag(bool cached)
        {
            lock (lockObj)
            {
                Cached = cached;
            }
        }
    }
}
