/*
 * Executes the bound OpenGPIBCommand when a left-button release reaches the bdGPIB element. It
 * returns early on a null command, checks CanExecute(null), plays the key tone only when
 * UserConfig.IsEnableButtonTone is set, and then calls Execute(null).
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.UserControls
{
    /// <summary>
    /// CCGPIBBorder.xaml 的交互逻辑
    /// </summary>
    public partial class CCGPIBBorder : UserControl
    {
        public static readonly DependencyProperty OpenGPIBCommandProperty = DependencyProperty.Register(nameof(OpenGPIBCommand), typeof(ICommand), typeof(CCGPIBBorder));

        public CCGPIBBorder()
        {
            InitializeComponent();
            this.bdGPIB.PreviewMouseLeftButtonUp += BdGPIB_PreviewMouseLeftButtonUp;
        }

        private void BdGPIB_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (OpenGPIBCommand == null)
            {
                return;
            }

            // A command whose CanExecute returns false gets neither the tone nor the call, so a
            // disabled command gives no audible feedback.
            if (OpenGPIBCommand.CanExecute(null))
            {
                if (Configuration.UserConfig.Instance.IsEnableButtonTone) MaterialDesignThemesBase.SoundHelper.PlayKeyTone();
                OpenGPIBCommand.Execute(null);
            }
        }

        //点击事件：创建依赖属性
        public ICommand OpenGPIBCommand
        {
            get { return (ICommand)GetValue(OpenGPIBCommandProperty); }
            set { SetValue(OpenGPIBCommandProperty, value); }
        }
    }
}
