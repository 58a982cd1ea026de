/*
 * Shows the system unit settings page as a list of tiles and opens the matching dialog when one is
 * tapped. RefreshShowContent rebuilds the tile list at construction, on theme refresh and in
 * ControlCenter, so tile names follow the current language. Velocity and temperature units share
 * one flow. The unit list is read from the module and shown in a SelectUnitWindow with the current
 * unit checked. If the user confirms a different unit, its id is sent, and a failure dialog
 * appears if sending fails.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Obdalio.Core;
using Obdalio.Log;

namespace IXVOTRA.UI.ViewModels
{
    public class SystemUnitViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Each rebuild assigns a new list; the list itself is not observable, so changes reach the
        /// view only by replacing it.
        /// </summary>
        private List<ShowSetting> _SystemShowSettings=null!;
        public List<ShowSetting> SystemShowSettings
        {
            get { return _SystemShowSettings; }
            set { SetProperty(ref _SystemShowSettings, value); }
        }

        public ICommand ClickCommand { get; private set; }

        public SystemUnitViewModel():base()
        {
            ClickCommand = new RelayCommand<ShowSetting>(Click);
            this.RefreshThemeAction = RefreshTheme;
            RefreshShowContent();
        }

        /// <summary>
        /// Routes a tile to its dialog by its SettingPageCommand; any other command is ignored.
        /// </summary>
        private void Click(ShowSetting obj)
        {
            switch (obj.SettingPageCommand)
            {
                case SettingPageCommand.CustomPressureUnit:
                    OpenCustomPressureUnit();
                    break;
                case SettingPageCommand.UnitCollectionConfig:
                    OpenSetOfPressureUnits();
                    break;
                case SettingPageCommand.VelocityUnit:
                    OpenVelocityUnit();
                    break;
                case SettingPageCommand.TemperatureUnit:
                    OpenTemperatureUnit();
                    break;
                default:
                    break;
            }
        }

        private void OpenCustomPressureUnit()
        {
            var window = new CustomUnitWindow();
            window.Title = LanguageHelper.LanguageResource["LAN_CustomPressureUnit"];
            window.ShowDialog();
        }

        private void OpenSetOfPressureUnits()
        {
            var window = new UnitCollectionConfigWindow();
            window.ShowDialog();
        }

        private void OpenVelocityUnit()
        {
            // A null result means the units could not be read, and no window is shown.
            var rateUnit = ModuleAPI.GetRateUnits();
            if (rateUnit != null)
            {
                var window = new SelectUnitWindow("", int.MinValue, true, true);
                var viewModel = window._ViewModel as SelectUnitViewModel;
                List<UnitDataInfo> collect = new List<UnitDataInfo>();
                for (int i = 0; i < rateUnit.Units.Count; i++)
                {
                    // Each unit becomes one row. Only the unit whose id equals SelectedUnitId
                    // starts checked, and the enabled, custom and colour values come from the
                    // module data.
                    collect.Add(new UnitDataInfo() { Id = rateUnit.Units[i].Id, Unit = rateUnit.Units[i].Name, IsChecked = rateUnit.SelectedUnitId == rateUnit.Units[i].Id, IsEnabled = rateUnit.Units[i].Enable, IsCustom = rateUnit.Units[i].IsCustomized, Color = viewModel.GetUnitColor(rateUnit.Units[i].IsCustomized) });
                }
                // The custom unit and paging buttons are hidden, and ShowDatas receives every unit
                // at once.
                viewModel.IsShowCustomUnitButton = false;
                viewModel.IsShowPagingButton = false;
                viewModel.ShowDatas = new ObservableCollection<UnitDataInfo>(collect);
                window.Title = LanguageHelper.LanguageResource["LAN_VelocityUnit"];
                if (window.ShowDialog() == true)
                {
                    int selectUnitID = viewModel.SelectUnitID;
                    // Nothing is sent when the current unit is picked again. The new id is sent as
                    // a string, and a false result only shows a combined save/failed message.
                    if (selectUnitID != rateUnit.SelectedUnitId)
                    {
                        if (!ModuleAPI.SetRateUnits(selectUnitID.ToString()))
                        {
                            InformationDialog informationDialog = new InformationDialog(LanguageHelper.LanguageResource["LAN_Tip"], CombineMultiLanguage(new List<string>() { LanguageHelper.LanguageResource["LAN_Save"], LanguageHelper.LanguageResource["LAN_Failed"] }), false);
                            informationDialog.ShowDialog();
                        }
                    }
                }
            }
        }

        private void OpenTemperatureUnit()
        {
            // Same flow as OpenVelocityUnit, using the temperature unit calls.
            var temperatureUnit = ModuleAPI.GetTUnits();
            if (temperatureUnit != null)
            {
                var window = new SelectUnitWindow("", int.MinValue, true, true);
                var viewModel = window._ViewModel as SelectUnitViewModel;
                List<UnitDataInfo> collect = new List<UnitDataInfo>();
                for (int i = 0; i < temperatureUnit.Units.Count; i++)
                {
                    collect.Add(new UnitDataInfo() { Id = temperatureUnit.Units[i].Id, Unit = temperatureUnit.Units[i].Name, IsChecked = temperatureUnit.SelectedUnitId == temperatureUnit.Units[i].Id, IsEnabled = temperatureUnit.Units[i].Enable, IsCustom = temperatureUnit.Units[i].IsCustomized, Color = viewModel.GetUnitColor(temperatureUnit.Units[i].IsCustomized) });
                }
                viewModel.IsShowCustomUnitButton = false;
                viewModel.IsShowPagingButton = false;
                viewModel.ShowDatas = new ObservableCollection<UnitDataInfo>(collect);
                window.Title = LanguageHelper.LanguageResource["LAN_TemperatureUnit"];
                if (window.ShowDialog() == true)
                {
                    int selectUnitID = viewModel.SelectUnitID;
                    if (selectUnitID != temperatureUnit.SelectedUnitId)
                    {
                        if (!ModuleAPI.SetTUnits(selectUnitID.ToString()))
                        {
                            InformationDialog informationDialog = new InformationDialog(LanguageHelper.LanguageResource["LAN_Tip"], CombineMultiLanguage(new List<string>() { LanguageHelper.LanguageResource["LAN_Save"], LanguageHelper.LanguageResource["LAN_Failed"] }), false);
                            informationDialog.ShowDialog();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the three tiles with names read from the language resource at call time, so each
        /// rerun picks up the current language.
        /// </summary>
        private void RefreshShowContent()
        {
            var language = LanguageHelper.LanguageResource;
            SystemShowSettings = new List<ShowSetting>()
            {
                new ShowSetting(){ Name=language["LAN_UnitCollectionConfig"],Icon= "setOfPressureUnits_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.UnitCollectionConfig},
                new ShowSetting(){ Name=language["LAN_VelocityUnit"], Icon= "rateUnitSet_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.VelocityUnit},
                new ShowSetting(){ Name=language["LAN_TemperatureUnit"],Icon= "temperatureUnitSet_SysSet_DrawingImage", SettingPageCommand = SettingPageCommand.TemperatureUnit }
            };
        }

        private void RefreshTheme()
        {
            RefreshShowContent();
        }

        /// <summary>
        /// Runs the base behaviour first, then rebuilds the tiles.
        /// </summary>
        public override void ControlCenter()
        {
            base.ControlCenter();
            RefreshShowContent();
        }
    }
}
