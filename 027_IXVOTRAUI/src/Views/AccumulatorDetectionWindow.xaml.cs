/*
 * Accumulator detection window that builds its XAML-declared controls and then attaches a new
 * AccumulatorDetectionViewModel through the inherited _ViewModel field.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for AccumulatorDetectionWindow.xaml
    /// </summary>
    public partial class AccumulatorDetectionWindow : SettingWindow
    {
        #region Constructors

        public AccumulatorDetectionWindow() : base(false)
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the controls exist before the view model is
            // attached.
            _ViewModel = new AccumulatorDetectionViewModel();
        }

        #endregion
    }
}
