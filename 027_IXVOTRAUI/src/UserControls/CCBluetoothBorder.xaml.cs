/*
 * Turns a left-button release on the bdBluetooth element into a run of the bound
 * OpenBluetoothCommand, with an optional key tone. The constructor hooks the handler. The handler
 * checks that a command is bound and can run, plays the tone only if the user setting allows it,
 * and then executes the command with a null parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.UserControls
{
    /// <summary>
    /// CCBluetoothBorder.xaml 的交互逻辑
    /// </summary>
    public partial class CCBluetoothBorder : UserControl
    {
        public static readonly DependencyProperty OpenBluetoothCommandProperty = DependencyProperty.Register(nameof(OpenBluetoothCommand), typeof(ICommand), typeof(CCBluetoothBorder));

        public CCBluetoothBorder()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which is where bdBluetooth is assigned. Because
            // this is a preview (tunnelling) event, it reaches bdBluetooth before any child
            // element's bubbling handler sees the release.
            this.bdBluetooth.PreviewMouseLeftButtonUp += BdBluetooth_PreviewMouseLeftButtonUp;
        }

        private void BdBluetooth_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (OpenBluetoothCommand == null)
            {
                return;
            }

            if (OpenBluetoothCommand.CanExecute(null))
            {
                if (Configuration.UserConfig.Instance.IsEnableButtonTone) MaterialDesignThemesBase.SoundHelper.PlayKeyTone();
                OpenBluetoothCommand.Execute(null);
            }
        }

        //点击事件：创建依赖属性
        public ICommand OpenBluetoothCommand
        {
            get { return (ICommand)GetValue(OpenBluetoothCommandProperty); }
            set { SetValue(OpenBluetoothCommandProperty, value); }
        }
    }
}
