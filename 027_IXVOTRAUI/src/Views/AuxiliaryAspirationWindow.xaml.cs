/*
 * Auxiliary aspiration window whose constructor loads the XAML controls and then stores a new
 * AuxiliaryAspirationViewModel in the base class field.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for AuxiliaryAspirationWindow.xaml
    /// </summary>
    public partial class AuxiliaryAspirationWindow : SettingWindow
    {
        #region Constructors

        public AuxiliaryAspirationWindow() : base(false)
        {
            InitializeComponent();
            // A fresh view model is created for each window instance.
            _ViewModel = new AuxiliaryAspirationViewModel();
        }

        #endregion
    }
}
