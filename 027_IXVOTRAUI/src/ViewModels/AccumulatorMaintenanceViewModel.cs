/*
 * Shows the accumulator's current pressure, its unit and the date and time of its last check, and
 * opens the replacement, detection and inflation dialogs. The constructor wires the three commands
 * and then loads the display once from SystemAPI.GetAccumulatoInfo. After that, the values are
 * reloaded only after a detection dialog closes. Replacement leads on to detection only when its
 * dialog returns true, and inflation never reloads the display. Every dialog is modal, so each
 * command blocks until its window closes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 蓄能器保养的视图模型
    /// </summary>
    public class AccumulatorMaintenanceViewModel : WindowViewModelBase
    {
        /// <summary> 当前的蓄能器压力值 </summary>
        private double _AccumulatorValue = 0;

        /// <summary>
        /// 当前的蓄能器压力值 
        /// </summary>
        public double AccumulatorValue
        {
            get => _AccumulatorValue;
            set => SetProperty(ref _AccumulatorValue, value);
        }

        /// <summary> 当前的蓄能器压力值的单位 </summary>
        private string _PUnitText = string.Empty;

        /// <summary>
        /// 当前的蓄能器压力值的单位 
        /// </summary>
        public string PUnitText
        {
            get => _PUnitText;
            set => SetProperty(ref _PUnitText, value);
        }

        /// <summary> 更新日期 </summary>
        private string _UpdateDate = "----/--/--";

        /// <summary>
        /// 更新日期
        /// </summary>
        public string UpdateDate
        {
            get => _UpdateDate;
            set => SetProperty(ref _UpdateDate, value);
        }

        /// <summary> 更新时间 </summary>
        private string _UpdateTime = "--:--:--";

        /// <summary>
        /// 更新时间
        /// </summary>
        public string UpdateTime
        {
            get => _UpdateTime;
            set => SetProperty(ref _UpdateTime, value);
        }

        /// <summary>
        /// 执行蓄能器更换命令
        /// </summary>
        public IRelayCommand AccumulatorReplacementCommand { get; private set; }

        /// <summary>
        /// 执行蓄能器检测命令
        /// </summary>
        public IRelayCommand AccumulatorTestingCommand { get; private set; }

        /// <summary>
        /// 执行蓄能器充气命令
        /// </summary>
        public IRelayCommand AccumulatorInflationCommand { get; private set; }


        /// <summary>
        /// 构造函数
        /// </summary>
        public AccumulatorMaintenanceViewModel() : base()
        {
            AccumulatorReplacementCommand = new RelayCommand(AccumulatorReplacement);
            AccumulatorTestingCommand = new RelayCommand(AccumulatorTesting);
            AccumulatorInflationCommand = new RelayCommand(AccumulatorInflation);
            // Runs after the commands exist so the page opens with the latest reading instead of
            // the dashed placeholders.
            UpdateShowData();
        }


        /// <summary>
        /// 更新显示数据
        /// </summary>
        private void UpdateShowData()
        {
            // Copies each field of the one info result into a bound property, and each SetProperty
            // raises a change notification only when the value differs.
            var result = SystemAPI.GetAccumulatoInfo();
            AccumulatorValue = result.AccumulatoValue;
            PUnitText = result.PUnitText;
            UpdateDate = result.CheckDate;
            UpdateTime = result.CheckTime;
        }

        /// <summary>
        /// 蓄能器更换操作
        /// </summary>
        private void AccumulatorReplacement()
        {
            AccumulatorReplacementWindow accumulatorReplacement = new AccumulatorReplacementWindow();
            // Only a true dialog result counts as a completed replacement. Any other result ends
            // the command with nothing reloaded.
            bool result = accumulatorReplacement.ShowDialog().Value;
            if (result)
            {
                // A replaced accumulator goes straight into a detection run. The display is
                // reloaded only after that window closes, so the new pressure and check time
                // appear.
                AccumulatorDetectionWindow detection = new AccumulatorDetectionWindow();
                detection.ShowDialog();
                UpdateShowData();
            }
        }

        /// <summary>
        /// 蓄能器充气操作
        /// </summary>
        private void AccumulatorInflation()
        {
            AccumulatorInflationV1Window accumulatorInflation = new AccumulatorInflationV1Window();
            // The inflation dialog's result is ignored, and the shown values are not reloaded
            // afterwards.
            accumulatorInflation.ShowDialog();
        }


        /// <summary>
        /// 蓄能器检测操作
        /// </summary>
        private void AccumulatorTesting()
        {
            AccumulatorDetectionWindow detection = new AccumulatorDetectionWindow();
            detection.ShowDialog();
            // Reloads once the modal detection window has closed, picking up any new pressure and
            // check time.
            UpdateShowData();
        }
    }
}
