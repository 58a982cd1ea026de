/*
 * Builds the list of manual diagnostic tests offered for assembly testing and opens a
 * diagnose-start dialog for the one the user clicks. The constructor wires ClickCommand and fills
 * SystemShowSettings once. The list gets entries only when ControllerAPI.IsLiquidControl is true;
 * otherwise it stays empty. Every entry carries a localized name, the same
 * OpenMaintenance_DiagnoseTest page command and a test identifier string. Clicking passes only
 * that identifier on to DiagnoseStartWindow.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 组装手动测试的视图模型
    /// </summary>
    public class AssemblyManualTestViewModel : WindowViewModelBase
    {
        /// <summary>
        /// 点击的命令
        /// </summary>
        public ICommand ClickCommand { get; private set; }

        /// <summary>
        /// Entries are added to and cleared from this same instance, so a bound view sees each
        /// change through the collection's own notifications rather than through a property change.
        /// </summary>
        private ObservableCollection<ShowSetting> _SystemShowSettings = new ObservableCollection<ShowSetting>();
        /// <summary>
        /// 系统显示配置的集合
        /// </summary>
        public ObservableCollection<ShowSetting> SystemShowSettings
        {
            get => _SystemShowSettings;
            set => SetProperty(ref _SystemShowSettings, value);
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        public AssemblyManualTestViewModel()
        {
            // The typed command receives the clicked ShowSetting as its parameter.
            ClickCommand = new RelayCommand<ShowSetting>(Click);
            RefreshShowContent();
        }

        /// <summary>
        /// 刷新UI显示内容
        /// </summary>
        private void RefreshShowContent()
        {
            // Every label is looked up under "LAN_" followed by the entry's CommandParameter.
            // Labels are read once, so a later language switch does not relabel this list.
            var language = Configuration.LanguageHelper.LanguageResource;

            // Clearing first keeps a repeated refresh from duplicating entries; on the first call
            // the list is already empty.
            if (SystemShowSettings.Count > 0) SystemShowSettings.Clear();
            // Without liquid control no test is offered, and the view receives an empty list.
            if(ControllerAPI.IsLiquidControl)
            {
                // Entries appear in the order they are added: thirteen tests, with sensor zero
                // detection first and pressure control last.
                SystemShowSettings.Add(new ShowSetting()
                {
                    Name = language["LAN_SensorZeroDetection"],
                    SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                    CommandParameter = "SensorZeroDetection"
                });
                SystemShowSettings.Add(new ShowSetting()
                {
                    Name = language["LAN_SpeedRegulationTestOfLiquidPumpMotor"],
                    SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                    CommandParameter = "SpeedRegulationTestOfLiquidPumpMotor"
                });
                SystemShowSettings.Add(new ShowSetting()
                {
                    Name = language["LAN_BoosterCylinderMotorSpeedTest"],
                    SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                    CommandParameter = "BoosterCylinderMotorSpeedTest"
                });
                // The CommandParameter string is passed unchanged to DiagnoseStartWindow. The
                // localized Name is for display only.
                SystemShowSettings.Add(new ShowSetting()
                {
                    Name = language["LAN_AccumulatorChargingPressureTest"],
                    SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                    CommandParameter = "AccumulatorChargingPressureTest"
                });
                SystemShowSettings.Add(new ShowSetting()
                {
                    Name = language["LAN_LiquidPumpEfficiencyTest"],
                    SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                    CommandParameter = "LiquidPumpEfficiencyTest"
                });
                SystemShowSettings.Add(new ShowSetting()
                {
                    Name = language["LAN_InitialInspectionOfComponents"],
                    SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                    CommandParameter = "InitialInspectionOfComponents"
                });
                SystemShowSettings.Add(new ShowSetting()
                {
                    Name = language["LAN_CapacitanceDeletionRulerMeasurement"],
                    SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                    CommandParameter = "CapacitanceDeletionRulerMeasurement"
                });
                SystemShowSettings.Add(new ShowSetting()
                {
                    Name = language["LAN_PumpTest"],
                    SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                    CommandParameter = "PumpTest"
                });
                // The low-pressure and high-pressure leak-and-drain tests are separate entries
                // with separate identifiers.
                SystemShowSettings.Add(new ShowSetting()
                {
                    Name = language["LAN_LowPressureModulePressureLeakAndDrainTest"],
                    SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                    CommandParameter = "LowPressureModulePressureLeakAndDrainTest"
                });
                SystemShowSettings.Add(new ShowSetting()
                {
                    Name = language["LAN_HighPressureModulePressureLeakAndDrainTest"],
                    SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                    CommandParameter = "HighPressureModulePressureLeakAndDrainTest"
                });
                SystemShowSettings.Add(new ShowSetting()
                {
                    Name = language["LAN_HydraulicPlateSelfDiagnosis"],
                    SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                    CommandParameter = "HydraulicPlateSelfDiagnosis"
                });
                SystemShowSettings.Add(new ShowSetting()
                {
                    Name = language["LAN_RunningInOfBoosterCylinderPiston"],
                    SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                    CommandParameter = "RunningInOfBoosterCylinderPiston"
                });
                // Last entry, so pressure control is shown at the end of the list.
                SystemShowSettings.Add(new ShowSetting()
                {
                    Name =language["LAN_PressureControl"],
                    SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                    CommandParameter = "PressureControl"
                });
            }
        }

        /// <summary>
        /// 点击节点的处理方法
        /// </summary>
        /// <param name="obj"></param>
        private void Click(ShowSetting obj)
        {
            // Only CommandParameter is used here. The entry's Name and SettingPageCommand play no
            // part in choosing what opens.
            OpenDiagnoseTest(obj.CommandParameter);
        }

        /// <summary>
        /// 打开诊断测试
        /// </summary>
        /// <param name="param"></param>
        private void OpenDiagnoseTest(string param)
        {
            // A new window is created for each click. Because ShowDialog is modal, the command
            // returns only after that window closes.
            DiagnoseStartWindow diagnoseStart = new DiagnoseStartWindow(param);
            diagnoseStart.ShowDialog();
        }
    }
}
