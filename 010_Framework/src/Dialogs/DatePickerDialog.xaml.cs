using System;
using System.Windows;
using Configuration;

namespace Framework
{
    /// <summary>Picks a date; SelectDate is the date shown at the start and the one picked after OK.</summary>
    public partial class DatePickerDialog : Window
    {
        public DatePickerDialog()
        {
            InitializeComponent();
            Owner = WindowBase.ActiveWindow;
            btnOk.Content = LanguageHelper.LanguageResource["LAN_OK"];
            btnCancel.Content = LanguageHelper.LanguageResource["LAN_Cancel"];
        }

        public DateTime SelectDate
        {
            get => calendar.SelectedDate ?? DateTime.Today;
            set => calendar.SelectedDate = calendar.DisplayDate = value;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e) => DialogResult = true;
    }
}
