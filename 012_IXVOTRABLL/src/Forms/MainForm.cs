using System.Windows.Forms;

namespace IXVOTRA.BLL
{
    /// <summary>Engineering window of the service when no controller is known.</summary>
    public class MainForm : Form
    {
        public MainForm()
        {
            Text = "IXVOTRA.BLL";
        }
    }
}
