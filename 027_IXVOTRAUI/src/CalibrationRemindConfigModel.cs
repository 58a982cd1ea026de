/*
 * Wraps one NngRemindTime reminder setting as a bindable model for a reminder configuration view.
 * The constructor copies the stored values, binds two commands and builds the display text.
 * Choosing a reminder type opens either a numeric keyboard for a day count or a date picker, and
 * only a dialog that returns true refreshes the text. ToRemindTimeConfig packs the current values
 * back into a new NngRemindTime for saving.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace IXVOTRA.UI
{
    public class CalibrationRemindConfigModel : ObservableObject
    {
        public class ComboItem: ObservableObject
        {
            public string Display
            {
                get;
                set;
            }

            public Common.Enum.RemindType RemindType
            {
                get;
                set;
            }
        }

        private bool _enable;
        /// <summary>
        /// Setting Enable also sets RemindTimeVisiable to the same value, so the reminder time
        /// field is shown exactly while the reminder is enabled.
        /// </summary>
        public bool Enable
        {
            get => _enable;
            set
            {
                SetProperty(ref _enable, value);
                RemindTimeVisiable = value;
            }
        }

        /// <summary>
        /// Two choices, date-time and period, each pairing a localized caption with the RemindType
        /// it stands for.
        /// </summary>
        public ObservableCollection<ComboItem> comboItems { get; set; } = new ObservableCollection<ComboItem>()
        {
             new ComboItem(){ Display = Configuration.LanguageHelper.LanguageResource["LAN_DateTimeRemid"], RemindType = IXVOTRA.Common.Enum.RemindType.DateTime},
             new ComboItem(){ Display = Configuration.LanguageHelper.LanguageResource["LAN_PeriodRemid"], RemindType = IXVOTRA.Common.Enum.RemindType.Period},
        };

        public ICommand EnableToggleClickCommand { get; private set; }

        public ICommand ComboxItemMouseUpCommand { get; private set; }


        private string _remindTimeDisplayContext;

        public string RemindTimeDisplayContext
        {
            get => _remindTimeDisplayContext;
            set => SetProperty(ref _remindTimeDisplayContext, value);
        }

        private bool _remindTimeVisiable;

        public bool RemindTimeVisiable
        {
            get => _remindTimeVisiable;
            set => SetProperty(ref _remindTimeVisiable, value);
        }

        public string Title { get; set; }

        public Common.Enum.RemindType Type { get; set; }
        public DateTime RemindDate { get; set; }
        public UInt16 RemindDays { get; set; }

        private IXVOTRA.NngComm.BusinessModel.SysData.NngDateTimeFormat DateTimeFormat;
        private string UnitDays;

        public CalibrationRemindConfigModel(IXVOTRA.NngComm.BusinessModel.NngRemindTime remindTimeConfig,string title)
        {
            Enable = remindTimeConfig.Enable;
            Type = remindTimeConfig.Type;
            RemindDate = remindTimeConfig.RemindDate;
            RemindDays = remindTimeConfig.RemindDays;
            EnableToggleClickCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(onEnableToggleClicked);
            ComboxItemMouseUpCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<Common.Enum.RemindType>(onComboxItemSelected);
            DateTimeFormat = IXVOTRA.NngClient.API.PersonalizationAPI.GetDateTimeFormat();
            UnitDays = Configuration.LanguageHelper.LanguageResource["LAN_Days"];
            // Must run after DateTimeFormat and UnitDays are assigned above, since the display
            // text is built from both.
            RefreshDisplayText();
            Title = title;
            var langRes = Configuration.LanguageHelper.LanguageResource;
        }

       /// <summary>
       /// Builds a new NngRemindTime from the current values, the inverse of the constructor's
       /// copy; the display text and title are not part of it.
       /// </summary>
       public IXVOTRA.NngComm.BusinessModel.NngRemindTime ToRemindTimeConfig() 
       {
            return new IXVOTRA.NngComm.BusinessModel.NngRemindTime()
            {
                Enable = Enable,
                Type = Type,
                RemindDate = RemindDate,
                RemindDays = RemindDays
            };
       }
       

        private void onEnableToggleClicked()
        {
            Enable = !Enable;
        }

        /// <summary>
        /// Type changes as soon as an item is picked. For Period the keyboard's text is parsed as
        /// UInt16: "45" sets RemindDays to 45, while empty, non-numeric or above-65535 text leaves
        /// it unchanged.
        /// </summary>
        private void onComboxItemSelected(Common.Enum.RemindType remindType)
        {
            Type = remindType;
            bool isUpdate = false;
            if (Type == Common.Enum.RemindType.Period)
            {
                string strDays = string.Empty;
                isUpdate = OpenKeyboard(ref strDays);
                if (UInt16.TryParse(strDays,out var y))
                  RemindDays = y;
            }
            else if(Type == Common.Enum.RemindType.DateTime)
            {
                isUpdate = OpenDateTimeDialog();
            }
            if (isUpdate)
            {
                RefreshDisplayText();
            }
        }

        /// <summary>
        /// Example: Period with RemindDays 30 shows "30" followed by the localized days unit;
        /// DateTime shows RemindDate in the date format read from the personalization API.
        /// </summary>
        private void RefreshDisplayText()
        {
            RemindTimeDisplayContext = Type == Common.Enum.RemindType.Period? 
                RemindDays.ToString() + UnitDays : 
                RemindDate.ToString(DateTimeFormat.DateFormat);
        }

        private bool OpenKeyboard(ref string strReturnValue)
        {
            // Input range is 0 to 3650 days. A current value of 0 or above 3650 is shown as 1 in
            // the keyboard, so 5000 opens at 1 while 30 opens at 30.
            MaterialDesignThemesBase.ValueRangeType valueRangeType = new MaterialDesignThemesBase.ValueRangeType(0, 3650, UnitDays, true);

            UInt16 currentRemind = RemindDays;
            if (currentRemind <= 0 || currentRemind > 3650)
            {
                currentRemind = 1;
            }
            Framework.DigitalKeyboard digtalKeyboard = new Framework.DigitalKeyboard(Configuration.LanguageHelper.LanguageResource["LAN_CalibrationRemidDays"], valueRangeType, currentRemind.ToString(), 0);
            // ShowDialog blocks until the keyboard closes; the entered text is returned through
            // the ref argument whatever the result.
            bool bResult = digtalKeyboard.ShowDialog().Value;
            strReturnValue = digtalKeyboard.ReturnValue;
            return bResult;
        }

        private bool OpenDateTimeDialog()
        {
            Framework.DatePickerDialog dateTimeDialog = new Framework.DatePickerDialog();

            // The picker opens on the current RemindDate, which is overwritten only when the
            // dialog returns true.
            dateTimeDialog.SelectDate = RemindDate;
            bool? dialogResult = dateTimeDialog.ShowDialog();
            if (dialogResult is true && dateTimeDialog.SelectDate is DateTime currentTime)
            {
                RemindDate = dateTimeDialog.SelectDate;
            }

            return dialogResult.Value;
        }
    }
}
