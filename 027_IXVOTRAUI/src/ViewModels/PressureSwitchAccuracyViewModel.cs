/*
 * Builds the list of accuracy choices for a selection dialog and lets the user edit the custom
 * entries. The list holds the fixed values from
 * PressureSwitchConstant.PRESSURE_SWITCH__ACCURACIES, followed by the custom values from
 * PressureSwitchCustomAccuracy in stored order. Editing a custom item writes the parsed keyboard
 * value into that item. Then every custom item is copied back into the store array by position,
 * and the store is saved. Clicking any item sets SelectedAccuracy and closes the dialog with true,
 * and the caller reads SelectedAccuracy afterwards.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.MasterStyle;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class PressureSwitchAccuracyViewModel : WindowViewModelBase
    {
        private PressureSwitchCustomAccuracy _CustomAccuracy;

        public ICommand EditCustomAccuracyCommand { get; private set; }
        public ICommand ItemClickCommand { get; private set; }

        private ObservableCollection<PressureSwitchAccuracyModel> _AccuracyList = new ObservableCollection<PressureSwitchAccuracyModel>();
        public ObservableCollection<PressureSwitchAccuracyModel> AccuracyList
        {
            get { return _AccuracyList; }
            set { SetProperty(ref _AccuracyList, value); }
        }

        private PressureSwitchAccuracyModel _SelectedAccuracy;
        public PressureSwitchAccuracyModel SelectedAccuracy
        {
            get { return _SelectedAccuracy; }
            set { SetProperty(ref _SelectedAccuracy, value); }
        }
        

        public PressureSwitchAccuracyViewModel()
        {
            this.EditCustomAccuracyCommand = new RelayCommand<PressureSwitchAccuracyModel>(EditCustomAccuracy);
            this.ItemClickCommand = new RelayCommand<PressureSwitchAccuracyModel>(ItemClick);

            // The custom store must be loaded before the list is built, because InitAccuracyList
            // reads _CustomAccuracy and would hit a null reference otherwise.
            this.LoadCustomAccuracy();
            this.InitAccuracyList();
        }

        private void EditCustomAccuracy(PressureSwitchAccuracyModel accuracyModel)
        {
            // An unset (NaN) accuracy opens the keyboard empty instead of showing its formatted
            // text.
            var value = double.IsNaN(accuracyModel.Accuracy) ? "" : accuracyModel.AccuracyStr;
            var digitalKeyboard = new Framework.DigitalKeyboard(LanguageHelper.LanguageResource["LAN_Custom"], new ValueRangeType(0, 100, " %", false, false, double.NaN), value, 3);
            if (digitalKeyboard.ShowDialog() == true)
            {
                // If the text does not parse, the item stays unchanged and nothing is saved.
                if (double.TryParse(digitalKeyboard.ReturnValue, out var customAccruacy))
                {
                    accuracyModel.Accuracy = customAccruacy;

                    SaveCustomAccuracy();
                }
            }
        }

        private void ItemClick(PressureSwitchAccuracyModel accuracyModel)
        {
            SelectedAccuracy = accuracyModel;

            this.RaiseCloseRequest(true);
        }

        private void LoadCustomAccuracy()
        {
            this._CustomAccuracy = PressureSwitchCustomAccuracy.Load();
        }

        private void SaveCustomAccuracy()
        {
            // With no custom slots in the store there is nothing to write back, so the edit lives
            // only in memory.
            if (this._CustomAccuracy.CustomAccuracies.Length == 0)
            {
                return;
            }

            // The n-th custom item in the list maps to slot n of the array, which matches how
            // InitAccuracyList appended them. For example, with 2 fixed and 3 custom entries, list
            // positions 2, 3 and 4 go to slots 0, 1 and 2.
            int index = 0;
            foreach (var item in this.AccuracyList)
            {
                if (item.IsCustom)
                {
                    this._CustomAccuracy.CustomAccuracies[index] = item.Accuracy;
                    index++;
                    // The loop stops once every slot is filled, so extra custom items cannot write
                    // past the end of the array.
                    if (index >= this._CustomAccuracy.CustomAccuracies.Length)
                    {
                        break;
                    }
                }
            }

            this._CustomAccuracy.Save();
        }

        private void InitAccuracyList()
        {
            // The collection is replaced through the property setter, so bound views are notified
            // of the new list.
            this.AccuracyList = new ObservableCollection<PressureSwitchAccuracyModel>();
            foreach (var accuracy in PressureSwitchConstant.PRESSURE_SWITCH__ACCURACIES)
            {
                this.AccuracyList.Add(new PressureSwitchAccuracyModel(accuracy, false));
            }
            foreach (var accuracy in this._CustomAccuracy.CustomAccuracies)
            {
                this.AccuracyList.Add(new PressureSwitchAccuracyModel(accuracy, true));
            }
        }
    }
}
