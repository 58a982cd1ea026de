/*
 * Drives the result screen of a pressure switch test: it toggles between a data view and a chart
 * view through IsShowData. Save opens the save-info window and, if that is confirmed, marks
 * IsSaved and closes with true. Going back or restarting first asks the user to confirm discarding
 * the data. Restart also closes with true but leaves IsSaved false, so the caller tells the two
 * apart by IsSaved.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class PressureSwitchResultInfoViewModel : WindowViewModelBase
    {
        public ICommand ShowDataCommand { get; private set; }
        
        public ICommand ShowChartCommand { get; private set; }

        public ICommand RestartCommand { get; private set; }

        public PressureSwitchTestInfo TestInfo { get; set; }

        public bool _IsShowData = false;
        /// <summary>
        /// True selects the data view and false the chart view; ShowData and ShowChart just set
        /// this flag.
        /// </summary>
        public bool IsShowData
        {
            get { return _IsShowData; }
            set { SetProperty(ref _IsShowData, value); }
        }

        public bool IsSaved { get; set; } = false;

        public PressureSwitchResultInfoViewModel(PressureSwitchTestInfo testInfo)
        {
            this.TestInfo = testInfo;

            ShowDataCommand = new RelayCommand(ShowData);
            ShowChartCommand = new RelayCommand(ShowChart);

            RestartCommand = new RelayCommand(Restart);
        }

        /// <summary>
        /// Navigation back happens only when the discard question is confirmed; otherwise the
        /// screen stays open.
        /// </summary>
        public override void GoBack()
        {
            var lan = LanguageHelper.LanguageResource;
            var dialog = new QuestionDialog(lan["LAN_Tip"], lan["LAN_DiscardDataTip"], "", "");
            if (dialog.ShowDialog() == true)
            {
                base.GoBack();
            }
        }

        public override void Save()
        {
            var vm = new PressureSwitchSaveInfoViewModel(this.TestInfo);
            var window = new PressureSwitchSaveInfoWindow(vm);
            if (window.ShowDialog() == true)
            {
                // IsSaved is set before closing so the caller sees it when ShowDialog returns.
                this.IsSaved = true;
                this.RaiseCloseRequest(true);
            }
        }
        
        private void ShowData()
        {
            IsShowData = true;
        }

        private void ShowChart()
        {
            IsShowData = false;
        }

        private void Restart()
        {
            var lan = LanguageHelper.LanguageResource;
            var dialog = new QuestionDialog(lan["LAN_Tip"], lan["LAN_DiscardDataTip"], "", "");
            if (dialog.ShowDialog() == true)
            {
                // Closing with true here matches a successful save; only IsSaved distinguishes
                // them.
                this.RaiseCloseRequest(true);
            }
        }
    }
}
