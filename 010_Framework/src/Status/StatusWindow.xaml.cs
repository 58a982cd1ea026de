using System.Windows;
using Configuration;

namespace Framework
{
    /// <summary>
    /// The windows SystemStatusManager opens and closes as the controller reports: a message (or a list of
    /// them) from the view model; only the warnings can be closed by hand.
    /// </summary>
    public partial class StatusWindow : WindowBase
    {
        public StatusWindow(StatusViewModel viewModel)
        {
            InitializeComponent();
            _ViewModel = viewModel;
        }
    }

    /// <summary>The front door is open and the door-open process is due: counts down the waiting seconds.</summary>
    public class VentCountdownWindow : StatusWindow
    {
        public VentCountdownWindow() : base(new VentCountdownViewModel()) { }
    }

    /// <summary>Shows the front-door detection stage (SetFrontDoorState).</summary>
    public class OpenFrontDoorDetectionWindow : StatusWindow
    {
        public OpenFrontDoorDetectionWindow() : base(new OpenFrontDoorDetectionViewModel()) { }
    }

    public class FrontDoorDetectionLiquidWindow : StatusWindow
    {
        public FrontDoorDetectionLiquidWindow() : base(new StatusViewModel(LanguageHelper.LanguageResource["LAN_FrontDoorDetectionLiquid"])) { }
    }

    public class FrontDoorDetectionGasWindow : StatusWindow
    {
        public FrontDoorDetectionGasWindow() : base(new StatusViewModel(LanguageHelper.LanguageResource["LAN_FrontDoorDetectionGas"])) { }
    }

    /// <summary>The screen locked by remote control; the service unlocks it.</summary>
    public class LockScreenWindow : StatusWindow
    {
        public LockScreenWindow() : base(new StatusViewModel(LanguageHelper.LanguageResource["LAN_LockScreen"]))
        {
            Topmost = true;
            WindowState = WindowState.Maximized;
        }
    }

    public class SystemWarningDialog : StatusWindow
    {
        public SystemWarningDialog() : base(new SystemWarningDialogViewModel()) { }
    }

    public class SystemImportentWarningDialog : StatusWindow
    {
        public SystemImportentWarningDialog() : base(new SystemImportentWarningDialogViewModel()) { }
    }
}
