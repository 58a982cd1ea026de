using System.Collections.ObjectModel;
using System.Windows.Input;
using Framework;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// The home screen's range menu: a tap on a range selects it on the controller ("n" for range
    /// n, "nAuto" for auto ranging) and closes the menu.
    /// </summary>
    public partial class SelectRangeMenuGasWindow : SettingWindow
    {
        public double TopMargin { get; set; }
        public double RangeItemWidth { get; set; }
        public double AutoRangeItemWidth { get; set; }
        public RangeMenuItem AutoRangeMenuItem { get; set; } = new RangeMenuItem();
        public ObservableCollection<ModuleMenuItem> MenuItemList { get; } = new ObservableCollection<ModuleMenuItem>();
        public ICommand SelectItemCommand { get; }

        public SelectRangeMenuGasWindow() : base(false)
        {
            InitializeComponent();
            SelectItemCommand = new RelayCommand<string>(SelectRange);
        }

        internal static void SelectRangeOnController(string parameter)
        {
            if (parameter.EndsWith("Auto"))
                ControllerAPI.SetRangeSelectionMode(RangeSelectionMode.Auto);
            else if (int.TryParse(parameter, out int index))
            {
                ControllerAPI.SetRangeSelectedIndex(index);
                ControllerAPI.SetRangeSelectionMode(RangeSelectionMode.Manual);
            }
        }

        private void SelectRange(string? parameter)
        {
            if (parameter != null) SelectRangeOnController(parameter);
            Close();
        }
    }
}
