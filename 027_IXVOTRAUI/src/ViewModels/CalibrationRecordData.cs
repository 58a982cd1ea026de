/*
 * Holds one calibration point as a standard and indicating pair of doubles with change
 * notification for binding; the constructor takes the standard value first, then the indicating
 * value.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace IXVOTRA.UI.ViewModels
{
    public class CalibrationRecordData:ObservableObject
    {
        private double _StandardPoint;
        private double _IndicatingPoint;
        public CalibrationRecordData(double standard,double indicate)
        {
            IndicatingPoint = indicate;
            StandardPoint = standard;
        }
        public double StandardPoint
        {
            get => _StandardPoint;
            set { SetProperty(ref _StandardPoint, value); }
        }
        public double IndicatingPoint
        {
            get => _IndicatingPoint;
            set { SetProperty(ref _IndicatingPoint, value); }
        }
    }
}
