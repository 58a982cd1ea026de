/*
 * Builds and pages the diagnostics and test menu for one role, and runs the tool behind each menu
 * item. The constructor stores the role and lets InitDatas pick the item list from that role and
 * from whether the controller reports liquid control. It then hands the list to RefreshData, which
 * fills AllDatas, derives the page count and fills ShowDatas with one page. SlideFlipUp,
 * SlideFlipDown and the PagingConfig callback change PageNumber and then call RefreshShowDataList,
 * so ShowDatas is always rebuilt from AllDatas and PagingConfig together. ClickCommand passes the
 * chosen item to Click, which switches on its CommandParameter string. Depending on that string it
 * opens a modal window, starts an external program, exports logs to the drive given by
 * SystemStatusManager, or ends the program's processes and returns to the desktop.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// Exposes two collections to the view: AllDatas holds every menu item for the current role and
    /// controller type, and ShowDatas holds only the slice for PagingConfig.PageNumber. Every
    /// change of page or list goes through RefreshShowDataList, which replaces ShowDatas with a new
    /// collection instead of editing it in place.
    /// </summary>
    public class DiagnoseTestViewModel : MasterStyle.WindowViewModelBase
    {
        /// <summary>
        /// Set to true on the UI thread just before the log export hands its work to a worker task.
        /// It is set back to false inside that task once zipping ends, or in the catch block when
        /// the export throws.
        /// </summary>
        private bool _IsLoadingWait;
        public bool IsLoadingWait { get { return _IsLoadingWait; } set { SetProperty(ref _IsLoadingWait, value); } }

        #region 属性

        /// <summary>
        /// Fixed at construction. It decides which items InitDatas builds, and it is passed on to
        /// SystemLogWindow and MaintenanceMoreWindow when Click opens them.
        /// </summary>
        private IXVOTRA.Common.Enum.NngCalibrationRole _Role;

        /// <summary>
        /// Holds PageNumber, PageCount and ItemsCountPerPage. RefreshData derives PageCount from
        /// AllDatas, while the slide commands and the page-change callback move PageNumber.
        /// </summary>
        private Framework.PagingConfig _PagingConfig;
        /// <summary>
        /// The full, ordered menu list. Its order is the order in which InitDatas adds items, so it
        /// also decides which page each item lands on.
        /// </summary>
        private ObservableCollection<ShowSetting> _AllDatas;
        /// <summary>
        /// Only the items of the current page. The collection is rebuilt as a new object on every
        /// refresh, so the setter receives a new reference each time.
        /// </summary>
        private ObservableCollection<ShowSetting> _ShowDatas;
        /// <summary>
        /// Invoked per item; it passes the ShowSetting the user picked to Click.
        /// </summary>
        public System.Windows.Input.ICommand ClickCommand { get; private set; }

        /// <summary>
        /// Moves one page back, wrapping from the first page to the last.
        /// </summary>
        public System.Windows.Input.ICommand SlideFlipUpCommand { get; private set; }
        /// <summary>
        /// Moves one page forward, wrapping from the last page to the first.
        /// </summary>
        public System.Windows.Input.ICommand SlideFlipDownCommand { get; private set; }
        public Framework.PagingConfig PagingConfig { get { return _PagingConfig; } set { this.SetProperty(ref this._PagingConfig, value); } }

        public ObservableCollection<ShowSetting> AllDatas { get { return _AllDatas; } set { this.SetProperty(ref this._AllDatas, value); } }

        public ObservableCollection<ShowSetting> ShowDatas { get { return _ShowDatas; } set { this.SetProperty(ref this._ShowDatas, value); } }

        #endregion 属性

        #region 构造对象
        /// <summary>
        /// The steps run in a fixed order. The list is built first, but it is only stored in
        /// AllDatas by RefreshData, and that happens after PagingConfig exists. RefreshData reads
        /// ItemsCountPerPage and writes PageCount, so it would fail on a null PagingConfig if it
        /// ran before the assignment.
        /// </summary>
        public DiagnoseTestViewModel(IXVOTRA.Common.Enum.NngCalibrationRole role)
        {
            // ClickCommand is the generic RelayCommand, so the bound item arrives typed as
            // ShowSetting. The two slide commands take no parameter.
            ClickCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<ShowSetting>(Click);
            SlideFlipUpCommand
             = new CommunityToolkit.Mvvm.Input.RelayCommand(SlideFlipUp);
            SlideFlipDownCommand
             = new CommunityToolkit.Mvvm.Input.RelayCommand(SlideFlipDown);
            // Must come before InitDatas, which switches on _Role; with the default enum value the
            // wrong list or an empty list would be built.
            this._Role = role;
            // InitDatas reads only _Role and the controller's liquid-control flag. It does not
            // touch PagingConfig, so it can run before PagingConfig is created.
            var A_list = this.InitDatas();
            // The lambda is the page-change callback: it receives the index of the page to show,
            // stores it in PageNumber and rebuilds ShowDatas. It reads this.PagingConfig when it
            // runs, not when it is created, so it refers to the object assigned on this line.
            this.PagingConfig = new Framework.PagingConfig(1, 6, (pageIndex) =>
            {
                this.PagingConfig.PageNumber = pageIndex;
                // No range check happens here. For example, with 6 items per page, index 5 gives
                // startIndex 24 and an empty page, and index 0 gives startIndex -6, which the loop
                // in RefreshShowDataList passes over harmlessly.
                this.RefreshShowDataList();
            }
            );
            // Stores the list in AllDatas, derives PageCount from its length, pulls PageNumber
            // back if it exceeds PageCount, and fills ShowDatas.
            this.RefreshData(A_list);
        }

        #endregion 构造对象

        #region 数据初始化

        /// <summary>
        /// Builds the menu for the stored role. The outer branch picks fluid-circuit items when the
        /// controller reports liquid control and gas-circuit items otherwise, and the inner switch
        /// picks the role's set. A role that matches none of the three cases yields an empty list,
        /// which RefreshData turns into zero pages. Most names come from the language resource, but
        /// a few are literal English labels that do not follow the language setting.
        /// </summary>
        private System.Collections.Generic.List<ShowSetting> InitDatas()
        {
            // Read once here, so each Name is fixed in the language active at construction; a
            // later language change does not rename these items.
            Configuration.LanguageResource sys_res = Configuration.LanguageHelper.LanguageResource;
            System.Collections.Generic.List<ShowSetting> showSettings = new System.Collections.Generic.List<ShowSetting>();
            // Within each role the two branches differ in only a few places. Maintainer and
            // Developer start with fluid-circuit debugging here and gas-circuit debugging in the
            // else branch. Only Developer here gets the controlled-pressure test. Calibration
            // differs only in the label of its export item.
            if (IXVOTRA.NngClient.API.ControllerAPI.IsLiquidControl)
            {
                switch (this._Role)
                {
                    // Maintainer gets ten items. At 6 items per page that is two pages, holding
                    // six and then four items.
                    case Common.Enum.NngCalibrationRole.Maintainer:
                        // Each item pairs a display name and an icon key with the CommandParameter
                        // string that Click switches on. Click reads only CommandParameter, not
                        // SettingPageCommand.
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_FluidCircuitDebugging"],
                            Icon = "fluidCircuitRouteMap_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "FluidCircuitDebugging"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_OvervoltageRecord"],
                            Icon = "overvoltageRecord_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "OvervoltageRecord"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_RealTimeParameters"],
                            Icon = "realTimeParameters_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "RealTimeControlStatus"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_SystemOperationStatistics"],
                            Icon = "operationStatistics_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "SystemOperationStatistics"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_WarningLog"],
                            Icon = "warningLog_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "SystemOperationLog"
                        });
                        // Labelled as system debugging but carries AssemblyManualTest, so Click
                        // opens AssemblyManualTestWindow for it.
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_SystemDebugging"],
                            Icon = "debuggingTool_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "AssemblyManualTest"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_ElectromagneticValveAgingTest"],
                            Icon = "electromagneticValve_SysSet_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "ElectromagneticValveAgingTest"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_SpecialUpgrade"],
                            Icon = "firmwareUpgrade_disk_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "SpecialUpgrade"
                        });
                        // Label is a literal English string, not a language resource, and this
                        // item appears only in the Maintainer lists.
                        showSettings.Add(new ShowSetting()
                        {
                            Name = ("Remote Instruct Logs"),
                            Icon = "programLog_Remote_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "InstructLog_Remote"
                        });
                        // Running data info is the one item present in every role's list, in both
                        // branches.
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_RunningDataInfo"],
                            Icon = "Calibration_Record_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "RunningDataInfo"
                        });
                        break;
                    // Calibration gets two items, which fit on one page: running data and log
                    // export.
                    case Common.Enum.NngCalibrationRole.Calibration:
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_RunningDataInfo"],
                            Icon = "Calibration_Record_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "RunningDataInfo"
                        });
                        // Its label is the debug-log resource, but the parameter ExportLogFiles
                        // makes Click copy and zip the logs to the removable drive instead of
                        // opening a log window.
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_DebugLog"],
                            Icon = "debuggingTool_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "ExportLogFiles"
                        });
                        break;
                    // Developer gets every Maintainer item except the remote instruct logs, plus
                    // the desktop exit, debug log centre, icon preview, screen and touch tests,
                    // forward tool and the two tests at the end. That makes seventeen items, or
                    // three pages of 6, 6 and 5 at six per page.
                    case Common.Enum.NngCalibrationRole.Developer:
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_FluidCircuitDebugging"],
                            Icon = "fluidCircuitRouteMap_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "FluidCircuitDebugging"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_OvervoltageRecord"],
                            Icon = "overvoltageRecord_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "OvervoltageRecord"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_RealTimeParameters"],
                            Icon = "realTimeParameters_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "RealTimeControlStatus"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_SystemOperationStatistics"],
                            Icon = "operationStatistics_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "SystemOperationStatistics"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_WarningLog"],
                            Icon = "warningLog_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "SystemOperationLog"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_SystemDebugging"],
                            Icon = "debuggingTool_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "AssemblyManualTest"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_ElectromagneticValveAgingTest"],
                            Icon = "electromagneticValve_SysSet_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "ElectromagneticValveAgingTest"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_SpecialUpgrade"],
                            Icon = "firmwareUpgrade_disk_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "SpecialUpgrade"
                        });
                        // Leads to the confirm dialog in Click that ends the program's processes
                        // and opens Explorer.
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_ReturnToTheSystemDesktop"],
                            Icon = "returnToDesktop_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "ReturnToTheSystemDesktop"
                        });
                        // Shares the debug-log label with the Calibration export item but carries
                        // ProgramDebugLog, which opens DebugLogCenterWindow.
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_DebugLog"],
                            Icon = "Calibration_Record_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "ProgramDebugLog"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_RunningDataInfo"],
                            Icon = "Calibration_Record_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "RunningDataInfo"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_IconPreview"],
                            Icon = "iconPreview_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "IconPreview"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_ScreenTest"],
                            Icon = "screenTest_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "ScreenTest"
                        });
                        // Reuses the screen-test icon, and its label is literal English.
                        showSettings.Add(new ShowSetting()
                        {
                            Name = ("Touch Test"),
                            Icon = "screenTest_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "TouchTest"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_ForwardTool"],
                            Icon = "debuggingTool_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "ForwardTool"
                        });
                        // One of the two items with a different SettingPageCommand; Click still
                        // dispatches it only by its parameter string.
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_ControlledPressureTest"],
                            Icon = "debuggingTool_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_ControledPressureTest,
                            CommandParameter = "ControledPressureTest"
                        });
                        // Literal label. It shares the controlled-pressure SettingPageCommand but
                        // opens its own window in Click.
                        showSettings.Add(new ShowSetting()
                        {
                            Name = ("ScrollViewerTest"),
                            Icon = "debuggingTool_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_ControledPressureTest,
                            CommandParameter = "ScrollViewerTest"
                        });
                        break;
                }
            }
            else
            {
                // Same role layout as the liquid branch, with gas-circuit debugging in place of
                // fluid-circuit debugging.
                switch (this._Role)
                {
                    case Common.Enum.NngCalibrationRole.Maintainer:
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_GasCircuitDebugging"],
                            Icon = "fluidCircuitRouteMap_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "GasCircuitDebugging"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_OvervoltageRecord"],
                            Icon = "overvoltageRecord_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "OvervoltageRecord"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_RealTimeParameters"],
                            Icon = "realTimeParameters_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "RealTimeControlStatus"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_SystemOperationStatistics"],
                            Icon = "operationStatistics_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "SystemOperationStatistics"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_WarningLog"],
                            Icon = "warningLog_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "SystemOperationLog"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_SystemDebugging"],
                            Icon = "debuggingTool_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "AssemblyManualTest"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_ElectromagneticValveAgingTest"],
                            Icon = "electromagneticValve_SysSet_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "ElectromagneticValveAgingTest"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_SpecialUpgrade"],
                            Icon = "firmwareUpgrade_disk_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "SpecialUpgrade"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = ("Remote Instruct Logs"),
                            Icon = "programLog_Remote_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "InstructLog_Remote"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_RunningDataInfo"],
                            Icon = "Calibration_Record_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "RunningDataInfo"
                        });
                        break;
                    case Common.Enum.NngCalibrationRole.Calibration:
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_RunningDataInfo"],
                            Icon = "Calibration_Record_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "RunningDataInfo"
                        });
                        // The label joins two resources with no separator, so any spacing has to
                        // come from the resource text itself.
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_Log"] + sys_res["LAN_Export"],
                            Icon = "debuggingTool_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "ExportLogFiles"
                        });
                        break;
                    // Sixteen items: the liquid Developer list without the controlled-pressure
                    // test. At six per page the third page holds four.
                    case Common.Enum.NngCalibrationRole.Developer:
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_GasCircuitDebugging"],
                            Icon = "fluidCircuitRouteMap_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "GasCircuitDebugging"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_OvervoltageRecord"],
                            Icon = "overvoltageRecord_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "OvervoltageRecord"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_RealTimeParameters"],
                            Icon = "realTimeParameters_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "RealTimeControlStatus"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_SystemOperationStatistics"],
                            Icon = "operationStatistics_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "SystemOperationStatistics"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_WarningLog"],
                            Icon = "warningLog_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "SystemOperationLog"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_SystemDebugging"],
                            Icon = "debuggingTool_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "AssemblyManualTest"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_ElectromagneticValveAgingTest"],
                            Icon = "electromagneticValve_SysSet_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "ElectromagneticValveAgingTest"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_SpecialUpgrade"],
                            Icon = "firmwareUpgrade_disk_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "SpecialUpgrade"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_ReturnToTheSystemDesktop"],
                            Icon = "returnToDesktop_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "ReturnToTheSystemDesktop"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_DebugLog"],
                            Icon = "Calibration_Record_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "ProgramDebugLog"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_RunningDataInfo"],
                            Icon = "Calibration_Record_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "RunningDataInfo"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_IconPreview"],
                            Icon = "iconPreview_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "IconPreview"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_ScreenTest"],
                            Icon = "screenTest_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "ScreenTest"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = ("Touch Test"),
                            Icon = "screenTest_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "TouchTest"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = sys_res["LAN_ForwardTool"],
                            Icon = "debuggingTool_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                            CommandParameter = "ForwardTool"
                        });
                        showSettings.Add(new ShowSetting()
                        {
                            Name = ("ScrollViewerTest"),
                            Icon = "debuggingTool_Diagnosis_DrawingImage",
                            SettingPageCommand = SettingPageCommand.OpenMaintenance_ControledPressureTest,
                            CommandParameter = "ScrollViewerTest"
                        });
                        break;
                }
            }
            // Returned to the constructor, not stored here; RefreshData copies it into AllDatas.
            return showSettings;
        }

        #endregion 数据初始化

        #region 点击事件
        /// <summary>
        /// Dispatches on the item's CommandParameter string. Most cases open a modal window with
        /// ShowDialog, so Click does not return until that window closes. A parameter with no
        /// matching case does nothing. The item and its CommandParameter must not be null, since
        /// ToString is called on the parameter.
        /// </summary>
        private void Click(ShowSetting obj)
        {
            switch (obj.CommandParameter.ToString())
            {
                case "PumpUnitTest":
                    // Goes through OpenDiagnoseTest, which opens DiagnoseStartWindow with the
                    // module name PumpTest.
                    OpenDiagnoseTest("PumpTest");
                    break;
                case "ValveUnitTest":
                    break;
                case "PressurizeUnitTest":
                    break;
                case "IsolationValveUnitTest":
                    break;
                case "SystemOperationLog":
                    // Receives the stored role, unlike most windows opened here.
                    IXVOTRA.UI.Views.SystemLogWindow _SystemLogWindow = new IXVOTRA.UI.Views.SystemLogWindow(this._Role);

                    _SystemLogWindow.ShowDialog();
                    break;
                case "AssemblyManualTest":
                    IXVOTRA.UI.Views.AssemblyManualTestWindow _AssemblyManualTestWindow = new IXVOTRA.UI.Views.AssemblyManualTestWindow();
                    _AssemblyManualTestWindow.ShowDialog();
                    break;
                case "RealTimeControlStatus":
                    IXVOTRA.UI.Views.ControlRealTimeStatusWindow _Control_RealTimeStatusWindow = new IXVOTRA.UI.Views.ControlRealTimeStatusWindow();
                    _Control_RealTimeStatusWindow.ShowDialog();
                    break;
                // InitDatas only ever lists one of these two parameters, chosen by the
                // liquid-control flag.
                case "FluidCircuitDebugging":

                    IXVOTRA.UI.Views.FluidCircuitInfoWindow _FluidCircuitInfoWindow = new IXVOTRA.UI.Views.FluidCircuitInfoWindow();
                    _FluidCircuitInfoWindow.ShowDialog();

                    break;
                case "GasCircuitDebugging":

                    IXVOTRA.UI.Views.GasCircuitInfoWindow _GasCircuitInfoWindow = new IXVOTRA.UI.Views.GasCircuitInfoWindow();
                    _GasCircuitInfoWindow.ShowDialog();

                    break;

                case "SystemOperationStatistics":
                    break;

                case "SystemDebugging":
                    // Receives the role, like SystemLogWindow.
                    IXVOTRA.UI.Views.MaintenanceMoreWindow _MaintenanceMoreWindow = new IXVOTRA.UI.Views.MaintenanceMoreWindow(this._Role);
                    _MaintenanceMoreWindow.ShowDialog();
                    break;
                case "ElectromagneticValveAgingTest":
                    IXVOTRA.UI.Views.ElectromagneticValveAgingTestWindow _ElectromagneticValveAgingTestWindow = new IXVOTRA.UI.Views.ElectromagneticValveAgingTestWindow();
                    _ElectromagneticValveAgingTestWindow.ShowDialog();
                    break;
                case "OvervoltageRecord":
                    break;
                case "ScreenTest":
                    // Starts the screen check through the client API instead of opening a window
                    // from this class.
                    IXVOTRA.NngClient.ScreenCheckAPI.StartUpScreenCheck();
                    break;

                case "ProgramDebugLog":
                    IXVOTRA.UI.Views.DebugLogCenterWindow _DebugLogCenterWindow = new IXVOTRA.UI.Views.DebugLogCenterWindow();
                    _DebugLogCenterWindow.ShowDialog();
                    break;

                case "ProgramLog_UI":
                    // The three ProgramLog cases share DebugLogWindow and differ only in the title
                    // resource and the log type set on its view model. The as cast yields null if
                    // the view model is of another type, and the member access that follows would
                    // then throw.
                    IXVOTRA.UI.Views.DebugLogWindow _Window_UI = new IXVOTRA.UI.Views.DebugLogWindow();
                    (_Window_UI._ViewModel as ViewModels.DebugLogViewModel).Title = Configuration.LanguageHelper.LanguageResource["LAN_ProgramLog_UI"];
                    (_Window_UI._ViewModel as ViewModels.DebugLogViewModel).SetProgramLogType("ProgramLog_UI");
                    _Window_UI.ShowDialog();
                    break;

                case "ProgramLog_BLL":
                    IXVOTRA.UI.Views.DebugLogWindow _Window_BLL = new IXVOTRA.UI.Views.DebugLogWindow();
                    (_Window_BLL._ViewModel as ViewModels.DebugLogViewModel).Title = Configuration.LanguageHelper.LanguageResource["LAN_ProgramLog_BLL"];
                    (_Window_BLL._ViewModel as ViewModels.DebugLogViewModel).SetProgramLogType("ProgramLog_BLL");
                    _Window_BLL.ShowDialog();
                    break;

                case "ProgramLog_Remote":
                    IXVOTRA.UI.Views.DebugLogWindow _Window_Remote = new IXVOTRA.UI.Views.DebugLogWindow();
                    (_Window_Remote._ViewModel as ViewModels.DebugLogViewModel).Title = Configuration.LanguageHelper.LanguageResource["LAN_ProgramLog_Remote"];
                    (_Window_Remote._ViewModel as ViewModels.DebugLogViewModel).SetProgramLogType("ProgramLog_Remote");
                    _Window_Remote.ShowDialog();
                    break;

                case "InstructLog_Remote":
                    // Reached from the Remote Instruct Logs item in the Maintainer lists.
                    IXVOTRA.UI.Views.InstructLogWindow _InstructLogWindow = new IXVOTRA.UI.Views.InstructLogWindow();
                    _InstructLogWindow.ShowDialog();
                    break;

                case "IconPreview":
                    IXVOTRA.UI.Views.IconPreviewWindow _IconPreviewWindow = new IXVOTRA.UI.Views.IconPreviewWindow();
                    _IconPreviewWindow.ShowDialog();
                    break;

                case "ReturnToTheSystemDesktop":
                    {
                        var sys_res = Configuration.LanguageHelper.LanguageResource;
                        Framework.QuestionDialog questionDialog = new Framework.QuestionDialog(sys_res["LAN_ExitToDesktop"].ToString(), sys_res["LAN_ExitToDesktopTip"].ToString());
                        // ShowDialog returns a nullable bool, so both false and null leave through
                        // the return. In that case nothing is started or killed.
                        if (questionDialog.ShowDialog() != true)
                            return;
                        // Explorer is started before any process is killed. The kills below match
                        // by substring and pass over this process, which exits through the exit
                        // notice (its ApplicationExitWatcher calls Environment.Exit).
                        System.Diagnostics.Process.Start("explorer.exe", @"C:\");
                        // The kills run in sequence, and each one waits for its processes to exit
                        // before the next name is searched.
                        KillProcess("IXVOTRA.Remote");
                        KillProcess("IXVOTRA.BLL");
                        // "IXVOTRA" is a substring of every other name passed here. This call
                        // therefore matches any process whose name contains it, including those
                        // targeted by the calls just before and after it.
                        KillProcess("IXVOTRA");
                        KillProcess("IXVOTRA.UI");
                        // Called last, after the other matching processes have been stopped and
                        // waited for.
                        Obdalio.OS.ApplicationExitWatcher.NotifyAppExit("IXVOTRA.UI");
                    }
                    break;

                case "TouchTest":
                    IXVOTRA.UI.Views.TouchTestWindow _TouchTestWindow = new IXVOTRA.UI.Views.TouchTestWindow();
                    _TouchTestWindow.ShowDialog();
                    break;

                case "ForwardTool":
                    // Starts the external forward tool; a failure to start is logged inside
                    // OpenForwardTool.
                    OpenForwardTool();
                    break;
                case "SpecialUpgrade":
                    // Opened for the special-upgrade item, which the Maintainer and Developer
                    // lists include.
                    IXVOTRA.UI.Views.SpecialUpgradeFileWindow _SpecialUpgradeFileWindow = new IXVOTRA.UI.Views.SpecialUpgradeFileWindow();
                    _SpecialUpgradeFileWindow.ShowDialog();
                    break;
                case "RunningDataInfo":
                    IXVOTRA.UI.Views.RunningDataInfoWindow _RunningDataInfoWindow = new IXVOTRA.UI.Views.RunningDataInfoWindow();
                    _RunningDataInfoWindow.ShowDialog();
                    break;
                // ControledPressureTest is listed only for Developer on a liquid controller, while
                // ScrollViewerTest is listed for Developer in both branches.
                case "ControledPressureTest":
                    IXVOTRA.UI.Views.ControledPressureTestWindow _ControledPressureTestWindow = new Views.ControledPressureTestWindow();
                    _ControledPressureTestWindow.ShowDialog();
                    break;
                case "ScrollViewerTest":
                    IXVOTRA.UI.Views.Settings.SystemService.Maintenance.DiagnoseTest.ScrollViewerTestWindow _ScrollViewerTestWindow = new Views.Settings.SystemService.Maintenance.DiagnoseTest.ScrollViewerTestWindow();
                    _ScrollViewerTestWindow.ShowDialog();
                    break;
                case "ExportLogFiles":
                    // ExportLogFiles is async void, so Click returns as soon as its first await
                    // begins, and the export goes on while the UI thread stays free.
                    ExportLogFiles();
                    break;
            }
        }

        #endregion 点击事件

        #region 上下滑动相关

        /// <summary>
        /// With PageNumber at 1 it jumps to PageCount, and above 1 it steps back by one. With zero
        /// pages PageNumber is 0, neither branch runs, and nothing changes.
        /// </summary>
        private void SlideFlipUp()
        {
            if (this.PagingConfig.PageNumber == 1)
            {
                this.PagingConfig.PageNumber = this.PagingConfig.PageCount;
                this.RefreshShowDataList();
            }
            else if (this.PagingConfig.PageNumber > 1)
            {
                this.PagingConfig.PageNumber -= 1;
                this.RefreshShowDataList();
            }
        }

        /// <summary>
        /// At the last page it wraps to 1, and below it, it steps forward by one. With zero pages,
        /// PageNumber 0 equals PageCount 0, so it is set to 1; the refresh still shows nothing
        /// because AllDatas is empty.
        /// </summary>
        private void SlideFlipDown()
        {
            if (this.PagingConfig.PageNumber == this.PagingConfig.PageCount)
            {
                this.PagingConfig.PageNumber = 1;
                this.RefreshShowDataList();
            }
            else if (this.PagingConfig.PageNumber < this.PagingConfig.PageCount)
            {
                this.PagingConfig.PageNumber += 1;
                this.RefreshShowDataList();
            }
        }

        #endregion 上下滑动相关

        #region 刷新数据

        /// <summary>
        /// Copies the items of the current page into a new ShowDatas collection. The range is
        /// half-open, [startIndex, endIndex).
        /// </summary>
        private void RefreshShowDataList()
        {
            System.Collections.Generic.List<ShowSetting> _ShowSettings = new System.Collections.Generic.List<ShowSetting>();
            // Worked example at 6 items per page, on page 3 of 17 items: startIndex is 12 and
            // endIndex is 18, so indices 12 to 16 are copied and the last page holds five items.
            int startIndex = ((this.PagingConfig.PageNumber - 1) * this.PagingConfig.ItemsCountPerPage);
            int endIndex = (this.PagingConfig.PageNumber * this.PagingConfig.ItemsCountPerPage);
            // Scanning the whole list instead of indexing from startIndex keeps an endIndex past
            // the end, or a negative startIndex, from going out of range.
            for (int i = 0; i < this.AllDatas.Count; i++)
            {
                if (startIndex <= i && i < endIndex)
                {
                    _ShowSettings.Add(this.AllDatas[i]);
                }
            }
            // A new collection replaces the old one instead of being cleared and refilled.
            this.ShowDatas = new ObservableCollection<ShowSetting>(_ShowSettings);
        }

        private void RefreshData(System.Collections.Generic.List<ShowSetting> showSettings)
        {
            // Copies the given list, so later changes to the caller's list do not reach AllDatas.
            this.AllDatas = new ObservableCollection<ShowSetting>(showSettings);
            // Ceiling of item count over page size, computed in double. For example, 10 items at 6
            // per page give 10/6, about 1.67, which rounds up to 2 pages; 12 items give exactly 2;
            // 0 items give 0.
            this.PagingConfig.PageCount = (int)System.Math.Ceiling((double)this.AllDatas.Count / (double)this.PagingConfig.ItemsCountPerPage);
            // This keeps PageNumber valid when the list shrinks. With 0 pages, PageNumber becomes
            // 0, startIndex becomes -6 and endIndex becomes 0, so nothing is shown.
            if (this.PagingConfig.PageNumber > this.PagingConfig.PageCount)
            {
                this.PagingConfig.PageNumber = this.PagingConfig.PageCount;
            }
            this.RefreshShowDataList();
        }

        #endregion 刷新数据

        #region 诊断

        /// <summary>
        /// 打开诊断启动页面
        /// </summary>
        /// <param name="param">
        /// 执行诊断的模块
        /// </param>
        private void OpenDiagnoseTest(string param)
        {
            // Shown modally, with the module name passed straight to the window constructor.
            IXVOTRA.UI.Views.DiagnoseStartWindow _DiagnoseStartWindow = new IXVOTRA.UI.Views.DiagnoseStartWindow(param);
            _DiagnoseStartWindow.ShowDialog();
        }

        #endregion 诊断

        #region 补充

        /// <summary>
        /// 结束名称中包含指定字符串的所有进程
        /// </summary>
        /// <param name="strProcessesByName"></param>
        private void KillProcess(string strProcessesByName)
        {
            // Takes one snapshot of the running processes, so a process started during the loop is
            // not seen.
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
            // The current process is excluded by comparing Ids, so a name that matches this
            // program itself, such as IXVOTRA.UI, never ends the caller.
            foreach (System.Diagnostics.Process process in processes)
            {
                // Both sides are upper-cased, so "ixvotra" and "IXVOTRA" match the same
                // processes. Contains makes this a substring match, not an exact name match.
                if (process.Id != System.Diagnostics.Process.GetCurrentProcess().Id && process.ProcessName.ToUpper().Contains(strProcessesByName.ToUpper()))
                {
                    // Kill throws when the process has already exited or cannot be ended, for
                    // example for lack of rights; the error is logged and the loop moves on to the
                    // next process. WaitForExit blocks the calling UI thread until the process is
                    // gone.
                    try
                    {
                        process.Kill();
                        process.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        Obdalio.Log.LogHelper.Error(ex);
                    }
                }
            }
        }

        #endregion 补充

        #region 正向工装
        /// <summary>
        /// Starts the forward tool executable from ForwardToolPath, maximized and with the argument
        /// Topmost=true, and returns without waiting for it.
        /// </summary>
        private void OpenForwardTool()
        {
            var filePath = System.IO.Path.Combine(IXVOTRA.Common.ConfigDefine.ForwardToolPath, "IXVOTRA.Tools.Transmission.exe");
            var arguments = "Topmost=true";
            var startInfo = new System.Diagnostics.ProcessStartInfo(filePath);
            startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Maximized;
            // The working directory is the tool's own folder, so relative paths the tool opens
            // resolve there and not against this program's current directory.
            startInfo.WorkingDirectory = IXVOTRA.Common.ConfigDefine.ForwardToolPath;
            startInfo.Arguments = arguments;
            // A start failure, such as a missing executable, is logged and not thrown out of
            // Click.
            try
            {
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                Obdalio.Log.LogHelper.Error(ex);
            }
        }

        #endregion 正向工装

        #region 导出日志


        /// <summary>
        /// 导出日志文件到U盘中
        /// </summary>
        private async void ExportLogFiles()
        {
            // Exports the log folder to the removable drive as a zip file. It first checks that
            // the drive is online and builds a file name from the product model, serial number and
            // current time. A worker task then copies the logs into a folder of that name on the
            // drive, zips the folder to name.zip beside it, and deletes the folder. An exception
            // from any step, including one raised inside the task, reaches the catch through the
            // await.
            var sys_res = Configuration.LanguageHelper.LanguageResource;
            // With no drive online only an information dialog is shown; no files are touched and
            // IsLoadingWait is left unchanged.
            if (Framework.SystemStatusManager.Instance.UDiskIsOnline == false)
            {
                Framework.InformationDialog _InformationDialog = new Framework.InformationDialog(sys_res["LAN_Tip"], sys_res["LAN_CopyUDiskIsOfflineTip"], false);
                _InformationDialog.ShowDialog();
                return;
            }

            string uDiskPath = Framework.SystemStatusManager.Instance.UDiskDrive;
            // Product info and the file name are worked out on the UI thread before the try block
            // and the worker task.
            var productInfo = IXVOTRA.NngClient.API.SystemAPI.GetProductInfo();
            string productModel = productInfo.Host.Model;
            string productSN = productInfo.Host.SN;
            // Example: model A/B and serial 123 at 14:07:09 on 5 March give
            // A/B_123_03_05_14_07_09, and GetValidFileName strips the slash to give
            // AB_123_03_05_14_07_09.
            string productName = GetValidFileName(productModel + "_" + productSN + DateTime.Now.ToString("_MM_dd_HH_mm_ss"));
            // zipPath is a folder path on the drive; the zip file is the same path with .zip
            // appended.
            string zipPath = System.IO.Path.Combine(uDiskPath, productName);

            try
            {
                // Set on the UI thread before the work moves to the worker task.
                IsLoadingWait = true;
                await System.Threading.Tasks.Task.Run(() =>
                {
                    // The relative path is resolved against the process's current directory when
                    // the copy runs, not against the executable's folder.
                    string logPath = System.IO.Path.Combine("..\\..\\..\\", "Logs");
                    //运行日志
                    IXVOTRA.Common.FileSysHelper.CopyDirectory(logPath, zipPath, true, true);

                    //压缩文件
                    string zipFullPath = zipPath + ".zip";
                    IXVOTRA.Common.ZipHelper.ZipFileDirectory(zipPath, zipFullPath);
                    // The copied folder is removed once the zip exists, so only the .zip remains
                    // on the drive. If zipping throws, this line is skipped and the folder stays.
                    IXVOTRA.Common.FileSysHelper.DirectoryDelete(zipPath);

                    IsLoadingWait = false;

                    // The dialog is created through the dispatcher because WPF windows must be
                    // created on the UI thread. Invoke blocks the worker until the dialog closes,
                    // so the await completes only after that.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        Framework.InformationDialog _InformationDialog = new Framework.InformationDialog(sys_res["LAN_Tip"], base.CombineMultiLanguage(new System.Collections.Generic.List<string>
                        {
                            sys_res["LAN_Export"],
                            sys_res["LAN_Successful"]
                        }), true);
                        _InformationDialog.ShowDialog();
                    });
                });

            }
            catch (Exception ex)
            {
                // Reached for failures in any step of the worker task and in the success dialog,
                // since Dispatcher.Invoke passes exceptions back to the worker. After the await
                // the continuation runs on the UI thread, so this dialog is shown directly.
                Obdalio.Log.LogHelper.Error(ex);
                IsLoadingWait = false;

                Framework.InformationDialog _InformationDialog = new Framework.InformationDialog(sys_res["LAN_Tip"], base.CombineMultiLanguage(new System.Collections.Generic.List<string>
                {
                    sys_res["LAN_Export"],
                    sys_res["LAN_Failed"]
                }), false);
                _InformationDialog.ShowDialog();
            }
        }



        /// <summary>
        /// Removes every character the platform forbids in file names, with one Replace pass per
        /// forbidden character; all other characters stay in place. An empty string returns empty,
        /// and so does a name made only of invalid characters.
        /// </summary>
        public string GetValidFileName(string str)
        {
            char[] invalidChar = System.IO.Path.GetInvalidFileNameChars();
            foreach (char c in invalidChar)
            {
                str = str.Replace(c.ToString(), string.Empty);
            }
            return str;
        }

        #endregion

    }
}
