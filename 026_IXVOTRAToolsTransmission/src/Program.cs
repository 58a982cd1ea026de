/*
 * Reads an optional TOPMOST flag from the first argument, shows the main form with it, and sets
 * named system-wide events just before the form starts and just after it closes.
 */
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
                string argument = args[0];
                if (!string.IsNullOrEmpty(argument))
                {
                    // Expects semicolon-separated key=value pairs, e.g. "TopMost = true;x=1" sets
                    // topmost; both sides are trimmed and compared case-insensitively, pairs
                    // without '=' are skipped, and a later TOPMOST=false cannot undo an earlier
                    // TRUE.
                    string[] pairs = argument.Split(';');
                    foreach (string pair in pairs)
                    {
                        string[] keyValue = pair.Split('=');
                        if (keyValue == null || keyValue.Length < 2)
                            continue;
                        if (keyValue[0].Trim().ToUpper() == "TOPMOST")
                        {
                            if (keyValue[1].Trim().ToUpper() == "TRUE")
                                topmost = true;
                        }
                    }
                }
            }

            var startEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "IXVOTRA_ForwardTool_Start");
            startEvent.Set();

            System.Threading.Thread.Sleep(300);
            // To customize application configuration such as set high DPI settings or default font,
            // see https://aka.ms/applicationconfiguration.
            ApplicationConfiguration.Initialize();
            Application.Run(new ForwardToolForm() { TopMost = topmost });
            // Reached only after the form closes, since Application.Run blocks until then.
            var stopEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "IXVOTRA_ForwardTool_Stop");
            stopEvent.Set();
        }
    }
}
