/*
 * Accumulator inflation window that loads its XAML controls and then stores a new
 * AccumulatorInflationViewModel in the base class field.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for AccumulatorInflationWindow.xaml
    /// </summary>
    public partial class AccumulatorInflationWindow : SettingWindow
    {
        #region Constructors

        public AccumulatorInflationWindow() :base(false)
        {
            InitializeComponent();
            // Each window instance gets its own view model; the constructor takes no arguments to
            // pass on.
            _ViewModel = new AccumulatorInflationViewModel();
        }

        #endregion
    }
}
