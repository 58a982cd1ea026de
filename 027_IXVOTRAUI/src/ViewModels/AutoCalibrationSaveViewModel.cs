/*
 * Lets the user commit or abort the results of an automatic calibration, one entry per module.
 * SaveCalCommand asks for confirmation, submits each module's calibration with the current date,
 * stores a pressure calibration record for each module that submitted, vents and closes.
 * ExitCommand asks for confirmation, aborts each module's calibration, calls SetMeasure and closes
 * with a false result. Both loops use the Role passed to the constructor.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Obdalio.Core;

namespace IXVOTRA.UI.ViewModels
{
    public class AutoCalibrationSaveViewModel: MasterStyle.WindowViewModelBase
    {
        private ObservableCollection<AutoCalibrationSavePoints> _SavePointsInfos = new ObservableCollection<AutoCalibrationSavePoints>();
        /// <summary>
        /// Public and defaulted to Customer, but the constructor always overwrites it; it picks the
        /// submit and abort role and, through SaveCalibrationRecord, the record's IsMfr flag.
        /// </summary>
        public CalibrationRole Role = CalibrationRole.Customer;
        public ObservableCollection<AutoCalibrationSavePoints> SavePointsInfos
        {
            get { return _SavePointsInfos; }
            set { SetProperty(ref _SavePointsInfos, value); }
        }

        public ICommand SaveCalCommand { get; set; }
        public ICommand ExitCommand { get; set; }
        public AutoCalibrationSaveViewModel(ObservableCollection<AutoCalibrationSavePoints> info,CalibrationRole role) 
        {
            Role = role;
            SavePointsInfos = info;
            SaveCalCommand = new RelayCommand(SaveAutoCal);
            ExitCommand = new RelayCommand(ExitCalibration);
        }

        private void SaveAutoCal()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;

            QuestionDialog dlg = new Framework.QuestionDialog(languageResource["LAN_Save"].ToString(), languageResource["LAN_IsSaveData"].ToString(), "", "");
            var result = dlg.ShowDialog();
            // GetValueOrDefault treats a null dialog result as No, so nothing is submitted unless
            // the user explicitly confirms.
            if (result.GetValueOrDefault())
            {
                // The date string, formatted year-month-day, is built once before the loop, so
                // every module's submit and record carry the same day.
                string date = DateTime.Now.ToString("yyyy-MM-dd");
                foreach (var info in this.SavePointsInfos)
                {
                    // A record is written only for modules whose submit returned true; a failed
                    // module is skipped and the loop goes on.
                    if (ModuleAPI.CalSubmitWithDate(info.ModuleIndex, Role,date, info.IsMultiRange))
                        SaveCalibrationRecord(info,date);
                }
                ControllerAPI.SetVent();
                this.Cancel();
            }         
        }

        private void ExitCalibration()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;

            QuestionDialog dlg = new Framework.QuestionDialog(languageResource["LAN_Warning"].ToString(), languageResource["LAN_CalAbortWarningMsg"].ToString(), "", "");
            var result = dlg.ShowDialog();
            // Only an explicit false stops here; a null result goes on to abort the calibrations.
            if (result == false)
                return;
            foreach (var info in this.SavePointsInfos)
            {
                ModuleAPI.CalAbort(info.ModuleIndex,Role, info.IsMultiRange);
            }
            bool ok = ControllerAPI.SetMeasure(false, true);

            this.RaiseCloseRequest(false);
        }

        /// <summary>
        /// Each multipoint row becomes one value pair in row order, with RealCalValue as the
        /// indicating value and CorrectionRefValue as the standard value. IsMfr is true for every
        /// role other than Customer, and RangeText is stored as the record name.
        /// </summary>
        private bool SaveCalibrationRecord(AutoCalibrationSavePoints info, string date)
        {
            NngCalibrationRecord record = new NngCalibrationRecord();
            foreach (var v in info.MultipointCalInfos)
            {
                record.CalibrationValues.Add(new NngCalibrationValues()
                {
                    IndicatingValues = v.RealCalValue.ParseValue(),
                    StandardValues = v.CorrectionRefValue.ParseValue(),
                });
            }
            record.RecordType.Value = CalibrationRecordType.PRESSURE;
            record.RecordType.IsMfr = (Role != CalibrationRole.Customer);
            record.CalibrationDate = date;
            record.ID = info.ID;
            record.Name = info.RangeText;
            return ModuleAPI.SaveCalibrationRecord(record);
        }
    }
}
