using System.Collections.ObjectModel;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.UI.ViewModels.Dialog;
using IXVOTRA.UI.ViewModels.Settings.Communication;
using Obdalio.Core;

namespace IXVOTRA.UI.Views
{
    public partial class SelectItemWindow : SettingWindow
    {
        public SelectItemWindow(string title, List<string> items, string selectItem) : base(false)
        {
            InitializeComponent();
            _ViewModel = new SelectItemViewModel(title, items, selectItem);
        }

        public string Result => (DataContext as SelectItemViewModel)?.SelectItem;
    }
}
