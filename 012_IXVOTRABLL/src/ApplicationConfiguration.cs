using System.Windows.Forms;

namespace IXVOTRA.BLL
{
    /// <summary>What the .NET 6+ WinForms template generates, written for net48.</summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
