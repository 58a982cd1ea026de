/*
 * Holds one display row of the calibration record list: date, module label, record name, its
 * points, and two layout values, all with change notification for binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace IXVOTRA.UI.ViewModels
{
    public class CalibrationRecordInfo:ObservableObject
    {
        private string _RecordInfo;
        private string _ID;
        private string _CalibrationDate;
        private ObservableCollection<CalibrationRecordData> _CalibrationPoints;
        private string _StrCornerRadius;
        private bool _IsShowSplitOffline=true;
        public string RecordInfo
        {
            get { return _RecordInfo; }
            set { SetProperty(ref _RecordInfo, value); }
        }
        public string ID
        {
            get { return _ID; }
            set { SetProperty(ref _ID, value); }
        }
        public string CalibrationDate
        {
            get { return _CalibrationDate; }
            set { SetProperty(ref _CalibrationDate, value); }
        }
        public ObservableCollection<CalibrationRecordData> CalibrationPoints
        {
            get => _CalibrationPoints; set { SetProperty(ref _CalibrationPoints, value); }
        }
        /// <summary>
        /// Corner radii as a comma-separated string of four values; "5,5,0,0" rounds only the top
        /// corners.
        /// </summary>
        public string StrCornerRadius
        {
            get { return _StrCornerRadius; }
            set { SetProperty(ref _StrCornerRadius, value); }
        }
        /// <summary>
        /// Defaults to true, so a row shows its separator unless the list turns it off, as
        /// CalibrationRecordDisplayViewModel does for the last displayed row.
        /// </summary>
        public bool IsShowSplitOffline
        {
            get { return _IsShowSplitOffline; }
            set { SetProperty(ref _IsShowSplitOffline, value); }
        }
    }
}
