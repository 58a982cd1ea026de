/*
 * Runs the bound OpenDateCommand when the left mouse button is released over the bdDate element.
 * Nothing happens without a command or when CanExecute(null) is false. Otherwise the key tone
 * plays if UserConfig enables it, and the command executes with a null parameter, so a binding
 * cannot pass an argument through this control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.UserControls
{
    /// <summary>
    /// CCDateBorder.xaml 的交互逻辑
    /// </summary>
    public partial class CCDateBorder : UserControl
    {
        public static readonly DependencyProperty OpenDateCommandProperty = DependencyProperty.Register(nameof(OpenDateCommand), typeof(ICommand), typeof(CCDateBorder));

        public CCDateBorder()
        {
            InitializeComponent();
            // Hooked here in code because bdDate is only set once InitializeComponent has run.
            this.bdDate.PreviewMouseLeftButtonUp += BdDate_PreviewMouseLeftButtonUp;
        }

        private void BdDate_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.OpenDateCommand == null)
            {
                return;
            }

            if (this.OpenDateCommand.CanExecute(null))
            {
                if (Configuration.UserConfig.Instance.IsEnableButtonTone) MaterialDesignThemesBase.SoundHelper.PlayKeyTone();
                this.OpenDateCommand.Execute(null);
            }
        }

        //点击事件：创建依赖属性
        public ICommand OpenDateCommand
        {
            get { return (ICommand)GetValue(OpenDateCommandProperty); }
            set { SetValue(OpenDateCommandProperty, value); }
        }
    }
}
