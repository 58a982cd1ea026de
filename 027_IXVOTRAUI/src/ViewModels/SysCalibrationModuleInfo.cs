/*
 * Bindable description of one calibration module in a list. It holds the range text and its parts
 * with a colour, plus the ID, unit, calibration date, live pressure value and selection state.
 * Text fields start as "---" placeholders until they are filled. Properties backed by SetProperty
 * notify the view when changed; the plain auto-properties do not.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.Module;
using Obdalio.DotNetEx;
using Obdalio.Log;

namespace IXVOTRA.UI.ViewModels
{
    public class SysCalibrationModuleInfo : ObservableObject
    {
        private string _RangText = "---";
        private string _RangText1 = "";//显示10 psig部分
        private string _RangText2 = "";//显示-14psig部分
        /// <summary>
        /// RangTextColor and ReferenceTextColor start with the same colour string and are changed
        /// independently.
        /// </summary>
        private string _RangTextColor = "#0076FF";
        private BoardPMType _PMType;
        private bool _IsSupportSinglePointCalibration;
        private string _RangWithoutUnit = "---";
        private string _ID = "";
        private string _Unit = "---";
        private string _CalibrationDate = "";
        private string _PressureValue = "---";

        /// <summary>
        /// CalModuleType is a separate BoardPMType value from PMType; nothing in this class keeps
        /// the two in step.
        /// </summary>
        private BoardPMType _CalModuleType;
        private int _ModuleIndex;

        /// <summary>
        /// A new row starts with its separator shown, selected and enabled.
        /// </summary>
        private bool _IsShowSplitOffline = true;
        private bool _IsSelectived = true;
        private bool _IsEnabled = true;
        private string _ReferenceTextColor = "#0076FF";
        /// <summary>
        /// Accuracy, UnitId, Lrv, Urv, StrCornerRadius and IsMultiRange are plain auto-properties
        /// without change notification. A bound view is not told when they are set after it has
        /// read them.
        /// </summary>
        public double Accuracy { get; set; }
        public string RangText
        {
            get => _RangText;
            set => SetProperty(ref _RangText, value);
        }
        public string RangText1
        {
            get => _RangText1;
            set => SetProperty(ref _RangText1, value);
        }
        public string RangText2
        {
            get => _RangText2;
            set => SetProperty(ref _RangText2, value);
        }
        public string RangTextColor
        {
            get => _RangTextColor;
            set => SetProperty(ref _RangTextColor, value);
        }
        public bool IsSupportSinglePointCalibration
        {
            get => _IsSupportSinglePointCalibration;
            set => SetProperty(ref _IsSupportSinglePointCalibration, value);
        }
        public BoardPMType PMType
        {
            get => _PMType;
            set => SetProperty(ref _PMType, value);
        }
        public string RangWithoutUnit
        {
            get => _RangWithoutUnit;
            set => SetProperty(ref _RangWithoutUnit, value);
        }
        public string ID
        {
            get => _ID;
            set => SetProperty(ref _ID, value);
        }
        public BoardPMType CalModuleType
        {
            get => _CalModuleType;
            set => SetProperty(ref _CalModuleType, value);
        }
        public int ModuleIndex
        {
            get => _ModuleIndex;
            set => SetProperty(ref _ModuleIndex, value);
        }
        public string Unit
        {
            get => _Unit;
            set => SetProperty(ref _Unit, value);
        }
        public string CalibrationDate
        {
            get => _CalibrationDate;
            set => SetProperty(ref _CalibrationDate, value);
        }
        public int UnitId { get; set; }
        public string PressureValue
        {
            get => _PressureValue;
            set => SetProperty(ref _PressureValue, value);
        }


        public double Lrv { get; set; }
        public double Urv { get; set; }
        public string StrCornerRadius { get; set; }//圆角
        public bool IsMultiRange { get; set; }//多量程

        public bool IsShowSplitOffline
        {
            get => _IsShowSplitOffline;
            set => SetProperty(ref _IsShowSplitOffline, value);
        }
        public bool IsSelectived
        {
            get => _IsSelectived;
            set => SetProperty(ref _IsSelectived, value);
        }
        public bool IsEnabled
        {
            get => _IsEnabled;
            set => SetProperty(ref _IsEnabled, value);
        }
        public string ReferenceTextColor
        {
            get => _ReferenceTextColor;
            set => SetProperty(ref _ReferenceTextColor, value);
        }
    }
}
