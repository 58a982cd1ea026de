using System.Collections.ObjectModel;
using System.Windows.Input;
using Framework;

namespace IXVOTRA.UI.Views
{
    /// <summary>The liquid controller's range menu; a tap selects the range as in the gas menu.</summary>
    public partial class SelectRangeMenuLiquidWindow : SettingWindow
    {
        public double TopMargin { get; set; }
        public double RangeItemWidth { get; set; }
        public ObservableCollection<ModuleMenuItem> MenuItemList { get; } = new ObservableCollection<ModuleMenuItem>();
        public ICommand SelectItemCommand { get; }

        public SelectRangeMenuLiquidWindow() : base(false)
        {
            InitializeComponent();
            SelectItemCommand = new RelayCommand<string>(p =>
            {
                if (p != null) SelectRangeMenuGasWindow.SelectRangeOnController(p);
                Close();
            });
        }
    }
}
