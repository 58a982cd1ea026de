/*
 * Holds the reply timeout in milliseconds for the ASCII dispatchers. The parameterless constructor
 * sets 250, replacing the field's initial 200.
 */
using System.Text;

using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.Ascii
{
    public class AsciiPolicy : IPolicy
    {
        private int _timeout = 200;
        public int Timeout { 
            get { return _timeout; }
            set { _timeout = value; }
        }

        public AsciiPolicy() : this(250) { }

        public AsciiPolicy(int timeoutMilliseconds)
        {
            Timeout = timeoutMilliseconds;
        }

    }
}
