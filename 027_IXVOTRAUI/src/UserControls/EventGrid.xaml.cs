/*
 * Runs the bound MouseUpCommand with the string CommandParameter when the left mouse button is
 * released over the grid, after a key tone that UserConfig can switch off.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.UserControls
{
    /// <summary>
    /// EventGrid.xaml 的交互逻辑
    /// </summary>
    public partial class EventGrid : UserControl
    {
        public static readonly DependencyProperty MouseUpCommandProperty = DependencyProperty.Register(nameof(MouseUpCommand), typeof(ICommand), typeof(EventGrid));
        /// <summary>
        /// Defaults to String.Empty, so an unset parameter reaches CanExecute and Execute as an
        /// empty string, not null.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(string), typeof(EventGrid), new PropertyMetadata(String.Empty));

        // 点击事件：创建依赖属性
        public ICommand MouseUpCommand
        {
            get { return (ICommand)GetValue(MouseUpCommandProperty); }
            set { SetValue(MouseUpCommandProperty, value); }
        }

        //MouseUpCommand的参数:创建依赖属性
        public string CommandParameter
        {
            get { return (string)GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public EventGrid()
        {
            InitializeComponent();
        }

        private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.MouseUpCommand == null)
            {
                return;
            }

            // The same CommandParameter goes to both CanExecute and Execute, so one shared command
            // can tell several grids apart by the string each one supplies.
            if (this.MouseUpCommand.CanExecute(this.CommandParameter))
            {
                if (Configuration.UserConfig.Instance.IsEnableButtonTone) MaterialDesignThemesBase.SoundHelper.PlayKeyTone();
                this.MouseUpCommand.Execute(this.CommandParameter);
            }
        }
    }
}
