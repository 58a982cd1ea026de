/*
 * Shows the stored accumulator value, its pressure unit and the date and time of the last check,
 * read from GetAccumulatoInfo when the view model is built. StartCommand opens the pressure-relief
 * window modally and reloads the same data after it closes, so a newer check is displayed.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class AccumulatorInflationDoorDisableViewModel : WindowViewModelBase
    {
        public ICommand StartCommand { get; private set; }

        private double _AccumulatorValue = 0;
        public double AccumulatorValue
        {
            get { return _AccumulatorValue; }
            set { SetProperty(ref _AccumulatorValue, value); }
        }

        private string _PUnitText = string.Empty;
        public string PUnitText
        {
            get { return _PUnitText; }
            set { SetProperty(ref _PUnitText, value); }
        }

        /// <summary>
        /// Placeholder until GetAccumulatoInfo supplies a check date; UpdateShowData overwrites it
        /// with whatever the model returns.
        /// </summary>
        private string _UpdateDate = "----/--/--";
        public string UpdateDate
        {
            get { return _UpdateDate; }
            set { SetProperty(ref _UpdateDate, value); }
        }

        private string _UpdateTime = "--:--:--";
        public string UpdateTime
        {
            get { return _UpdateTime; }
            set { SetProperty(ref _UpdateTime, value); }
        }

        public AccumulatorInflationDoorDisableViewModel()
        {
            StartCommand = new RelayCommand(Start);
            UpdateShowData();
        }

        private void Start()
        {
            var dialog = new AccumulatorInflationPressureReliefWindow();
            dialog.ShowDialog();
            UpdateShowData();
        }

        /// <summary>
        /// Copies the model's fields into the bound properties with no formatting or checks.
        /// </summary>
        private void UpdateShowData()
        {
            var model = SystemAPI.GetAccumulatoInfo();
            AccumulatorValue = model.AccumulatoValue;
            PUnitText = model.PUnitText;
            UpdateDate = model.CheckDate;
            UpdateTime = model.CheckTime;
        }
    }
}
