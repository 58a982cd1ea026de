using System.Runtime.InteropServices;

namespace Obdalio.NNG
{
    /// <summary>
    /// The native socket handle of libnng.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct nng_socket
    {
        public uint id;
    }

    /// <summary>
    /// P/Invoke over libnng (1.5); results are nng error codes, 0 = OK.
    /// </summary>
    public static class NNG
    {
        private const string Lib = "nng";
        public const int NNG_FLAG_ALLOC = 1;

        [DllImport(Lib)] public static extern int nng_rep0_open(out nng_socket s);
        [DllImport(Lib)] public static extern int nng_req0_open(out nng_socket s);
        [DllImport(Lib)] public static extern int nng_pub0_open(out nng_socket s);
        [DllImport(Lib)] public static extern int nng_sub0_open(out nng_socket s);
        [DllImport(Lib)] public static extern int nng_surveyor0_open(out nng_socket s);
        [DllImport(Lib)] public static extern int nng_respondent0_open(out nng_socket s);
        [DllImport(Lib)] public static extern int nng_listen(nng_socket s, string url, IntPtr listener, int flags);
        [DllImport(Lib)] public static extern int nng_dial(nng_socket s, string url, IntPtr dialer, int flags);
        [DllImport(Lib)] public static extern int nng_send(nng_socket s, byte[] data, UIntPtr size, int flags);
        [DllImport(Lib)] public static extern int nng_recv(nng_socket s, out IntPtr data, ref UIntPtr size, int flags);
        [DllImport(Lib)] public static extern void nng_free(IntPtr ptr, UIntPtr size);
        [DllImport(Lib)] public static extern int nng_close(nng_socket s);
        [DllImport(Lib)] public static extern int nng_socket_set(nng_socket s, string opt, byte[] val, UIntPtr size);
        [DllImport(Lib)] public static extern int nng_socket_set_ms(nng_socket s, string opt, int ms);
        [DllImport(Lib, EntryPoint = "nng_strerror")] private static extern IntPtr nng_strerror_ptr(int err);

        public static string nng_strerror(int err) => Marshal.PtrToStringAnsi(nng_strerror_ptr(err));

        /// <summary>
        /// Throws on a nonzero result, with libnng's text for it.
        /// </summary>
        public static void NNGCheck(int rv)
        {
            if (rv != 0) throw new InvalidOperationException($"nng error {rv}: {nng_strerror(rv)}");
        }
    }
}
