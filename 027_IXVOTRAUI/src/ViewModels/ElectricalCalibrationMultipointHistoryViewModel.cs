/*
 * Shows the stored multipoint calibration of one electrical module for the given role and lets the
 * user start a new calibration. Points are loaded at construction and again after the point-edit
 * window closes, so the table reflects what the edit window left stored.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.Electrical;
using IXVOTRA.UI.Views;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class ElectricalCalibrationMultipointHistoryViewModel : WindowViewModelMainBase
    {
        private string _Title = string.Empty;
        private ObservableCollection<MultipointCalInfo> _MultipointCalInfos = new ObservableCollection<MultipointCalInfo>();
        private string _CalibrationUnit = string.Empty;
        private string _CalibrationDate = string.Empty;
        private NngCalibrationRole _Role;
        private ElectricalModuleInfo _ModuleInfo;

        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        public ObservableCollection<MultipointCalInfo> MultipointCalInfos
        {
            get => _MultipointCalInfos;
            set { SetProperty(ref _MultipointCalInfos, value); }
        }

        public string CalibrationUnit
        {
            get { return _CalibrationUnit; }
            set { SetProperty(ref _CalibrationUnit, value); }
        }

        public string CalibrationDate
        {
            get { return _CalibrationDate; }
            set { SetProperty(ref _CalibrationDate, value); }
        }

        public ICommand StartCalibrationCommand { get; set; }

        public ElectricalCalibrationMultipointHistoryViewModel(NngCalibrationRole role, ElectricalModuleInfo info)
        {
            StartCalibrationCommand = new RelayCommand(StartCalibration);

            _Role = role;
            _ModuleInfo = info;
            Title = info.ValueUnitText;

            InitCalibrationPoints();
        }

        /// <summary>
        /// Returns false without touching the table when there is no module info. Rows are replaced
        /// only when the API returns data marked as having calibration data; otherwise the current
        /// rows stay, and a placeholder is added only to an empty table, so repeated reloads never
        /// stack placeholders.
        /// </summary>
        private bool InitCalibrationPoints()
        {
            if (_ModuleInfo == null)
                return false;

            NngElectricalHistoricalCalibrationData data = ElectricalAPI.GetElectricalHistoricalCalibrationData(_ModuleInfo.ModuleId, _Role, _ModuleInfo.ChannelType);

            if (data != null && data.HasCalibrationData)
            {
                // A missing unit yields "()".
                CalibrationUnit = "(" + data.Channel.Unit?.Name + ")";
                CalibrationDate = data.CalibrationDateTime;

                MultipointCalInfos.Clear(); 
                for (int i = 0; i < data.Points.Count; ++i)
                {
                    MultipointCalInfos.Add(new MultipointCalInfo()
                    {
                        ID = i +1,
                        CalibrationPoint = "- -",                        
                        StandardCalValue =  data.Points[i].StandardValue.ToString(),
                        RealCalValue = data.Points[i].RealValue.ToString("#0.#######"),
                        IsActive = false,
                        IsStable = false
                    });
                }               
            }

            if (MultipointCalInfos.Count == 0)
            {
                MultipointCalInfos.Add(new MultipointCalInfo()
                {
                    ID = 0,
                    CalibrationPoint = "- -",
                    StandardCalValue = "- -",
                    RealCalValue = "- -",
                    IsActive = false,
                    IsStable = false
                });
            }
            return true;
        }

        private void StartCalibration()
        {
            ElectricalCalibrationPointEditWindow window = new ElectricalCalibrationPointEditWindow(_Role, _ModuleInfo);
            window.ShowDialog();

            // Reloads after the modal edit window closes so newly stored points appear.
            InitCalibrationPoints();
        }
    }
}
