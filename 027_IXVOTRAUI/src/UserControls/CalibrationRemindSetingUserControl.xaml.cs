/*
 * Exposes a CalibrationRemindConfigModel through the RemindConfig dependency property so the
 * control's markup can bind against it.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXVOTRA.UI.UserControls
{
    /// <summary>
    /// CalibrationRemindSetingUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class CalibrationRemindSetingUserControl : UserControl
    {
        public static readonly DependencyProperty RemindConfigProperty =
            DependencyProperty.Register(nameof(RemindConfig), typeof(CalibrationRemindConfigModel), typeof(CalibrationRemindSetingUserControl));

        public CalibrationRemindConfigModel RemindConfig
        {
            get { return (CalibrationRemindConfigModel)GetValue(RemindConfigProperty); }
            set { SetValue(RemindConfigProperty, value); }
        }

        public CalibrationRemindSetingUserControl()
        {
            InitializeComponent();
            // Makes the control its own binding source, so markup paths such as RemindConfig
            // resolve here. A binding a parent writes on this control's attributes also resolves
            // against the control rather than the parent's context.
            DataContext = this;
        }
    }
}
