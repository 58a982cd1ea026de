/*
 * Builds the calibration record menu for the current role, with one entry each for pressure,
 * liquid-source and valve self-calibration records, added in that order and only when that type
 * has at least one stored record. Clicking an entry opens the record display window for that type,
 * unless edit mode is on, where a click toggles the entry's check mark instead. DeleteCommand
 * works in two stages: the first press switches to edit mode, and a later press deletes the record
 * types of the checked entries after confirmation.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class CalibrationRecordViewModel : MasterStyle.WindowViewModelBase
    {
        private bool isMfr = false;
        private ObservableCollection<ShowSetting> _CalibrationRecordModules=null;
        private NngCalibrationRole _Role;
        private bool _IsEditMode=false;
        public ObservableCollection<ShowSetting> CalibrationRecordModules
        {
            get { return _CalibrationRecordModules; }
            set { SetProperty(ref _CalibrationRecordModules, value); }
        }
        public bool IsEditMode
        {
            get { return _IsEditMode; }
            set { SetProperty(ref _IsEditMode, value); }
        }

        public ICommand ClickCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public CalibrationRecordViewModel(NngCalibrationRole Role)
        {
            _Role = Role;
            // Any role other than Customer reads and deletes manufacturer records.
            isMfr = (_Role != NngCalibrationRole.Customer);
            IsEditMode=false;
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            NngCalibrationRecordType recordType = new NngCalibrationRecordType()
            {
                IsMfr = isMfr,
                Value = CalibrationRecordType.PRESSURE
            };
            // One NngCalibrationRecordType object is reused for all three reads; only its Value
            // changes between them.
            NngCalibrationRecords records = ModuleAPI.ReadCalibrationRecords(recordType);
            CalibrationRecordModules = new ObservableCollection<ShowSetting>();
            // A type with no stored records gets no menu entry, so the menu can end up empty.
            if (records.CalRecords.Count > 0)
            {
                CalibrationRecordModules.Add(new ShowSetting()
                {
                    Name = languageResource["LAN_PressureModule"],
                    SettingPageCommand = SettingPageCommand.OpenSystemCalibration_CalibrationRecord_PressureModule
                });
            }
            recordType.Value = CalibrationRecordType.LIQUID;
            records = ModuleAPI.ReadCalibrationRecords(recordType);
            if (records.CalRecords.Count > 0)
            {
                CalibrationRecordModules.Add(new ShowSetting()
                {
                    Name = languageResource["LAN_LiquidSourceModule"],
                    SettingPageCommand = SettingPageCommand.OpenSystemCalibration_CalibrationRecord_LiquidSource
                });
            }
            recordType.Value = CalibrationRecordType.MAINTAIN;
             records = ModuleAPI.ReadCalibrationRecords(recordType);
            if (records.CalRecords.Count > 0)
            {
                CalibrationRecordModules.Add(new ShowSetting()
                {
                    Name = languageResource["LAN_ValvesSelfCalibration"],
                    SettingPageCommand = SettingPageCommand.OpenSystemCalibration_CalibrationRecord_SelfCalibration
                });
            }

            ClickCommand = new RelayCommand<ShowSetting>(Click);
            DeleteCommand= new RelayCommand(DeleteRecords);
        }

        private void DeleteRecords()
        {
            if(!IsEditMode)
            {
                IsEditMode = true;
            }
            else
            {
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                // The checked entries come from a deep clone; since the clone's items are separate
                // objects, each live entry is found again by Name before removal.
                var bak =CalibrationRecordModules.DeepClone();
                var removeRecords = bak.Where(record =>record.IsChecked).ToList();
                // Pressing delete with nothing checked shows a notice and leaves edit mode on,
                // with no deletion.
                if (removeRecords.Count ==0)
                {
                    InformationDialog dialog = new InformationDialog(
                    languageResource["LAN_Tip"].ToString(),
                    languageResource["LAN_SelectedItemIsEmpty"].ToString(), false);
                    dialog.ShowDialog();
                }
                else
                {
                    var dlg = new QuestionDialog(languageResource["LAN_Tip"].ToString(), languageResource["LAN_SureDeleteSeletedItem"].ToString(), "", "");
                    var result = dlg.ShowDialog();
                    bool bOne=false;
                    if (result.GetValueOrDefault())
                    {
                        foreach (var item in removeRecords)
                        {
                            bOne = true;
                            // Any entry that is neither liquid source nor self-calibration maps to
                            // pressure records.
                            CalibrationRecordType removeType= CalibrationRecordType.PRESSURE;
                            if(item.SettingPageCommand==SettingPageCommand.OpenSystemCalibration_CalibrationRecord_LiquidSource)
                            {
                                removeType=CalibrationRecordType.LIQUID;
                            }
                            else if(item.SettingPageCommand==SettingPageCommand.OpenSystemCalibration_CalibrationRecord_SelfCalibration)
                            {
                                removeType=CalibrationRecordType.MAINTAIN;
                            }
                            // Deletes all records of that type for the role's manufacturer flag,
                            // then drops the matching entry from the menu.
                            ModuleAPI.DeleteCalibrationRecords(isMfr, removeType);
                            this.CalibrationRecordModules.Remove(CalibrationRecordModules.FirstOrDefault(a => a.Name == item.Name));
                        }                      
                    }
                    else
                    {
                        // On cancel, all check marks are cleared so the next delete starts from an
                        // empty selection.
                        foreach(var record in CalibrationRecordModules)
                        {
                            if (record.IsChecked)
                                record.IsChecked = false;
                        }
                    }
                    // bOne is set only inside the delete loop, so edit mode ends after a cancel
                    // but stays on after a deletion.
                    if (!bOne)
                        IsEditMode = false;
                }
            }
        }

        /// <summary>
        /// Receives the tapped entry from the view. In edit mode it only flips IsChecked and opens
        /// nothing; otherwise the entry's SettingPageCommand picks the record type to open, and any
        /// other command does nothing.
        /// </summary>
        private void Click(ShowSetting obj)
        {
            if (IsEditMode)
            {
                obj.IsChecked = !obj.IsChecked;
                return;
            }
            switch (obj.SettingPageCommand)
            {
                case SettingPageCommand.OpenSystemCalibration_CalibrationRecord_PressureModule:
                    OpenCalibrationRecord_PressureModule();
                    break;
                case SettingPageCommand.OpenSystemCalibration_CalibrationRecord_LiquidSource:
                    OpenCalibrationRecord_LiquidSource();
                    break;
                case SettingPageCommand.OpenSystemCalibration_CalibrationRecord_SelfCalibration:
                    OpenCalibrationRecord_SelfCalibration();
                    break;
                default: break;

            }
        }

        /// <summary>
        /// Each opener shows the record list for one type and the current role as a modal window;
        /// this menu is not rebuilt after the window closes.
        /// </summary>
        private void OpenCalibrationRecord_SelfCalibration()
        {
            CalibrationRecordDisplayWindow window = new CalibrationRecordDisplayWindow(CalibrationRecordType.MAINTAIN,_Role);
            window.ShowDialog();
        }

        private void OpenCalibrationRecord_LiquidSource()
        {
            CalibrationRecordDisplayWindow window = new CalibrationRecordDisplayWindow(CalibrationRecordType.LIQUID,_Role);
            window.ShowDialog();
        }

        private void OpenCalibrationRecord_PressureModule()
        {
            CalibrationRecordDisplayWindow window = new CalibrationRecordDisplayWindow(CalibrationRecordType.PRESSURE, _Role);
            window.ShowDialog();
        }
    }
}
