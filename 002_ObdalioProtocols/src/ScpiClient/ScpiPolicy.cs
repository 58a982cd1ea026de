/*
 * Carries the reply timeout that ScpiDispatcher uses: the longest wait in milliseconds with no
 * byte received.
 */
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.ScpiClient
{
    public class ScpiPolicy : IPolicy
    {
        /// <summary>
        /// timeout, unit: milliseconds
        /// default: 500ms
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
        private int _timeout = 200;


        /// <summary>
        /// The parameterless constructor gives 500 ms, replacing the field's initial 200.
        /// </summary>
        public ScpiPolicy() : this(500) { }

        /// <summary>
        /// ScpiPolicy
        /// </summary>
        /// <param name="timeoutMilliseconds"></param>
        public ScpiPolicy(int timeoutMilliseconds)
        {
            Timeout = timeoutMilliseconds;
        }
    }
}
