/*
 * Diagnosis start window that builds its XAML controls and then creates a DiagnoseStartViewModel
 * from the string the caller passes in.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for DiagnoseStartWindow.xaml
    /// </summary>
    public partial class DiagnoseStartWindow : SettingWindow
    {
        #region Constructors

        public DiagnoseStartWindow(string param) : base(false)
        {
            InitializeComponent();
            // The param string goes to the view model unchanged; the window does not read or check
            // it.
            _ViewModel = new DiagnoseStartViewModel(param);
        }

        #endregion
    }
}
