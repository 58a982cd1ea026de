/*
 * Lists the stored calibration records of one record type for the current role, in reverse of the
 * stored order, and offers a delete-all and, for pressure records, a per-record detail window. The
 * constructor fixes type and role, derives the manufacturer flag from the role and loads the list
 * once. Deleting removes the records through ModuleAPI and empties the local list without
 * reloading.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class CalibrationRecordDisplayViewModel : MasterStyle.WindowViewModelBase
    {
        private NngCalibrationRole _Role;
        private bool isMfr = false;
        private ObservableCollection<CalibrationRecordInfo> _CalibrationRecordInfos = null;
        private CalibrationRecordType _RecodType;
        private bool _IsShowRightArrow;
        public ObservableCollection<CalibrationRecordInfo> CalibrationRecordInfos
        {
            get => _CalibrationRecordInfos;
            set { SetProperty(ref _CalibrationRecordInfos, value); }
        }
        public bool IsShowRightArrow
        {
            get { return _IsShowRightArrow; }
            set { SetProperty(ref _IsShowRightArrow, value); }
        }

        public ICommand CheckRecordInfoCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }


        public CalibrationRecordDisplayViewModel(CalibrationRecordType recodType, NngCalibrationRole Role)
        {
            _Role = Role;
            _RecodType=recodType;
            // The arrow is shown only for pressure records, the same type for which
            // CheckRecordInfo opens a detail window.
            IsShowRightArrow = _RecodType == CalibrationRecordType.PRESSURE;
            // Any role other than Customer reads and deletes the manufacturer set of records.
            isMfr =(_Role!= NngCalibrationRole.Customer);
            CheckRecordInfoCommand = new RelayCommand<CalibrationRecordInfo>(CheckRecordInfo);
            DeleteCommand = new RelayCommand(DeleteRecords);
            InitRecordInfos(recodType);
        }

        private void DeleteRecords()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            var dlg = new QuestionDialog(languageResource["LAN_Tip"].ToString(), languageResource["LAN_SureDeleteAllRecords"].ToString(), "", "");
            if (dlg.ShowDialog().GetValueOrDefault())
            {
                // Deletes every record of this type for the current manufacturer flag, not just
                // one; the local list is then cleared to match.
                ModuleAPI.DeleteCalibrationRecords(isMfr, _RecodType);
                this.CalibrationRecordInfos.Clear();
            }
        }

        private void InitRecordInfos(CalibrationRecordType recodType)
        {

            bool isMfr = (_Role!= NngCalibrationRole.Customer);
            NngCalibrationRecords records = ModuleAPI.ReadCalibrationRecords(new NngCalibrationRecordType()
            { IsMfr = isMfr, Value = recodType});

            var info = SystemAPI.GetProductInfo();
            // An empty host serial falls back to "IXVOTRA".
            var sn = info.Host.SN.Length == 0 ? "IXVOTRA" : info.Host.SN;

            CalibrationRecordInfos = new ObservableCollection<CalibrationRecordInfo>();
            List<NngCalibrationRecord> recordModels = new List<NngCalibrationRecord>();
            LanguageResource languageResource = LanguageHelper.LanguageResource;

            // Walks the stored records from last to first, so the last stored record becomes the
            // first row shown.
            for (int i = records.CalRecords.Count - 1; i >= 0; i--)
            {
                CalibrationRecordInfo CalibrationRecordInfo = new CalibrationRecordInfo();
                var record = records.CalRecords[i];
                CalibrationRecordInfo.CalibrationDate = record.CalibrationDate;
                CalibrationRecordInfo.ID = languageResource["LAN_Module"] + " (" + record.ID + ")";
                // A stored name of "?" is shown as an empty string.
                CalibrationRecordInfo.RecordInfo = record.Name.Equals("?")?string.Empty: record.Name;
                CalibrationRecordInfo.CalibrationPoints = new ObservableCollection<CalibrationRecordData>();
                // Every row except the last displayed one, stored index 0, shows a separator line.
                CalibrationRecordInfo.IsShowSplitOffline = i != 0;
                // Rounds the top corners of the first displayed row and the bottom corners of the
                // last: with three records index 2 gets "5,5,0,0", index 1 "0,0,0,0" and index 0
                // "0,0,5,5". With a single record index 0 is also Count-1, so it gets the
                // top-corner value only.
                if (i == records.CalRecords.Count - 1)
                {
                    CalibrationRecordInfo.StrCornerRadius = "5,5,0,0";
                }
                else if (i == 0)
                {
                    CalibrationRecordInfo.StrCornerRadius = "0,0,5,5";
                }
                else
                {
                    CalibrationRecordInfo.StrCornerRadius = "0,0,0,0";
                }
                
                if (record.CalibrationValues != null)
                {
                    foreach (var value in record.CalibrationValues)
                    {
                        double standard;
                        double actual;
                        // Each pair goes through its string form; a point is added only when both
                        // values parse as double, otherwise it is dropped without notice.
                        if (double.TryParse(value.StandardValues.ToString(), out standard) && double.TryParse(value.IndicatingValues.ToString(), out actual))
                        {
                            CalibrationRecordInfo.CalibrationPoints.Add(new CalibrationRecordData(standard, actual));
                        }
                    }
                }
                CalibrationRecordInfos.Add(CalibrationRecordInfo);
            }             
        }

        /// <summary>
        /// Opens the points of the chosen record in a modal window; for other record types the
        /// click does nothing.
        /// </summary>
        private void CheckRecordInfo(CalibrationRecordInfo obj)
        {
            if (_RecodType == CalibrationRecordType.PRESSURE)
            {
                CalibrationRecordDatasWindow calibrationRecordDatasWindow = new CalibrationRecordDatasWindow(obj);
                calibrationRecordDatasWindow.ShowDialog();
            }
        }
    }
}
