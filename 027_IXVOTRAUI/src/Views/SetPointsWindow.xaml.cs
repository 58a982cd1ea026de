using System.Collections.ObjectModel;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.UI.ViewModels.Dialog;
using IXVOTRA.UI.ViewModels.Settings.Communication;
using Obdalio.Core;

namespace IXVOTRA.UI.Views
{
    public partial class SetPointsWindow : SettingWindow
    {
        public SetPointsWindow(List<string> points, double lrv, double urv, string unitText) : base(false)
        {
            InitializeComponent();
            _ViewModel = new SetPointsViewModel(points, lrv, urv, unitText);
        }
    }
}
