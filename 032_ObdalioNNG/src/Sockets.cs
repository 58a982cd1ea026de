using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Obdalio.NNG
{
    /// <summary>
    /// An open libnng socket of one protocol; every call returns the nng result code (0 = OK).
    /// </summary>
    public abstract class NngSocket
    {
        protected delegate int Opener(out nng_socket s);

        public nng_socket socket;

        protected NngSocket(Opener open)
        {
            NNG.NNGCheck(open(out socket));
        }

        public int Listen(string url)
        {
            // libnng does not create the folder of an ipc:// path ("ipc://./pipe/RepIpcURI").
            if (url.StartsWith("ipc://"))
            {
                string dir = Path.GetDirectoryName(url.Substring(6));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            }
            return NNG.nng_listen(socket, url, IntPtr.Zero, 0);
        }

        public int Dial(string url) => NNG.nng_dial(socket, url, IntPtr.Zero, 0);

        public int SendBytes(byte[] data) => NNG.nng_send(socket, data, (UIntPtr)data.Length, 0);

        public int ReceiveBytes(out byte[] data)
        {
            data = null;
            UIntPtr size = UIntPtr.Zero;
            int rv = NNG.nng_recv(socket, out IntPtr ptr, ref size, NNG.NNG_FLAG_ALLOC);
            if (rv != 0) return rv;
            data = new byte[(int)size];
            Marshal.Copy(ptr, data, 0, data.Length);
            NNG.nng_free(ptr, size);
            return 0;
        }

        public int Close() => NNG.nng_close(socket);

        protected int SetOption(string opt, string value)
        {
            byte[] v = Encoding.UTF8.GetBytes(value);
            return NNG.nng_socket_set(socket, opt, v, (UIntPtr)v.Length);
        }
    }

    public class RepSocket : NngSocket { public RepSocket() : base(NNG.nng_rep0_open) { } }
    public class ReqSocket : NngSocket { public ReqSocket() : base(NNG.nng_req0_open) { } }
    public class PubSocket : NngSocket { public PubSocket() : base(NNG.nng_pub0_open) { } }
    public class SurveyorSocket : NngSocket { public SurveyorSocket() : base(NNG.nng_surveyor0_open) { } }
    public class RespondentSocket : NngSocket { public RespondentSocket() : base(NNG.nng_respondent0_open) { } }

    public class SubSocket : NngSocket
    {
        public SubSocket() : base(NNG.nng_sub0_open) { }

        /// <summary>
        /// Messages whose first bytes match the prefix are received; "" receives all.
        /// </summary>
        public int Subscribe(string prefix) => SetOption("sub:subscribe", prefix);
        public int Unsubscribe(string prefix) => SetOption("sub:unsubscribe", prefix);
    }
}
