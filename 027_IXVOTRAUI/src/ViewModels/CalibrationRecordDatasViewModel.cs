/*
 * Backs the detail window of one calibration record and shows its data grid only when the record
 * has at least one point, decided once at construction, so RecordInfo.CalibrationPoints must be
 * non-null by then.
 */
using IXVOTRA.UI.MasterStyle;

namespace IXVOTRA.UI.ViewModels
{
    public class CalibrationRecordDatasViewModel : MasterStyle.WindowViewModelBase
    {
        private CalibrationRecordInfo _RecordInfo;
        private bool _IsShowneDataGrid =true;
        public CalibrationRecordInfo RecordInfo
        {
            get { return _RecordInfo; }
            set { SetProperty(ref _RecordInfo, value); }
        }
        public bool IsShowneDataGrid
        {
            get { return _IsShowneDataGrid; }
            set { SetProperty(ref _IsShowneDataGrid, value); }
        }

        public CalibrationRecordDatasViewModel(CalibrationRecordInfo info)
        {
            RecordInfo= info;
            IsShowneDataGrid= RecordInfo.CalibrationPoints.Count>0;
        }
    }
}
