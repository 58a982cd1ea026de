/*
 * Accumulator inflation door-disable window whose constructor loads the XAML controls, then stores
 * a new AccumulatorInflationDoorDisableViewModel in the base class field.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for AccumulatorInflationDoorDisableWindow.xaml
    /// </summary>
    public partial class AccumulatorInflationDoorDisableWindow : SettingWindow
    {
        #region Constructors
        public AccumulatorInflationDoorDisableWindow() :base(false)
        {
            InitializeComponent();
            // Each window instance gets its own view model instance; nothing is passed in by the
            // caller.
            _ViewModel = new AccumulatorInflationDoorDisableViewModel();
        }

        #endregion
    }
}
