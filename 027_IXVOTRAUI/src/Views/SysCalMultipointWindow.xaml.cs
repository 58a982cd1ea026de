using System.Collections.ObjectModel;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.UI.ViewModels.Dialog;
using IXVOTRA.UI.ViewModels.Settings.Communication;
using Obdalio.Core;

namespace IXVOTRA.UI.Views
{
    public partial class SysCalMultipointWindow : SettingWindow
    {
        public SysCalMultipointWindow(SysCalibrationModuleInfo module, ObservableCollection<MultipointCalInfo> points, CalibrationRole role, bool isInternal, HeightCorrection heightCorrection, bool isSingleCalibration) : base(false)
        {
            InitializeComponent();
            _ViewModel = new SysCalMultipointViewModel(module, points, role, isInternal, heightCorrection, isSingleCalibration);
        }
    }
}
