/*
 * Loads its markup, then stores in _ViewModel a CloudGroupListViewModel built from the sn, group
 * and tenant strings given, passed in that order.
 */
using System.Collections.ObjectModel;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.UI.ViewModels.Dialog;
using IXVOTRA.UI.ViewModels.Settings.Communication;
using Obdalio.Core;

namespace IXVOTRA.UI.Views
{
    public partial class CloudGroupListWindow : SettingWindow
    {
        public CloudGroupListWindow(string sn, string group, string tenant) : base(false)
        {
            InitializeComponent();
            _ViewModel = new CloudGroupListViewModel(sn, group, tenant);
        }
    }
}
