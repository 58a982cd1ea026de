/*
 * Accumulator inflation V1 window that builds its XAML controls and then attaches a new
 * AccumulatorInflationV1ViewModel via the inherited _ViewModel field.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for AccumulatorInflationV1Window.xaml
    /// </summary>
    public partial class AccumulatorInflationV1Window : SettingWindow
    {
        #region Constructors

        public AccumulatorInflationV1Window() :base(false)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the controls already exist.
            _ViewModel = new AccumulatorInflationV1ViewModel();
        }

        #endregion
    }
}
