/*
 * Holds the two timing settings that CSTLoaderV2Dispatcher reads on each Execute. Timeout is the
 * longest wait in milliseconds with no byte received, and Delay is a pause after sending before
 * polling starts.
 */
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.CSTLoaderV2
{
    /// <summary>
    /// IPolicy
    /// </summary>
    public class CSTLoaderV2Policy : IPolicy
    {
        /// <summary>
        /// timeout, unit: milliseconds, default: 200ms
        /// </summary>
        public int Timeout
        {
            get
            {
                return _timeout;
            }
            set
            {
                _timeout = value;
            }
        }

        public int Delay
        { 
            get
            {
                return _delay;
            }
            set
            {
                _delay = value;
            }
        }


        /// <summary>
        /// Defaults to a 200 ms timeout and no delay.
        /// </summary>
        public CSTLoaderV2Policy() : this(200) { }

        private int _timeout = 200;
        private int _delay = 0;

        /// <summary>
        /// CSTLoaderV2Policy
        /// </summary>
        /// <param name="timeoutMilliseconds"></param>
        public CSTLoaderV2Policy(int timeoutMilliseconds)
        {
            Timeout = timeoutMilliseconds;
        }

        /// <summary>
        /// A delay of 0 or less skips the post-send pause in the dispatcher.
        /// </summary>
        public CSTLoaderV2Policy(int timeoutMilliseconds, int delayMilliseconds)
        {
            Timeout = timeoutMilliseconds;
            Delay = delayMilliseconds;
        }
    }
}
