namespace IXVOTRA.Tools.Transmission
{
    internal static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool topmost = false;
            if (args != null && args.Length > 0)
            {
                string t = args[0];
                if (!string.IsNullOrEmpty(t))
                {
                    // Argument format is "key=value" pairs separated by ';', for example
                    // "TopMost=true;x=1". Key and value are trimmed and compared
                    // case-insensitively.
                    string[] ts = t.Split(';');
                    foreach (string t1 in ts)
                    {
                        string[] t2s = t1.Split('=');
                        // A pair without '=' is skipped rather than failing startup.
                        if (t2s == null || t2s.Length < 2)
                            continue;
                        if (t2s[0].Trim().ToUpper() == "TOPMOST")
                        {
                            if (t2s[1].Trim().ToUpper() == "TRUE")
                                topmost = true;
                        }
                    }
                }
            }

            // Named auto-reset event shared across processes; if another process already created
            // it, this opens the same one. Setting it releases exactly one waiter on the start
            // signal.
            var ResetEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "IXVOTRA_ForwardTool_Start");
            ResetEvent.Set();

            System.Threading.Thread.Sleep(300);
            // To customize application configuration such as set high DPI settings or default font,
            // see https://aka.ms/applicationconfiguration.
            ApplicationConfiguration.Initialize();
            Application.Run(new ForwardToolForm() { TopMost = topmost });
            // Runs only after the main window closes and Application.Run returns.
            var ResetEvent2 = new EventWaitHandle(false, EventResetMode.AutoReset, "IXVOTRA_ForwardTool_Stop");
            ResetEvent2.Set();
        }
    }
}
