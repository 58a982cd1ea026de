/*
 * Wraps a Windows serial port handle through the Win32 comm API, called by P/Invoke into
 * kernel32.dll or, when UsingWinCE is set, coredll.dll. Line settings (baud rate, data bits,
 * parity, stop bits) live in the _DCB field. Before Open they are only stored there; Open merges
 * them with the driver's current DCB and applies the result; after that each setter sends the
 * change to the driver and rolls it back on failure. Reads never wait for data: they first ask
 * ClearCommError how many bytes are queued and never request more than that from ReadFile.
 * Subscribing to OnDataReceived starts a background thread that blocks in WaitCommEvent and calls
 * the handlers, and the Handle setter signals _HandleValidEvent so that thread can resume once a
 * new handle is assigned.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;

namespace Obdalio.Comm.Core
{
    public class XSerialPort : IDisposable
    {
        /// <summary>
        /// 打开串口
        /// </summary>
        /// <returns></returns>
        public bool Open()
        {
            // Open creates the handle, lets the driver fill a DCB, merges that into _DCB and
            // applies it, then sets fixed timeouts. Any failure after CreateFile succeeds calls
            // Close, so Handle is back to INVALID_HANDLE_VALUE whenever false is returned from
            // those steps.
            COMMTIMEOUTS timeouts = new COMMTIMEOUTS();

            string tempPortName;
            tempPortName = portName;
            // A name starting with "COM" that has no colon gets one appended: "COM3" becomes
            // "COM3:", while "COM3:" and names not starting with "COM" are passed unchanged. The
            // portName field itself is not modified.
            if (!string.IsNullOrEmpty(PortName) && (portName.StartsWith("COM") && portName.LastIndexOf(':') == -1))
            {
                tempPortName += ":";
            }
            // Opened for reading and writing with share mode 0, so no other open of the device can
            // share it. OPEN_EXISTING makes a missing device fail instead of being created, and
            // flags 0 make all I/O on this handle synchronous.
            int fileHandle = CreateFile(tempPortName,
                GENERIC_READ | GENERIC_WRITE, 0, 0, OPEN_EXISTING, 0, 0);
            // On failure Handle is left as it was and false is returned.
            if (fileHandle == INVALID_HANDLE_VALUE)
            {
                int err = Marshal.GetLastWin32Error();
                return false;
            }
            // Handle is assigned before the port is configured, and that assignment signals
            // _HandleValidEvent. A listening thread parked in its wait state therefore wakes as
            // soon as the handle exists.
            Handle = fileHandle;
            DCB tempDCB = new DCB();
            if (!GetCommState(Handle, ref tempDCB))
            {
                Close();
                return false;
            }
            // Only driver-owned fields are copied from the driver's DCB. BaudRate, ByteSize,
            // Parity and StopBits keep the values set through the constructor or properties before
            // Open, so those settings take effect at this point.
            _DCB.DCBlength         = tempDCB.DCBlength;
            _DCB.EofChar           = tempDCB.EofChar;
            _DCB.ErrorChar         = tempDCB.ErrorChar;
            _DCB.EvtChar           = tempDCB.EvtChar;
            _DCB.flags             = tempDCB.flags;
            _DCB.wReserved         = tempDCB.wReserved;
            _DCB.wReserved1        = tempDCB.wReserved1;
            _DCB.XoffChar          = tempDCB.XoffChar;
            _DCB.XoffLim           = tempDCB.XoffLim;
            _DCB.XonChar           = tempDCB.XonChar;
            _DCB.XonLim            = tempDCB.XonLim;

            // Applies the merged DCB. If the driver rejects it, for example because of an
            // unsupported baud rate, the handle is closed and Open fails.
            if (!SetCommState(Handle, ref _DCB))
            {
                Close();
                return false;
            }
            // -1 is stored as the all-ones DWORD in the native struct. Both multipliers are 0, so
            // each read or write is bounded by a flat 4000 ms instead of a time that grows with
            // the byte count.
            timeouts.ReadIntervalTimeout = -1;
            timeouts.ReadTotalTimeoutMultiplier = 0;
            timeouts.ReadTotalTimeoutConstant = 4000;
            timeouts.WriteTotalTimeoutMultiplier = 0;
            timeouts.WriteTotalTimeoutConstant = 4000;
            if (!SetCommTimeouts(Handle, ref timeouts))
            {
                Close();
                return false;
            }
            return true;
        }

        // 定义 Ce/Win 平台
        public static readonly bool UsingWinCE = false;
        private const string Coredll = "coredll.dll";
        private const string Kernel32 = "kernel32.dll";
        /// <summary>
        /// Starting value reported by ReadTimeout and WriteTimeout until one of their setters
        /// succeeds.
        /// </summary>
        public const int InfiniteTimeout = -1;

        /// <summary>
        /// Multicast delegate holding the OnDataReceived subscribers. Listening invokes it with
        /// this port as its argument.
        /// </summary>
        public iSerialDataReceivedEventHandler _DataReceivedHandler;

        #region WinCE API 部分
        /// <summary>
        /// Access rights for CreateFile, ORed together so the handle can both read and write.
        /// </summary>
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const int OPEN_EXISTING = 3;
        /// <summary>
        /// Sentinel meaning no handle. CreateFile returns it on failure, and _Handle holds it
        /// whenever the port is closed.
        /// </summary>
        private const int INVALID_HANDLE_VALUE = -1;

        // Purging buffers constants
        public const int PURGE_RXABORT = 0x0002;  //退出所有挂接的读过程，不管是否已经完成
        /// <summary>
        /// PurgeComm flags, combined with bitwise OR: DiscardInBuffer passes 0x0008 | 0x0002 =
        /// 0x000A, and DiscardOutBuffer passes 0x0004 | 0x0001 = 0x0005.
        /// </summary>
        public const int PURGE_RXCLEAR = 0x0008;  //除去接受缓冲区
        public const int PURGE_TXABORT = 0x0001;  //退出所有挂接的写过程，不管是否已经完成
        public const int PURGE_TXCLEAR = 0x0004;  //除去输出缓冲区

        // DCB structure constants
        #region DCB STRUCTURE
        private const byte ONESTOPBIT = 0;          //1位停止符
        /// <summary>
        /// Native byte values for DCB.StopBits. Helper maps them to and from the StopBits enum.
        /// </summary>
        private const byte ONE5STOPBITS = 1;        //1.5位停止符
        private const byte TWOSTOPBITS = 2;         //2位停止符
        /// <summary>
        /// Native byte values for DCB.Parity. Helper maps them to and from the Parity enum.
        /// </summary>
        private const byte NOPARITY = 0;            //无奇偶校验模式
        private const byte ODDPARITY = 1;           //奇数校验模式
        private const byte EVENPARITY = 2;          //偶数校验模式
        private const byte MARKPARITY = 3;          //校验位总是1的过程
        private const byte SPACEPARITY = 4;         //校验位总是0的过程
        #endregion
        /// <summary>
        /// Event mask bits for SetCommMask and WaitCommEvent. Listening arms only EV_RXCHAR, which
        /// fires when a character arrives in the input buffer.
        /// </summary>
        public const uint EV_RXCHAR = 0x0001;
        public const uint EV_RXFLAG = 0x0002;
        public const uint EV_TXEMPTY = 0x0004;
        public const uint EV_CTS = 0x0008;
        public const uint EV_DSR = 0x0010;
        public const uint EV_RLSD = 0x0020;
        public const uint EV_BREAK = 0x0040;
        public const uint EV_ERR = 0x0080;
        public const uint EV_RING = 0x0100;
        public const uint EV_PERR = 0x0200;
        public const uint EV_RX80FULL = 0x0400;
        public const uint EV_EVENT1 = 0x0800;
        public const uint EV_EVENT2 = 0x1000;
        public const uint EV_POWER = 0x2000;

        // Line status constants
        #region LINE_STATUS
        public const uint CE_RXOVER         = 0x01; //!< a characters in actual bytes received
        /// <summary>
        /// Error bits that ClearCommError reports through lpErrors; several can be set at once.
        /// </summary>
        public const uint CE_OVERRUN        = 0x02;
        public const uint CE_RXPARITY       = 0x04; //!< a character with parity was received
        public const uint CE_FRAME          = 0x08; //!< framing error
        public const uint CE_BREAK          = 0x10; //!< break signal was received
        public const uint CE_TXFULL         = 0x100;//!< a character was not put in the queue of character to be sent because it was full
        public const uint CE_PTO            = 0x200;//!< a write operation timed-out
        public const uint CE_IOE            = 0x400;//!< another input-output error
        public const uint CE_DNS            = 0x800;//!< device is not selected (?) 
        public const uint CE_OOP            = 0x1000;
        public const uint CE_MODE           = 0x8000;//!< argument passed  not valid or not available
        #endregion
        #endregion

        #region MONO.WINCE API 部分
        /// <summary>
        /// CE 平台特有
        /// </summary>
        /// <param name="lpFileName"></param>
        /// <param name="dwDesiredAccess"></param>
        /// <param name="dwShareMode"></param>
        /// <param name="lpSecurityAttributes"></param>
        /// <param name="dwCreationDisposition"></param>
        /// <param name="dwFlagsAndAttributes"></param>
        /// <param name="hTemplateFile"></param>
        /// <returns></returns>
        [DllImport("coredll.dll", EntryPoint = "CreateFile", SetLastError = true)]
        static extern int CreateFileCE(
           String lpFileName,						// file name
           UInt32 dwDesiredAccess,					// access mode
           int dwShareMode,						// share mode
           int lpSecurityAttributes,	// SD
           int dwCreationDisposition,				// how to create
           int dwFlagsAndAttributes,				// file attributes
           int hTemplateFile	// handle to template file
           );
        /// <summary>
        /// PC 平台特有
        /// </summary>
        /// <param name="lpFileName"></param>
        /// <param name="dwDesiredAccess"></param>
        /// <param name="dwShareMode"></param>
        /// <param name="lpSecurityAttributes"></param>
        /// <param name="dwCreationDisposition"></param>
        /// <param name="dwFlagsAndAttributes"></param>
        /// <param name="hTemplateFile"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll", EntryPoint = "CreateFile", SetLastError = true)]
        static extern int CreateFileWin(
           String lpFileName,						// file name
           UInt32 dwDesiredAccess,					// access mode
           int dwShareMode,						// share mode
           int lpSecurityAttributes,	// SD
           int dwCreationDisposition,				// how to create
           int dwFlagsAndAttributes,				// file attributes
           int hTemplateFile	// handle to template file
           );
        //Ce和PC通用方法
        private static int CreateFile(
           String lpFileName,						// file name
           UInt32 dwDesiredAccess,					// access mode
           int dwShareMode,						// share mode
           int lpSecurityAttributes,	// SD
           int dwCreationDisposition,				// how to create
           int dwFlagsAndAttributes,				// file attributes
           int hTemplateFile	// handle to template file
           )
        {
            // Every native call goes through a wrapper like this one, which picks the coredll.dll
            // or kernel32.dll import by UsingWinCE. UsingWinCE is a static readonly false, so the
            // kernel32.dll entry is the one called.
            if (UsingWinCE)
                return CreateFileCE(lpFileName, dwDesiredAccess, dwShareMode, lpSecurityAttributes, dwCreationDisposition, dwFlagsAndAttributes, hTemplateFile);
            else
                return CreateFileWin(lpFileName, dwDesiredAccess, dwShareMode, lpSecurityAttributes, dwCreationDisposition, dwFlagsAndAttributes, hTemplateFile);
        }

        /// <summary>
        /// Fills a DCB with the driver's current line settings. Open uses it to obtain the fields
        /// it does not set itself.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "GetCommState", SetLastError = true)]
         static extern bool GetCommStateCE(int hFile, ref DCB lpDCB);

        [DllImport("kernel32.dll", EntryPoint = "GetCommState", SetLastError = true)]
        static extern bool GetCommStateWin(int hFile, ref DCB lpDCB);

        static bool GetCommState(int hFile, ref DCB lpDCB)
        {
            if (UsingWinCE)
                return GetCommStateCE(hFile, ref lpDCB);
            else
                return GetCommStateWin(hFile, ref lpDCB);
        }

        [DllImport("coredll.dll", EntryPoint = "BuildCommDCB", SetLastError = true)]
        static extern bool BuildCommDCBCE(
            string lpDef,
            ref DCB lpDCB
            );
        [DllImport("kernel32.dll", EntryPoint = "BuildCommDCB", SetLastError = true)]
        static extern bool BuildCommDCBWin(
            string lpDef,
            ref DCB lpDCB
            );
        static bool BuildCommDCB(
            string lpDef,
            ref DCB lpDCB
            )
        {
            if (UsingWinCE)
                return BuildCommDCBCE(lpDef,ref lpDCB);
            else
                return BuildCommDCBWin(lpDef, ref lpDCB);
        }

        /// <summary>
        /// Applies a whole DCB at once, so each property setter sends every field of _DCB, not only
        /// the one that changed.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "SetCommState", SetLastError = true)]
        static extern bool SetCommStateCE(int hFile, ref DCB lpDCB);
        [DllImport("kernel32.dll", EntryPoint = "SetCommState", SetLastError = true)]
        static extern bool SetCommStateWin(int hFile, ref DCB lpDCB);
        static bool SetCommState(int hFile, ref DCB lpDCB)
        {
            if (UsingWinCE)
                return SetCommStateCE(hFile, ref lpDCB);
            else
                return SetCommStateWin(hFile, ref lpDCB);
        }
        /// <summary>
        /// Mirrors the native COMMTIMEOUTS; its field order must match because it is passed by ref
        /// to the driver. All values are in milliseconds.
        /// </summary>
        struct COMMTIMEOUTS
        {
            public int ReadIntervalTimeout;        // 读间隔（在两个字节之间最大超时时间）
            public int ReadTotalTimeoutMultiplier;   // 读取每个字符的超时时间
            public int ReadTotalTimeoutConstant;    // 读取字符超时间隔时间（常数间隔部分）
            public int WriteTotalTimeoutMultiplier;  // 写超时系数
            public int WriteTotalTimeoutConstant;   // 写超时间隔（常数间隔部分）
        }

        /// <summary>
        /// The ReadTimeout and WriteTimeout setters start from these driver values, so changing one
        /// field keeps the other four.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "GetCommTimeouts", SetLastError = true)]
        static extern bool GetCommTimeoutsCE(int hFile, ref COMMTIMEOUTS lpCommTimeouts);

        [DllImport("kernel32.dll", EntryPoint = "GetCommTimeouts", SetLastError = true)]
        static extern bool GetCommTimeoutsWin(int hFile, ref COMMTIMEOUTS lpCommTimeouts);

        static bool GetCommTimeouts(int hFile, ref COMMTIMEOUTS lpCommTimeouts)
        {
            if (UsingWinCE)
                return GetCommTimeoutsCE(hFile, ref lpCommTimeouts);
            else
                return GetCommTimeoutsWin(hFile, ref lpCommTimeouts);
        }

        [DllImport("coredll.dll", EntryPoint = "SetCommTimeouts")]
        static extern bool SetCommTimeoutsCE(int hFile, ref COMMTIMEOUTS lpCommTimeouts);

        [DllImport("kernel32.dll", EntryPoint = "SetCommTimeouts")]
        static extern bool SetCommTimeoutsWin(int hFile, ref COMMTIMEOUTS lpCommTimeouts);

        static bool SetCommTimeouts(int hFile, ref COMMTIMEOUTS lpCommTimeouts)
        {
            if (UsingWinCE)
                return SetCommTimeoutsCE(hFile, ref lpCommTimeouts);
            else
                return SetCommTimeoutsWin(hFile, ref lpCommTimeouts);
        }

        /// <summary>
        /// Requests driver input and output queue sizes in bytes.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "SetupComm")]
        static extern bool SetupCommCE(int hFile, uint dwInQueue, uint dwOutQueue);

        [DllImport("kernel32.dll", EntryPoint = "SetupComm")]
        static extern bool SetupCommWin(int hFile, uint dwInQueue, uint dwOutQueue);

        static bool SetupComm(int hFile, uint dwInQueue, uint dwOutQueue)
        {
            if (UsingWinCE)
                return SetupCommCE(hFile, dwInQueue, dwOutQueue);
            else
                return SetupCommWin(hFile, dwInQueue, dwOutQueue);
        }

        /// <summary>
        /// Mirrors the native COMSTAT. Flags holds hold and state bits tested with the masks above,
        /// cbInQue counts received bytes not yet read, and cbOutQue counts bytes still waiting to
        /// be sent. BytesToRead and Read rely on cbInQue.
        /// </summary>
        public struct COMSTAT
        {
            internal const uint fCtsHold = 0x1;
            internal const uint fDsrHold = 0x2;
            internal const uint fRlsdHold = 0x4;
            internal const uint fXoffHold = 0x8;
            internal const uint fXoffSent = 0x10;
            internal const uint fEof = 0x20;
            internal const uint fTxim = 0x40;

            internal uint Flags;
            public uint cbInQue;
            public uint cbOutQue;
        }

        /// <summary>
        /// Unlike the other imports, this one takes the handle as IntPtr, so callers here wrap the
        /// int handle with new IntPtr(Handle). It reports the error bits, clears them so I/O can go
        /// on, and fills COMSTAT.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "ClearCommError", SetLastError = true)]
        static extern bool ClearCommErrorCE(
            IntPtr  hFile,        // handle to communications device
            ref uint lpErrors,       // error information
            ref COMSTAT lpStat  // status information
            );

        [DllImport("kernel32.dll", EntryPoint = "ClearCommError", SetLastError = true)]
        static extern bool ClearCommErrorWin(
            IntPtr hFile,        // handle to communications device
            ref uint lpErrors,       // error information
            ref COMSTAT lpStat  // status information
            );

        public static bool ClearCommError(
            IntPtr hFile,        // handle to communications device
            ref uint lpErrors,       // error information
            ref COMSTAT lpStat  // status information
            )
        {
            if (UsingWinCE)
                return ClearCommErrorCE(hFile, ref lpErrors, ref lpStat);
            else
                return ClearCommErrorWin(hFile, ref lpErrors, ref lpStat);
        }

        /// <summary>
        /// ReadFile into a managed array. On the synchronous handle from Open, lpOverlapped is
        /// passed as 0 and the call returns when the bytes are read or the read timeout elapses.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "ReadFile", SetLastError = true)]
        static extern bool ReadFileCE(
        int hFile,								// handle to file
        byte[] lpBuffer,						// data buffer
        int nNumberOfBytesToRead,				// number of bytes to read
        ref int lpNumberOfBytesRead,			// number of bytes read
        int lpOverlapped 	    // overlapped buffer
        );

        [DllImport("kernel32.dll", EntryPoint = "ReadFile", SetLastError = true)]
        static extern bool ReadFileWin(
        int hFile,								// handle to file
        byte[] lpBuffer,						// data buffer
        int nNumberOfBytesToRead,				// number of bytes to read
        ref int lpNumberOfBytesRead,			// number of bytes read
        int lpOverlapped 	    // overlapped buffer
        );

        public static bool ReadFile(
        int hFile,								// handle to file
        byte[] lpBuffer,						// data buffer
        int nNumberOfBytesToRead,				// number of bytes to read
        ref int lpNumberOfBytesRead,			// number of bytes read
        int lpOverlapped 	    // overlapped buffer
        )
        {
            if (UsingWinCE)
                return ReadFileCE(hFile, lpBuffer, nNumberOfBytesToRead, ref lpNumberOfBytesRead, lpOverlapped);
            else
                return ReadFileWin(hFile, lpBuffer, nNumberOfBytesToRead, ref lpNumberOfBytesRead, lpOverlapped);
        }

        /// <summary>
        /// Pointer overload of ReadFile for callers reading into fixed or unmanaged memory; it
        /// requires an unsafe context.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "ReadFile", SetLastError = true)]
        static extern unsafe bool ReadFileCE(
        int hFile,								// handle to file
        byte* lpBuffer,						// data buffer
        int nNumberOfBytesToRead,				// number of bytes to read
        ref int lpNumberOfBytesRead,			// number of bytes read
        int lpOverlapped 	    // overlapped buffer
        );

        [DllImport("kernel32.dll", EntryPoint = "ReadFile", SetLastError = true)]
        static extern unsafe bool ReadFileWin(
        int hFile,								// handle to file
        byte* lpBuffer,						// data buffer
        int nNumberOfBytesToRead,				// number of bytes to read
        ref int lpNumberOfBytesRead,			// number of bytes read
        int lpOverlapped 	    // overlapped buffer
        );

        public static unsafe bool ReadFile(
        int hFile,								// handle to file
        byte* lpBuffer,						// data buffer
        int nNumberOfBytesToRead,				// number of bytes to read
        ref int lpNumberOfBytesRead,			// number of bytes read
        int lpOverlapped 	    // overlapped buffer
        )
        {
            if (UsingWinCE)
                return ReadFileCE(hFile, lpBuffer, nNumberOfBytesToRead, ref lpNumberOfBytesRead, lpOverlapped);
            else
                return ReadFileWin(hFile, lpBuffer, nNumberOfBytesToRead, ref lpNumberOfBytesRead, lpOverlapped);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct OVERLAPPED
        {
            public int Internal;
            public int InternalHigh;
            public int Offset;
            public int OffsetHigh;
            public int hEvent;
        }

        /// <summary>
        /// Used by every Write overload with lpOverlapped 0. The number of bytes actually written
        /// comes back through lpNumberOfBytesWritten.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "WriteFile", SetLastError = true)]
        static extern bool WriteFileCE(
        int hFile,								// handle to file
        byte[] lpBuffer,						// data buffer
        int nNumberOfBytesToWrite,				// number of bytes to write
        ref int lpNumberOfBytesWritten,			// number of bytes written
        int lpOverlapped // overlapped buffer
        );

        [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        static extern bool WriteFileWin(
        int hFile,								// handle to file
        byte[] lpBuffer,						// data buffer
        int nNumberOfBytesToWrite,				// number of bytes to write
        ref int lpNumberOfBytesWritten,			// number of bytes written
        int lpOverlapped // overlapped buffer
        );

        static bool WriteFile(
        int hFile,								// handle to file
        byte[] lpBuffer,						// data buffer
        int nNumberOfBytesToWrite,				// number of bytes to write
        ref int lpNumberOfBytesWritten,			// number of bytes written
        int lpOverlapped // overlapped buffer
        )
        {
            if (UsingWinCE)
                return WriteFileCE(hFile, lpBuffer, nNumberOfBytesToWrite, ref lpNumberOfBytesWritten, lpOverlapped);
            else
                return WriteFileWin(hFile, lpBuffer, nNumberOfBytesToWrite, ref lpNumberOfBytesWritten, lpOverlapped);
        }

        [DllImport("coredll.dll", EntryPoint = "FlushFileBuffers", SetLastError = true)]
        static extern bool FlushFileBuffersCE(int hFile);
        [DllImport("kernel32.dll", EntryPoint = "FlushFileBuffers", SetLastError = true)]
        static extern bool FlushFileBuffersWin(int hFile);
        static bool FlushFileBuffers(int hFile)
        {
            if (UsingWinCE)
                return FlushFileBuffersCE(hFile);
            else
                return FlushFileBuffersWin(hFile);
        }

        /// <summary>
        /// Discards queued data or aborts pending operations, depending on which PURGE_ flags are
        /// passed.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "PurgeComm", SetLastError = true)]
        static extern bool PurgeCommCE(int hFile, uint dwFlags);
        [DllImport("kernel32.dll", EntryPoint = "PurgeComm", SetLastError = true)]
        static extern bool PurgeCommWin(int hFile, uint dwFlags);
        public static bool PurgeComm(int hFile, uint dwFlags)
        {
            if (UsingWinCE)
                return PurgeCommCE(hFile, dwFlags);
            else
                return PurgeCommWin(hFile, dwFlags);
        }

        /// <summary>
        /// Close and Dispose both release the handle through this wrapper.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        static extern bool CloseHandleCE(int hObject);
        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        static extern bool CloseHandleWin(int hObject);
        static bool CloseHandle(int hObject)
        {
            if (UsingWinCE)
                return CloseHandleCE(hObject);
            else
                return CloseHandleWin(hObject);
        }
        [DllImport("coredll.dll", EntryPoint = "GetLastError", SetLastError = true)]
        static extern uint GetLastErrorCE();
        [DllImport("kernel32.dll", EntryPoint = "GetLastError", SetLastError = true)]
        static extern uint GetLastErrorWin();
        static uint GetLastError()
        {
            if (UsingWinCE)
                return GetLastErrorCE();
            else
                return GetLastErrorWin();
        }

        /// <summary>
        /// Selects which events WaitCommEvent waits for. Listening calls it again after every event
        /// to re-arm EV_RXCHAR.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "SetCommMask", SetLastError = true)]
        static extern bool SetCommMaskCE(int hObject, uint dwEvtMask);

        [DllImport("kernel32.dll", EntryPoint = "SetCommMask", SetLastError = true)]
        static extern bool SetCommMaskWin(int hObject, uint dwEvtMask);

        public static bool SetCommMask(int hObject, uint dwEvtMask)
        {
            if (UsingWinCE)
                return SetCommMaskCE(hObject, dwEvtMask);
            else
                return SetCommMaskWin(hObject, dwEvtMask);
        }

        [DllImport("coredll.dll", EntryPoint = "GetCommMask", SetLastError = true)]
        static extern bool GetCommMaskCE(int hObject,out uint dwEvtMask);

        [DllImport("kernel32.dll", EntryPoint = "GetCommMask", SetLastError = true)]
        static extern bool GetCommMaskWin(int hObject, out uint dwEvtMask);

        static bool GetCommMask(int hObject, out uint dwEvtMask)
        {
            if (UsingWinCE)
                return GetCommMaskCE(hObject,out dwEvtMask);
            else
                return GetCommMaskWin(hObject,out dwEvtMask);
        }

        /// <summary>
        /// With IntPtr.Zero on a non-overlapped handle, this blocks until one of the masked events
        /// occurs and reports the event bits through lpEvtMask.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "WaitCommEvent", SetLastError = true)]
        static extern bool WaitCommEventCE(int hObject, out uint lpEvtMask, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", EntryPoint = "WaitCommEvent", SetLastError = true)]
        static extern bool WaitCommEventWin(int hObject, out uint lpEvtMask, IntPtr lpOverlapped);

        public static bool WaitCommEvent(int hObject, out uint lpEvtMask, IntPtr lpOverlapped)
        {
            if (UsingWinCE)
                return WaitCommEventCE(hObject, out lpEvtMask, lpOverlapped);
            else
                return WaitCommEventWin(hObject, out lpEvtMask, lpOverlapped);
        }



        /// <summary>
        /// Mirrors the native DCB field by field. The layout must match because it is passed by ref
        /// to GetCommState, SetCommState and BuildCommDCB. DCBlength is not computed here; Open
        /// takes it from the driver.
        /// </summary>
        public struct DCB
        {
            public int DCBlength;      /* sizeof(DCB)                     */
            public int BaudRate;       /* Baudrate at which running       */
            public uint flags;//表示DCB结构第5至第16个成员的32个标志位,每个占用一位
            //===================
            public ushort wReserved;      /* Not currently used                 */
            public ushort XonLim;         /* Transmit X-ON threshold            */
            public ushort XoffLim;        /* Transmit X-OFF threshold           */
            public byte ByteSize;         /* Number of bits/byte, 4-8           */
            public byte Parity;           /* 0-4=None,Odd,Even,Mark,Space       */
            public byte StopBits;         /* 0,1,2 = 1, 1.5, 2                  */
            public byte XonChar;          /* Tx and Rx X-ON character           */
            public byte XoffChar;         /* Tx and Rx X-OFF character          */
            public byte ErrorChar;        /* Error replacement char             */
            public byte EofChar;          /* End of Input character             */
            public byte EvtChar;          /* Recieved Event character           */
            public ushort wReserved1;     /* Fill for now.                      */
        }

        /// <summary>
        /// 数字是在32位一个整数中的位置
        /// </summary>
        private enum DCBFlags : int
        {
            /// <summary>
            /// Each value is the mask of one bitfield inside DCB.flags. fDtrControl (48 = 0x30,
            /// bits 4-5) and fRtsControl (12288 = 0x3000, bits 12-13) are two-bit fields that hold
            /// 0-3, and fDummy2 covers bits 15-31.
            /// </summary>
            fBinary = 1,
            fParity = 2,//=1，允许奇偶检查
            fOutxCtsFlow = 4,//=1，CTS线打开一个输出流遵守控制。=0，CTS线不遵守控制
            fOutxDsrFlow = 8,//=1，DSR线打开一个输出流遵守控制。=0，DSR线不遵守控制
            fDtrControl = 48,//=0，DTR线只允许初始化为ON。
            fDsrSensitivity = 64,//=1，通讯驱动程序忽略除DSR线上信号之外的字节。=0，忽略DSR线
            fTXContinueOnXoff = 128,//=1，当输入缓冲区已满，Xonchar已经被发送之后，同时传输已经超时，发送xoffchar以停止接收字符。=0，当输入缓冲区小于fxofflim字节时，发送XOFF。
            fOutX = 256,//=1，当接收到XOFFchar字符时，接收停止。为1时，通讯驱动程序检查从行的远端接收到的XON/XOFF字符，并且无论收到什么字符都终止发送，为TXContinueOnXoff闪烁时传送XoffChar字符。取值1时，XON/XOFF流程控制为发送字符。
            fInX = 512,//1时，XON/XOFF流程控制被用于接收字符。为1时，当输入缓冲区快满的时候(也就是说，该缓冲区小于fxofflim字节)，XoffChar即被发送，为TXContinueOnXoff则停止发送。当输入缓冲区快空时(大于fxonlim字节)，XonChar则已被发送。
            fErrorChar = 1024,//=1，用ErrorChar成员指定的字符来替换所有接收到的找不到合理匹配的字符。
            fNull = 2048,//等于1时，表示接收该字符
            fRtsControl = 12288,//=0，RTS线初始为ON。=1，不使用RTS线。=2，如果OutxCtsFlow标志为真，则输入缓冲区快要满的时候，置于发送请求信号ON。=3，打开以传送数据。
            fAbortOnError = 16384,//1时，通讯驱动程序在错误(致命的接收错误、发送错误)时终止读写操作。应用程序直到发出ClearCommError调用后才能继续进行操作；为0时，错误不会影响到读写操作。
            fDummy2 = -0x8000//保留位
        }

        /// <summary>
        /// whichFlag is a bit position, not a DCBFlags mask. The field width depends on the
        /// position: 2 bits at positions 4 and 12, 17 bits at 15, and 1 bit otherwise. Example:
        /// whichFlag 12 with setting 2 gives a shifted setting of 0x2000 and a mask of 0x3000.
        /// </summary>
        internal void SetDcbFlag(int whichFlag, int setting, DCB dcb)
        {
            setting = setting << whichFlag;

            uint setBits;
            if (whichFlag == 4 || whichFlag == 12) // fDtrControl / fRtsControl 位
            {
                setBits = 0x00000003;
            }
            else if (whichFlag == 15) // fDummy2 位
            {
                setBits = 0x0001FFFF;
            }
            else
            {
                setBits = 0x00000001;
            }
            // Clears the field in the flags of the dcb parameter, then ORs in the shifted setting,
            // leaving all other bits as they were. setting is not masked, so it must fit the
            // field's width.
            dcb.flags = (dcb.flags & ~(setBits << whichFlag)) | (uint)setting;
        }
        #endregion

        #region 独有API部分
        /// <summary>
        /// Guards Dispose(bool), so a repeated Dispose, or the finalizer after Dispose, does
        /// nothing more.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// The default name already carries the colon, so Open passes it through unchanged.
        /// </summary>
        private string portName = "COM1:";
        public bool isOpen = false;
        /// <summary>
        /// Stays invalid until Open succeeds. IsOpen and every I/O method test this value.
        /// </summary>
        private int _Handle = INVALID_HANDLE_VALUE;
        /// <summary>
        /// Reported by the timeout getters. It changes only when a setter manages to update the
        /// driver timeouts.
        /// </summary>
        private int readTimeout = InfiniteTimeout;
        private int writeTimeout = InfiniteTimeout;
        /// <summary>
        /// Holds the line settings both before and after Open; see the properties below.
        /// </summary>
        private DCB _DCB = new DCB();
        /// <summary>
        /// Locks the check-and-start in the OnDataReceived add accessor.
        /// </summary>
        private object syncLocker = new object();
        // 用于保存端口数据接收事件处理线程
        private Thread _ListeningThread = null;
        /// <summary>
        /// Auto-reset and initially unsignaled. The Handle setter sets it on every valid
        /// assignment, and Listening waits on it after WaitCommEvent fails. A signal with no waiter
        /// stays set until one wait consumes it, so an Open done before the listener reaches its
        /// wait still lets that wait pass.
        /// </summary>
        private AutoResetEvent _HandleValidEvent = new AutoResetEvent(false);

        public XSerialPort()
        {
        }

        /// <summary>
        /// Goes through the properties. With no handle yet, they only store the values in _DCB, and
        /// Open applies them later.
        /// </summary>
        public XSerialPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            this.PortName = portName;
            this.BaudRate = baudRate;
            this.Parity = parity;
            this.DataBits = dataBits;
            this.StopBits = stopBits;
        }


        // public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            // Dispose(true) also releases the managed AutoResetEvent. SuppressFinalize then skips
            // the finalizer, since nothing is left for it to do.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~XSerialPort()
        {
            // From the finalizer only the native handle is closed; managed objects may already be
            // finalized, so they are not touched.
            Dispose(false);
        }

        // protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                // free other managed objects that implement IDisposable only
                if (this._HandleValidEvent != null)
                {
                    // The event is closed before the handle is reset. The Handle setter touches
                    // the event only for valid values, so assigning INVALID_HANDLE_VALUE below
                    // does not use it.
                    this._HandleValidEvent.Close();
                    this._HandleValidEvent = null;
                }
            }

            if (this.Handle != INVALID_HANDLE_VALUE)
            {
                CloseHandle(this.Handle);
                this.Handle = INVALID_HANDLE_VALUE;
            }

            // free native resources here if there are any.

            disposed = true;
        }
        #region 属性

        /// <summary>
        /// Open reads this each time, so a new name takes effect on the next Open. Changing it
        /// while the port is open does not affect the current handle.
        /// </summary>
        public string PortName
        {
            get { return portName; }
            set
            {
                portName = value;
            }
        }

        // Port Open Status
        public bool IsOpen
        {
            // Depends only on the handle, so it turns false after Close or after a failed Open.
            get
            {
                if (this.Handle != INVALID_HANDLE_VALUE)
                    return true;
                return false;
            }
        }

        // Port resource handle
        public int Handle
        {
            get { return _Handle; }
            // Private setter, assigned only by Open, Close and Dispose. A valid value signals
            // _HandleValidEvent; assigning INVALID_HANDLE_VALUE does not reset the event.
            private set
            {
                _Handle = value;
                if (_Handle != INVALID_HANDLE_VALUE)
                {
                    // Notify Port Handle is Valid
                    _HandleValidEvent.Set();
                }
            }
        }

        // ReadTimeout (millisecond)
        public int ReadTimeout
        {
            get
            {
                return readTimeout;
            }
            // Read-modify-write that changes only ReadTotalTimeoutConstant, in milliseconds. With
            // no open handle, or if either call fails, nothing is stored and the getter keeps
            // returning the previous value.
            set
            {
                COMMTIMEOUTS timeouts = new COMMTIMEOUTS();
                if (this.Handle != INVALID_HANDLE_VALUE &&
                    GetCommTimeouts(this.Handle, ref timeouts))
                {
                    timeouts.ReadTotalTimeoutConstant = value;
                    if (SetCommTimeouts(this.Handle, ref timeouts))
                    {
                        readTimeout = value;
                    }
                }
            }
        }

        // WriteTimeout (millisecond)
        public int WriteTimeout
        {
            get { return writeTimeout; }
            // Same pattern as ReadTimeout, applied to WriteTotalTimeoutConstant.
            set
            {
                COMMTIMEOUTS timeouts = new COMMTIMEOUTS();
                if (this.Handle != INVALID_HANDLE_VALUE &&
                    GetCommTimeouts(this.Handle, ref timeouts))
                {
                    timeouts.WriteTotalTimeoutConstant = value;
                    if (SetCommTimeouts(this.Handle, ref timeouts))
                    {
                        writeTimeout = value;
                    }
                }
            }
        }
        // Serial Port Descriptor

        public int BaudRate
        {
            get { return this._DCB.BaudRate; }
            // While the port is open, the change goes to the driver at once and is rolled back on
            // failure. While closed, the value only waits in _DCB for Open.
            set
            {
                if (this.IsOpen)
                    this.SetBaudRate(value);
                else
                    this._DCB.BaudRate = value;
            }
        }

        public int DataBits
        {
            get { return this._DCB.ByteSize; }
            // The int is cast to byte, so values outside 0-255 wrap: 264 becomes 8.
            set
            {
                if (this.IsOpen)
                    this.SetDataBits((byte)value);
                else
                    this._DCB.ByteSize = (byte)value;
            }
        }

        public StopBits StopBits
        {
            // A native byte outside 0-2 reads back as StopBits.None.
            get { return Helper.ConvertNativeByteToStopBitsEnum(this._DCB.StopBits); }
            set
            {
                if (this.IsOpen)
                    this.SetStopBits(value);
                else
                    this._DCB.StopBits = Helper.ConvertStopBitsEnumToNativeByte(value);
            }
        }

        public Parity Parity
        {
            get { return Helper.ConvertNativeByteToParityEnum(this._DCB.Parity); }
            set
            {
                if (this.IsOpen)
                    this.SetParity(value);
                else
                    this._DCB.Parity = Helper.ConvertParityEnumToNativeByte(value);
            }
        }
        #endregion
        #region 私有方法
        internal void SetBaudRate(int baudRate)
        {
            // A nonpositive rate or an unchanged value skips the driver call. On failure _DCB is
            // restored: a rejected change from 9600 to 250000 leaves BaudRate reading 9600. Called
            // with no open handle, SetCommState fails, so the old value is restored.
            if (baudRate <= 0 || this.BaudRate == baudRate)
                return;
            int oldBaudRate = this.BaudRate;
            this._DCB.BaudRate = baudRate;
            if (!SetCommState(this.Handle, ref _DCB))
            {
                this._DCB.BaudRate = oldBaudRate;
            }
        }

        internal void SetDataBits(byte dataBits)
        {
            // dataBits is a byte and cannot be negative, so this check only rejects 0.
            if (dataBits <= 0 || this.DataBits == dataBits)
                return;
            byte oldDataBits = (byte)this.DataBits;
            this._DCB.ByteSize = dataBits;
            if (!SetCommState(this.Handle, ref _DCB))
            {
                this._DCB.ByteSize = oldDataBits;
            }
        }
        /// <summary>
        /// The comparison uses the mapped getter, so StopBits.None never equals the current value
        /// and is written as ONESTOPBIT through Helper's default branch. On failure the old enum is
        /// converted back to restore the byte.
        /// </summary>
        public void SetStopBits(StopBits stopBits)
        {
            if (this.StopBits == stopBits)
                return;
            StopBits oldStopBits = this.StopBits;
            this._DCB.StopBits = Helper.ConvertStopBitsEnumToNativeByte(stopBits);
            if (!SetCommState(this.Handle, ref _DCB))
            {
                this._DCB.StopBits = Helper.ConvertStopBitsEnumToNativeByte(oldStopBits);
            }
        }

        /// <summary>
        /// Same compare, apply and roll-back pattern as SetStopBits, with any unknown Parity
        /// written as NOPARITY.
        /// </summary>
        public void SetParity(Parity parity)
        {
            if (this.Parity == parity)
                return;
            Parity oldParity = this.Parity;
            this._DCB.Parity = Helper.ConvertParityEnumToNativeByte(parity);
            if (!SetCommState(this.Handle, ref _DCB))
            {
                this._DCB.Parity = Helper.ConvertParityEnumToNativeByte(oldParity);
            }
        }
        #endregion
        /// <summary>
        /// Safe to call when already closed. Once WaitCommEvent fails on the closed handle,
        /// Listening parks until Open assigns a new handle.
        /// </summary>
        public void Close()
        {
            if (this.Handle != INVALID_HANDLE_VALUE)
            {
                CloseHandle(this.Handle);
                this.Handle = INVALID_HANDLE_VALUE;
            }
        }
        public int BytesToRead
        {
            get
            {

                // Returns the driver's count of received but unread bytes, or 0 with no handle.
                // Reading it also clears pending line errors, as a side effect of ClearCommError.
                bool b = Handle != INVALID_HANDLE_VALUE;
                COMSTAT stat;
                uint err;
                bool success;
                int retVal;
                if (b)
                {
                    stat = new COMSTAT();
                    err = 0;
                    // Has anything been queued since the last call to Read?
                    success = ClearCommError(new IntPtr(Handle), ref err, ref stat);
                    retVal = (int)stat.cbInQue;
                }
                else
                {
                    retVal = 0;
                }
                return retVal;
            }
        }
        public int Read(byte[] buffer, int NumBytes)
        {
            return Read(buffer, 0, NumBytes);
        }
        /// <summary>
        /// offset must lie inside buffer, and offset + NumBytes must not exceed its length. An
        /// empty buffer therefore always throws, because offset 0 &gt;= 0.
        /// </summary>
        public int Read(byte[] buffer, int offset, int NumBytes)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException();
            }
            if (offset >= buffer.Length)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (offset + NumBytes > buffer.Length)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (Handle != INVALID_HANDLE_VALUE)
            {

                int numBytesRead = 0;
                // Has anything been queued since the last call to Read?
                COMSTAT stat = new COMSTAT();
                uint errorStatus2 = 0;
                ClearCommError(new IntPtr(Handle), ref errorStatus2, ref stat);
                // Read never waits for data. With an empty queue it returns 0 at once; otherwise
                // it asks for at most the queued count. With 10 bytes queued and NumBytes 4 it
                // reads 4 and leaves 6; with 3 queued it reads 3.
                if (stat.cbInQue != 0)
                {
                    int BytesToRead;
                    if (stat.cbInQue <= NumBytes)
                    {
                        BytesToRead = (int)stat.cbInQue;
                    }
                    else
                    {
                        BytesToRead = NumBytes;
                    }
                    // ReadFile fills the array it receives from index 0, so the bytes go into a
                    // temporary array first and numBytesRead of them are then copied to offset.
                    byte[] DataBuf = new byte[BytesToRead];
                    ReadFile(Handle, DataBuf, BytesToRead, ref numBytesRead, 0);
                    Array.Copy(DataBuf, 0, buffer, offset, numBytesRead);
                    DataBuf = null;
                    return numBytesRead;
                }
                else
                {
                    return 0;
                }
            }
            return 0;
        }
        public byte[] ReadExistingBytes()
        {
            // The count is taken once; bytes that arrive afterwards stay queued for the next call.
            // An empty array, never null, means nothing was available.
            int length = BytesToRead;
            if (length == 0)
                return new byte[] { };
            byte[] readBuffer = new byte[length];
            if (Read(readBuffer, length) == 0)
                return new byte[] { };
            return readBuffer;
        }
        public string ReadExisting()
        {
            // Decoded as UTF-8. A multibyte character whose bytes are split across two calls
            // decodes as replacement characters in both results.
            byte[] szBytesString = ReadExistingBytes();
            if (szBytesString.Length != 0)
                return Encoding.UTF8.GetString(szBytesString, 0, szBytesString.Length);
            return string.Empty;
        }
        public byte ReadByte()
        {
            // Returns 0 both for a received zero byte and for an empty queue, since Read returns 0
            // without waiting.
            byte[] data = new byte[1];
            byte retdata;
            if (Read(data, 1) != 0)
            {
                retdata = data[0];
                data = null;
                return retdata;
            }
            else
            {
                data = null;
                return 0;
            }
        }
        public int Write(byte[] WriteBytes, int length)
        {
            // A null array or a closed port returns 0 without calling WriteFile. A length above
            // the array size is clamped: length 10 with a 6-byte array writes 6. The result is the
            // count WriteFile reports, within the 4000 ms write timeout set by Open.
            if ((Handle != INVALID_HANDLE_VALUE) && (WriteBytes != null))
            {
                int NumBytes = 0;
                WriteFile(Handle, WriteBytes, Math.Min(length, WriteBytes.Length), ref NumBytes, 0);
                return NumBytes;
            }
            else
            {
                return 0;
            }
        }
        public int Write(byte[] WriteBytes, int offset, int length)
        {
            // Unlike Read, this overload rejects a null array, an offset outside the array and a
            // nonpositive length by returning 0 instead of throwing.
            if ((WriteBytes == null) || (offset < 0) || (offset >= WriteBytes.Length) || (length <= 0))
                return 0;
            else if ((Handle != INVALID_HANDLE_VALUE) && (WriteBytes != null))
            {
                int NumBytes = 0;
                // With offset 0 and a length that fits, the bytes are written straight from the
                // caller's array.
                if (offset == 0 && length <= WriteBytes.Length)
                    WriteFile(Handle, WriteBytes, length, ref NumBytes, 0);
                else
                {
                    // Otherwise the tail from offset is copied and cut to length: with 8 bytes,
                    // offset 3 and length 10, dataLen is min(5, 10) = 5.
                    int dataLen = WriteBytes.Length - offset;
                    dataLen = dataLen < length ? dataLen : length;
                    byte[] dataBuf = new byte[dataLen];
                    Array.Copy(WriteBytes, offset, dataBuf, 0, dataLen);

                    WriteFile(Handle, dataBuf, dataLen, ref NumBytes, 0);
                }
                return NumBytes;
            }
            else
            {
                return 0;
            }
        }
        public int Write(string str)
        {
            if (string.IsNullOrEmpty(str))
                return 0;
            // The byte count can exceed str.Length ("é" is two UTF-8 bytes). The return value
            // counts bytes written, not characters.
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            return Write(bytes, bytes.Length);
        }
        public void DiscardInBuffer()
        {
            if (this.Handle != INVALID_HANDLE_VALUE)
            {
                // Drops received data that has not been read yet and aborts pending reads.
                PurgeComm(this.Handle, PURGE_RXCLEAR | PURGE_RXABORT);
            }
        }
        public void DiscardOutBuffer()
        {
            if (this.Handle != INVALID_HANDLE_VALUE)
            {
                // Drops data that has not been sent yet and aborts pending writes.
                PurgeComm(this.Handle, PURGE_TXCLEAR | PURGE_TXABORT);
            }
        }
        #region 异步操作
       
        public event iSerialDataReceivedEventHandler OnDataReceived
        {
            add
            {
                // The thread starts before the first handler is added, so Listening may finish a
                // wait before anyone has subscribed. It checks for null before invoking, so that
                // case is harmless.
                lock (syncLocker)
                {
                    if (_DataReceivedHandler == null)
                    {
                        // 没有注册的处理方法，开启监听线程
                        StartDataReceiveThread();
                    }
                }

                _DataReceivedHandler += value;
            }
            remove
            {
                // Removing the last subscriber stops the thread; a later subscription starts a
                // fresh one.
                _DataReceivedHandler -= value;
                if (_DataReceivedHandler == null)
                {
                    // 没有注册的处理方法，停止监听线程
                    StopDataReceiveThread();
                }
            }
        }
        private void StartDataReceiveThread()
        {
            if (_ListeningThread == null)
            {
                // Start ListeningThread
                _ListeningThread = new Thread(Listening);
                // Background thread, so it does not keep the process alive.
                _ListeningThread.IsBackground = true;
                _ListeningThread.Start();
            }
        }

        private void StopDataReceiveThread()
        {
            if (_ListeningThread != null)
            {
                try
                {
                    // Abort is followed by a join of at most 300 ms, and exceptions from either
                    // are swallowed. The field is cleared in finally, so StartDataReceiveThread
                    // creates a new thread next time.
                    this._ListeningThread.Abort();
                    this._ListeningThread.Join(300);
                }
                catch
                {
                }
                finally
                {
                    this._ListeningThread = null;
                }
            }
        }
        //监听线程处理
        private void Listening()
        {
            // Two-state loop: state 0 blocks in WaitCommEvent on the cached handle and raises the
            // event, and state 1 parks on _HandleValidEvent until a valid handle is assigned. If
            // the thread starts before Open, SetCommMask fails on the invalid handle and the loop
            // begins in state 1.
            uint eventMask;
            int state = 0;
            bool success;
            int handle = Handle; // Avoid OS handle recycle effect
            if (!SetCommMask(handle, EV_RXCHAR))
                state = 1; // Comm handle invalid-> Start check & wait handle valid 

            while (true)
            {
                switch (state)
                {
                    case 0:
                        {
                            if (success = WaitCommEvent(handle, out eventMask, IntPtr.Zero))
                            {
                                // Re-arms EV_RXCHAR before each notification. Handlers run on this
                                // background thread one after another, so a handler that blocks
                                // delays the next wait.
                                SetCommMask(handle, EV_RXCHAR);
                                if (_DataReceivedHandler != null)
                                    _DataReceivedHandler(this);
                            }
                            else
                            {
                                // A failed wait, as after Close, switches to state 1 so the loop
                                // parks instead of retrying the bad handle at full speed.
                                state = 1;
                            }
                        }
                        break;
                    case 1:
                        // Resumes with whatever Handle holds at that moment, which may be a
                        // different value from before.
                        _HandleValidEvent.WaitOne(); // Wait for valid handle
                        handle = Handle;// New Handle
                        SetCommMask(handle, EV_RXCHAR);
                        state = 0;
                        break;
                }
            }
        }
        #endregion
        /// <summary>
        /// Maps between the System.IO.Ports enums and the native DCB bytes. Unknown inputs fall to
        /// defaults, so a round trip can change the value: StopBits.None is written as ONESTOPBIT
        /// and reads back as StopBits.One.
        /// </summary>
        private static class Helper
        {
            public static byte ConvertStopBitsEnumToNativeByte(StopBits stopBits)
            {
                switch (stopBits)
                {
                    case StopBits.OnePointFive:
                        return ONE5STOPBITS;
                    case StopBits.Two:
                        return TWOSTOPBITS;
                    case StopBits.One:
                    default:
                        return ONESTOPBIT;
                }
            }

            public static StopBits ConvertNativeByteToStopBitsEnum(byte stopBits)
            {
                switch (stopBits)
                {
                    case ONESTOPBIT:
                        return StopBits.One;
                    case ONE5STOPBITS:
                        return StopBits.OnePointFive;
                    case TWOSTOPBITS:
                        return StopBits.Two;
                    default:
                        // Reached only for bytes other than 0, 1 and 2, such as an out-of-range
                        // value left in _DCB.
                        return StopBits.None;
                }
            }

            public static Parity ConvertNativeByteToParityEnum(byte parity)
            {
                switch (parity)
                {
                    case ODDPARITY:
                        return Parity.Odd;
                    case EVENPARITY:
                        return Parity.Even;
                    case MARKPARITY:
                        return Parity.Mark;
                    case SPACEPARITY:
                        return Parity.Space;
                    case NOPARITY:
                    // Any native byte outside 1-4 reads as Parity.None.
                    default:
                        return Parity.None;
                }
            }

            public static byte ConvertParityEnumToNativeByte(Parity parity)
            {
                switch (parity)
                {
                    case Parity.Odd:
                        return ODDPARITY;
                    case Parity.Even:
                        return EVENPARITY;
                    case Parity.Mark:
                        return MARKPARITY;
                    case Parity.Space:
                        return SPACEPARITY;
                    case Parity.None:
                    default:
                        return NOPARITY;
                }
            }
        }
        #endregion
    }
}
