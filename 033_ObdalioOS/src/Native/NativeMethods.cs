/*
 * Windows helpers for finding processes and activating windows. IsProcessRunning looks processes
 * up by bare program name. ForceForegroundWindow wraps the user32 calls declared below and briefly
 * joins input with the thread that owns the foreground.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Obdalio.OS.Native
{
    public static class NativeMethods
    {
        /// <summary>
        /// True when a process of that program runs; "Bootloader.exe" and "Bootloader" match the
        /// same processes.
        /// </summary>
        public static bool IsProcessRunning(string exeName)
        {
            // Strips folder and extension, so "C:\Apps\Bootloader.exe" and "Bootloader" both
            // become "Bootloader", the form GetProcessesByName matches.
            string name = Path.GetFileNameWithoutExtension(exeName);
            if (string.IsNullOrEmpty(name))
                return false;
            Process[] processes = Process.GetProcessesByName(name);
            // Only the handles are released; the array length read below still counts them.
            foreach (var p in processes)
                p.Dispose();
            return processes.Length > 0;
        }

        /// <summary>
        /// Brings the window to the front even when another thread owns the foreground, by joining
        /// that thread's input for the call. False where user32 is not available.
        /// </summary>
        public static bool ForceForegroundWindow(IntPtr hWnd)
        {
            try
            {
                // IntPtr.Zero skips the process id; only the owning thread id is needed.
                uint foregroundThread = GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero);
                uint thisThread = GetCurrentThreadId();
                // The input join is tried only when another thread owns the foreground; attached
                // records whether it took effect.
                bool attached = foregroundThread != thisThread && AttachThreadInput(foregroundThread, thisThread, true);
                ShowWindow(hWnd, SW_SHOW);
                BringWindowToTop(hWnd);
                bool result = SetForegroundWindow(hWnd);
                // Detach so the two threads stop sharing input state after the call.
                if (attached)
                    AttachThreadInput(foregroundThread, thisThread, false);
                return result;
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // Only a missing library or entry point becomes false; other exceptions reach the
                // caller.
                return false;
            }
        }

        /// <summary>
        /// ShowWindow command that shows and activates the window in its current size and place.
        /// </summary>
        const int SW_SHOW = 5;

        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr processId);

        [DllImport("user32.dll")]
        static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("kernel32.dll")]
        static extern uint GetCurrentThreadId();
    }
}
