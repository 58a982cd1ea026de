namespace IXVOTRA.Tools.Transmission
{
    /// <summary>
    /// What .NET 6+ generates for Windows Forms, written out for net48.
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
