using System.Collections.ObjectModel;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.UI.ViewModels.Dialog;
using IXVOTRA.UI.ViewModels.Settings.Communication;
using Obdalio.Core;

namespace IXVOTRA.UI.Views
{
    public partial class SelectUnitWindow : SettingWindow
    {
        public SelectUnitWindow(string rangeId = "", int unitId = int.MinValue, bool isShowCustPUnit = true, bool isShowDisabledUnit = true) : base(false)
        {
            InitializeComponent();
            _ViewModel = new SelectUnitViewModel(rangeId, unitId, isShowCustPUnit, isShowDisabledUnit);
        }
    }
}
