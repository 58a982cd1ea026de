/*
 * Drives a page where the user picks which statistics, real-time, external-module and
 * electrical-measurement readings are shown, using live data frames pushed by ControllerAPI. The
 * constructor subscribes ReceiveLiveData to LiveDataReceived, and each frame is handled on the UI
 * dispatcher. The first frame builds the bound items through GetExtendInfo; later frames update
 * those same items in place through UpdateStatisticsInfo and UpdateRealTimeInfo, matched by Type.
 * SelectItem caps how many readings can be checked at once. Leaving through GoBack or GoHomepage
 * calls SaveInfo, which sends the checked types to the controller and is the only place the
 * live-data handler is removed.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Obdalio.Core;
using Obdalio.Core.Switch;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 选择扩展信息ViewModel
    /// </summary>
    public class SelectExtendInfoViewModel : WindowViewModelMainBase
    {
        #region 属性

        /// <summary>
        /// Most recent frame, stored before any item is built because GetExtendInfo reads
        /// HasElecPressureRugulator from it for the S1 entry.
        /// </summary>
        private LiveData _NngLiveData;

        /// <summary>
        /// 统计信息列表
        /// </summary>
        public ObservableCollection<ExtendInfo> StatisticsInfoList { get => _StatisticsInfoList; set => SetProperty(ref _StatisticsInfoList, value); }

        /// <summary>
        /// Filled once from the first frame that carries statistics, then only updated in place;
        /// items are never added or removed afterwards.
        /// </summary>
        private ObservableCollection<ExtendInfo> _StatisticsInfoList = new ObservableCollection<ExtendInfo>();

        /// <summary>
        /// 实时信息列表
        /// </summary>
        public ObservableCollection<ExtendInfo> RunningInfoList { get => _RunningInfoList; set => SetProperty(ref _RunningInfoList, value); }

        /// <summary>
        /// In gas mode the Ext entry is kept out of this list and shown through ExtModuleInfo
        /// instead, while in liquid-control mode every real-time entry goes here.
        /// </summary>
        private ObservableCollection<ExtendInfo> _RunningInfoList = new ObservableCollection<ExtendInfo>();

        /// <summary>
        /// 是否显示扩展模块信息
        /// </summary>
        public bool IsShowExtModuleInfo { get => _IsShowExtModuleInfo; set => SetProperty(ref _IsShowExtModuleInfo, value); }

        /// <summary>
        /// Changed only by frames that carry real-time info; a frame without it leaves the panel as
        /// it was.
        /// </summary>
        private bool _IsShowExtModuleInfo = false;

        /// <summary>
        /// 扩展模块信息
        /// </summary>
        public ExtendInfo ExtModuleInfo { get => _ExtModuleInfo; set => SetProperty(ref _ExtModuleInfo, value); }

        /// <summary>
        /// Replaced by a new object on the first real-time frame, then mutated in place (value and
        /// colour only) on later frames; its IsChecked feeds both the cap in SelectItem and the
        /// list sent by SaveInfo.
        /// </summary>
        private ExtendInfo _ExtModuleInfo = new ExtendInfo();

        /// <summary>
        /// 是否启用扩展模块归零
        /// </summary>
        public bool ExtZeroEnabled { get => _ExtZeroEnabled; set => SetProperty(ref _ExtZeroEnabled, value); }

        /// <summary>
        /// Recomputed on every frame as false when the pressure type is absolute; ExtZero checks it
        /// because the command itself has no CanExecute.
        /// </summary>
        private bool _ExtZeroEnabled = true;

        /// <summary>
        /// 当前电测模块信息
        /// </summary>
        public ExtendInfo CurrElectricalModuleInfo { get => _CurrElectricalModuleInfo; set => SetProperty(ref _CurrElectricalModuleInfo, value); }

        /// <summary>
        /// Reused across frames; its ElectricalItemList is filled only once, so the measurement
        /// items from the first electrical frame stay in place.
        /// </summary>
        private ExtendInfo _CurrElectricalModuleInfo = new ExtendInfo();

        /// <summary>
        /// 是否显示电测模块
        /// </summary>
        public bool IsShowElectricalModuleInfo { get => _IsShowElectricalModuleInfo; set => SetProperty(ref _IsShowElectricalModuleInfo, value); }

        private bool _IsShowElectricalModuleInfo = false;
        #endregion 属性

        #region 命令
        /// <summary>
        /// 项点击命令
        /// </summary>
        public IRelayCommand SelectItemCommand { get; set; }

        /// <summary>
        /// 重置命令
        /// </summary>
        public IRelayCommand ResetExtendInfoCommand { get; set; }

        /// <summary>
        /// 清空命令
        /// </summary>
        public IRelayCommand CleanupCommand { get; set; }

        /// <summary>
        /// 扩展模块归零命令
        /// </summary>
        public IRelayCommand ExtZeroCommand { get; set; }

        /// <summary>
        /// 检漏命令
        /// </summary>
        public IRelayCommand DetectionCommand { get; set; }

        /// <summary>
        /// 电测模块选择命令
        /// </summary>
        public IRelayCommand SelectElectricalModuleCommand { get; set; }

        /// <summary>
        /// 电测模块归零命令
        /// </summary>
        public IRelayCommand ElectricalZeroCommand { get; set; }

        /// <summary>
        /// 电测模块参数设置命令
        /// </summary>
        public IRelayCommand ElectricalSetParamterCommand { get; set; }
        #endregion 命令

        #region 构造函数
        /// <summary>
        /// 选择扩展信息构造方法
        /// </summary>
        public SelectExtendInfoViewModel()
        {
            SelectItemCommand = new RelayCommand<ExtendInfo>(SelectItem);

            ResetExtendInfoCommand = new RelayCommand(ResetExtendInfo);

            CleanupCommand = new RelayCommand(Cleanup);

            ExtZeroCommand = new RelayCommand(ExtZero);

            DetectionCommand = new RelayCommand(Detection);

            SelectElectricalModuleCommand = new RelayCommand<ElectricalItem>(SelectElectricalModule);

            ElectricalZeroCommand = new RelayCommand(ElectricalZero);

            ElectricalSetParamterCommand = new RelayCommand(ElectricalSetParamter);

            // Matched by the removal in SaveInfo, which GoBack and GoHomepage call; until then
            // every live frame reaches this instance.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }
        #endregion

        #region 方法

        /// <summary>
        /// 接收实时数据
        /// </summary>
        private void ReceiveLiveData(LiveData liveData)
        {
            // Invoke runs the handler synchronously on the UI thread, where the bound collections
            // and properties have to be changed; the raising thread waits until it finishes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ExtZeroEnabled = liveData.PType != PressureType.Absolute;

                // Must be assigned before the GetExtendInfo calls below, which read it for the S1
                // entry.
                _NngLiveData = liveData;

                // An empty list marks the first usable frame: items are created once and only
                // their values change later. A frame without statistics leaves the list empty, so
                // the next frame tries again.
                if (StatisticsInfoList.Count == 0)
                {
                    if (liveData.StatisticsInfo != null)
                    {
                        for (int i = 0; i < liveData.StatisticsInfo.Count; i++)
                        {
                            StatisticsInfoList.Add(GetExtendInfo(liveData.StatisticsInfo[i]));
                        }
                    }
                }
                else if (liveData.StatisticsInfo != null)
                {
                    UpdateStatisticsInfo(liveData.StatisticsInfo);
                }

                if (RunningInfoList.Count == 0)
                {
                    if (liveData.RealTimeInfo != null)
                    {
                        // In gas mode the Ext entry is split out to ExtModuleInfo; the else branch
                        // for liquid-control mode puts every entry, Ext included, into
                        // RunningInfoList.
                        if (!ControllerAPI.IsLiquidControl)
                        {
                            NngClient.Model.ExtendInfo temp = liveData.RealTimeInfo.FirstOrDefault(o => o.Type == ExtendInfoType.Ext);
                            if(temp!=null)
                            {
                                IsShowExtModuleInfo = true;
                                ExtModuleInfo = GetExtendInfo(temp);
                            }
                            else
                            {
                                IsShowExtModuleInfo = false;
                            }

                            for (int i = 0; i < liveData.RealTimeInfo.Count; i++)
                            {
                                if (liveData.RealTimeInfo[i].Type != ExtendInfoType.Ext)
                                {
                                    // The frame's switch category is passed so a Switch entry gets
                                    // its NPN, PNP or mechanical label.
                                    RunningInfoList.Add(GetExtendInfo(liveData.RealTimeInfo[i], liveData.PressureSwitchCategory));
                                }
                            }
                        }
                        else
                        {
                            // Liquid-control mode never shows the separate Ext panel.
                            IsShowExtModuleInfo = false;
                            for (int i = 0; i < liveData.RealTimeInfo.Count; i++)
                            {
                                RunningInfoList.Add(GetExtendInfo(liveData.RealTimeInfo[i], liveData.PressureSwitchCategory));
                            }
                        }
                    }
                }
                else if (liveData.RealTimeInfo != null)
                {
                    // Matching is by Type within RunningInfoList, so in gas mode the Ext entry
                    // finds no item there and is refreshed separately below.
                    UpdateRealTimeInfo(liveData.RealTimeInfo, liveData.PressureSwitchCategory);

                    NngClient.Model.ExtendInfo tempNngExtendInfo = liveData.RealTimeInfo.FirstOrDefault(o => o.Type == ExtendInfoType.Ext);
                    // The panel stays visible only while the frame carries an Ext entry and the
                    // controller is not in liquid mode; it hides as soon as either condition
                    // fails.
                    if (tempNngExtendInfo != null && !ControllerAPI.IsLiquidControl)
                    {
                        IsShowExtModuleInfo = true;
                        ExtModuleInfo.Value = tempNngExtendInfo.ValueText;
                        // Same colour rule as GetExtendInfo: red on alarm, otherwise light text on
                        // the dark theme and dark text on the light one.
                        if (UserConfig.Instance.Theme == ThemeType.Dark)
                        {
                            ExtModuleInfo.ValueColor = tempNngExtendInfo.IsAlarm ? "#FF0000" : "#F7F7F7";
                        }
                        else
                        {
                            ExtModuleInfo.ValueColor = tempNngExtendInfo.IsAlarm ? "#FF0000" : "#333333";
                        }
                    }
                    else
                    {
                        IsShowExtModuleInfo = false;
                    }
                }

                // Only the first electrical entry is used; a null or empty list hides the
                // electrical panel.
                if (liveData.ElectricalInfo != null && liveData.ElectricalInfo.Count > 0)
                {
                    IsShowElectricalModuleInfo = true;
                    NngClient.Model.ExtendInfo electricalInfo = liveData.ElectricalInfo[0];

                    CurrElectricalModuleInfo.Type = ExtendInfoType.ExtelectricalUsbDevice;
                    CurrElectricalModuleInfo.Value = electricalInfo.ValueText;
                    CurrElectricalModuleInfo.Unit = electricalInfo.UnitText;
                    CurrElectricalModuleInfo.IsDefultChecked = electricalInfo.IsDefultChecked;
                    // The item list and IsChecked are taken only while the list is still empty, so
                    // later frames overwrite neither the measurement items nor the user's check
                    // state.
                    if (CurrElectricalModuleInfo.ElectricalItemList.Count == 0)
                    {
                        CurrElectricalModuleInfo.IsChecked = electricalInfo.IsChecked;

                        foreach (NngClient.Model.ExectricalItem item in electricalInfo.ExectricalItems)
                        {
                            CurrElectricalModuleInfo.ElectricalItemList.Add(new ElectricalItem()
                            {
                                Category = item.Category,
                                Title = item.Title,
                                RangeText = item.RangeText
                            });
                        }
                    }

                    // Refreshed on every frame, so a category chosen through
                    // SelectElectricalModule shows here only once the controller reports it back.
                    CurrElectricalModuleInfo.CurrentCategory = electricalInfo.CurrentCategory;
                    CurrElectricalModuleInfo.FullName = electricalInfo.CurrentRangeText;
                    CurrElectricalModuleInfo.ElectricalUsbDeviceID = electricalInfo.ElectricalUsbDeviceID;
                }
                else
                {
                    IsShowElectricalModuleInfo = false;
                }
            });
        }

        /// <summary>
        /// 获取扩展信息
        /// </summary>
        /// <param name="nngExtendInfo"></param>
        /// <param name="switchCategory"></param>
        /// <returns></returns>
        private ExtendInfo GetExtendInfo(NngClient.Model.ExtendInfo nngExtendInfo, SwitchCategory switchCategory = SwitchCategory.Null)
        {
            // Builds a new view item from one controller entry, with a short name and a full name
            // made of the short name plus the localized label in parentheses; for example,
            // MaxValue gives Name "Max" and FullName "Max (" + the LAN_RunningInfo_Max text + ")".
            ExtendInfo extendInfo = new ExtendInfo();
            extendInfo.Type = nngExtendInfo.Type;

            string name = string.Empty;
            string fullName = string.Empty;

            LanguageResource lg = LanguageHelper.LanguageResource;

            // A type with no case here keeps an empty Name and FullName; ShowType is set only for
            // S1 and Switch, and every other type keeps the ExtendInfo default.
            switch (nngExtendInfo.Type)
            {
                case ExtendInfoType.MaxValue://最大值
                    name = "Max";
                    fullName = name + " (" + lg["LAN_RunningInfo_Max"] + ")";
                    break;
                case ExtendInfoType.MinValue://最小值

                    name = "Min";
                    fullName = name + " (" + lg["LAN_RunningInfo_Min"] + ")";
                    break;
                case ExtendInfoType.Average://平均值
                    name = "Avg";
                    fullName = name + " (" + lg["LAN_RunningInfo_Avg"] + ")";
                    break;
                case ExtendInfoType.ChangeRate://速率
                    name = "Rate";
                    fullName = name + " (" + lg["LAN_RunningInfo_Rate"] + ")";
                    break;
                case ExtendInfoType.PeakToPeak://峰峰值
                    name = "P-P";
                    fullName = name + " (" + lg["LAN_RunningInfo_PP"] + ")";
                    break;
                case ExtendInfoType.Ac://波动值
                    name = "Ac";
                    fullName = name + " (" + lg["LAN_RunningInfo_Ac"] + ")";
                    break;
                case ExtendInfoType.Int://积分
                    name = "I";
                    fullName = name + " (" + lg["LAN_RunningInfo_Int"] + ")";
                    break;
                case ExtendInfoType.S1://气源值
                    name = "Supply";
                    fullName = name + " (" + lg["LAN_RunningInfo_S1"] + ")";
                    // Reads the stored frame, so _NngLiveData must be assigned before this call;
                    // the WithTimeDelay variant is chosen when the frame reports an electronic
                    // pressure regulator.
                    extendInfo.ShowType = _NngLiveData.HasElecPressureRugulator ? ExtendInfoShowType.ExtS1_WithTimeDelay : ExtendInfoShowType.ExtS1;
                    break;

                case ExtendInfoType.S2:
                    name = "Vacuum";
                    fullName = name + " (" + lg["LAN_RunningInfo_S2"] + ")";
                    break;
                case ExtendInfoType.Pin:
                    name = "Pin";
                    fullName = name + " (" + lg["LAN_RunningInfo_Pin"] + ")";
                    break;
                case ExtendInfoType.Pctl:
                    name = "Pctl";
                    fullName = name + " (" + lg["LAN_RunningInfo_Pctl"] + ")";
                    break;
                case ExtendInfoType.IPMH://通道     
                    name = "H";
                    fullName = name + " (" + lg["LAN_RunningInfo_IPMH"] + ")";
                    break;
                case ExtendInfoType.IPML:
                    name = "L";
                    fullName = name + " (" + lg["LAN_RunningInfo_IPML"] + ")";
                    break;
                case ExtendInfoType.PistonPosition:
                    name = "Piston";
                    fullName = name + " (" + lg["LAN_RunningInfo_Piston"] + ")";
                    break;
                case ExtendInfoType.Ext:
                    name = "E";
                    fullName = name + " (" + lg["LAN_RunningInfo_Ext"] + ")";
                    break;
                case ExtendInfoType.Baro:
                    name = "Baro";
                    fullName = name + " (" + lg["LAN_RunningInfo_Baro"] + ")";
                    break;
                case ExtendInfoType.Switch:
                    name = "Switch";
                    // NPN and PNP get electronic-switch labels; any other category, including the
                    // Null default, is labelled mechanical.
                    string categoryName = switchCategory switch
                    {
                        SwitchCategory.NPN => lg["LAN_ElectronicSwitchNPN"],
                        SwitchCategory.PNP => lg["LAN_ElectronicSwitchPNP"],
                        _ => lg["LAN_MechanicalSwitch"],
                    };
                    fullName = name + " (" + categoryName + ")";
                    extendInfo.ShowType = ExtendInfoShowType.Switch;
                    break;
            }

            extendInfo.Name = name;
            extendInfo.FullName = fullName;
            extendInfo.Value = nngExtendInfo.ValueText;
            extendInfo.Unit = nngExtendInfo.UnitText;
            extendInfo.IsChecked = nngExtendInfo.IsChecked;
            extendInfo.IsOpen = nngExtendInfo.IsOn;
            extendInfo.SwitchOpenValue = nngExtendInfo.SwitchOpenValueText;
            extendInfo.SwitchCloseValue = nngExtendInfo.SwitchCloseValueText;
            extendInfo.SourceState = nngExtendInfo.PressureSourceState;

            // Alarm values are always red; otherwise the colour follows the theme configured at
            // the moment the item is built.
            if (UserConfig.Instance.Theme == ThemeType.Dark)
            {
                extendInfo.ValueColor = nngExtendInfo.IsAlarm ? "#FF0000" : "#F7F7F7";
            }
            else
            {
                extendInfo.ValueColor = nngExtendInfo.IsAlarm ? "#FF0000" : "#333333";
            }

            return extendInfo;
        }

        /// <summary>
        /// 更新统计信息
        /// </summary>
        /// <param name="nngExtendInfoList"></param>
        private void UpdateStatisticsInfo(List<NngClient.Model.ExtendInfo> nngExtendInfoList)
        {
            // Only value and colour are refreshed. An entry whose Type has no item in the list is
            // ignored, so a type that first appears after the list was built is never added.
            foreach (NngClient.Model.ExtendInfo nngExtendInfo in nngExtendInfoList)
            {
                ExtendInfo tempExtendInfo = StatisticsInfoList.FirstOrDefault(o => o.Type == nngExtendInfo.Type);
                if (tempExtendInfo != null)
                {
                    tempExtendInfo.Value = nngExtendInfo.ValueText;

                    if (UserConfig.Instance.Theme == ThemeType.Dark)
                    {
                        tempExtendInfo.ValueColor = nngExtendInfo.IsAlarm ? "#FF0000" : "#F7F7F7";
                    }
                    else
                    {
                        tempExtendInfo.ValueColor = nngExtendInfo.IsAlarm ? "#FF0000" : "#333333";
                    }
                }
            }
        }

        /// <summary>
        /// 更新实时信息
        /// </summary>
        /// <param name="nngExtendInfoList"></param>
        private void UpdateRealTimeInfo(List<NngClient.Model.ExtendInfo> nngExtendInfoList, SwitchCategory switchCategory)
        {
            // Refreshes the value and pressure-source state of each item found by Type; unmatched
            // entries are skipped rather than added.
            foreach (NngClient.Model.ExtendInfo nngExtendInfo in nngExtendInfoList)
            {
                ExtendInfo tempExtendInfo = RunningInfoList.FirstOrDefault(o => o.Type == nngExtendInfo.Type);
                if (tempExtendInfo != null)
                {
                    tempExtendInfo.Value = nngExtendInfo.ValueText;
                    tempExtendInfo.SourceState = nngExtendInfo.PressureSourceState;

                    // Switch items also take their open state and open/close thresholds, and their
                    // FullName is rebuilt from this frame's category, so a category change
                    // relabels the existing item.
                    if (nngExtendInfo.Type == ExtendInfoType.Switch)
                    {
                        tempExtendInfo.IsOpen = nngExtendInfo.IsOn;
                        tempExtendInfo.SwitchOpenValue = nngExtendInfo.SwitchOpenValueText;
                        tempExtendInfo.SwitchCloseValue = nngExtendInfo.SwitchCloseValueText;

                        LanguageResource lg = LanguageHelper.LanguageResource;
                        string name = switchCategory switch
                        {
                            SwitchCategory.NPN => lg["LAN_ElectronicSwitchNPN"],
                            SwitchCategory.PNP => lg["LAN_ElectronicSwitchPNP"],
                            _ => lg["LAN_MechanicalSwitch"],
                        };
                        tempExtendInfo.FullName = "Switch (" + name + ")";
                    }

                    if (UserConfig.Instance.Theme == ThemeType.Dark)
                    {
                        tempExtendInfo.ValueColor = nngExtendInfo.IsAlarm ? "#FF0000" : "#F7F7F7";
                    }
                    else
                    {
                        tempExtendInfo.ValueColor = nngExtendInfo.IsAlarm ? "#FF0000" : "#333333";
                    }
                }
            }
        }

        /// <summary>
        /// 保存信息
        /// </summary>
        private void SaveInfo()
        {
            // Collects the enum names of the checked readings in a fixed order: statistics,
            // real-time, Ext, then the electrical module.
            List<string> itemList = new List<string>();

            foreach (ExtendInfo item in StatisticsInfoList)
            {
                if (item.IsChecked) itemList.Add(item.Type.ToString());
            }

            foreach (ExtendInfo item in RunningInfoList)
            {
                if (item.IsChecked) itemList.Add(item.Type.ToString());
            }

            // Ext and the electrical module live outside the two lists, so their check states are
            // added separately.
            if (ExtModuleInfo.IsChecked) itemList.Add(ExtendInfoType.Ext.ToString());

            if (CurrElectricalModuleInfo.IsChecked) itemList.Add(ExtendInfoType.ExtelectricalUsbDevice.ToString());

            if (StatisticsInfoList?.Count > 0 && RunningInfoList?.Count > 0)
            {
                // Note: ItemSource count is 0 -> close window, This will cause the update failure of GC
                ControllerAPI.SetOperationInfo(itemList);
            }

            // Runs whether or not the list was sent, so once the page is left no further frames
            // update this instance.
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
        }

        /// <inheritdoc/>
        public override void GoBack()
        {
            // Saves first, so the checked list is sent and the handler removed before the close
            // request is raised.
            SaveInfo();
            RaiseCloseRequest(true);
        }

        /// <inheritdoc/>
        public override void GoHomepage()
        {
            // Same save-and-unsubscribe step as GoBack before navigation is handed to the base
            // class.
            SaveInfo();
            base.GoHomepage();
        }

        /// <summary>
        /// 选择项
        /// </summary>
        /// <param name="extendInfo"></param>
        private void SelectItem(ExtendInfo extendInfo)
        {
            // Unchecking is always allowed; checking is allowed only while the number already
            // checked stays under the cap.
            if (extendInfo.IsChecked)
            {
                extendInfo.IsChecked= false;
            }
            else
            {
                // The electrical module counts only when its panel is shown and it is checked.
                int electricalCount = IsShowElectricalModuleInfo ? CurrElectricalModuleInfo.IsChecked ? 1 : 0 : 0;
                // The cap is 4 checked readings, or 3 when Ext is checked, so Ext and the rest
                // together stay at 4. Example: with Ext checked and 2 statistics plus 1 real-time
                // item checked, 3 >= 3 and a further item is refused; with Ext unchecked, 3 < 4
                // and it is accepted.
                if (StatisticsInfoList.Where(x => x.IsChecked).Count()+ RunningInfoList.Where(x => x.IsChecked).Count()+ electricalCount>= (ExtModuleInfo.IsChecked ? 3 : 4))
                {
                    extendInfo.IsShowTip = true;
                    extendInfo.IsChecked = false;
                    extendInfo.IsShowTip = false;
                    return;
                }
                else
                {
                    extendInfo.IsShowTip = false;
                    extendInfo.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// 恢复扩展信息
        /// </summary>
        private void ResetExtendInfo()
        {
            // Returns unless the confirmation dialog yields true. A failed reset shows a message,
            // while success shows nothing here.
            LanguageResource lg = LanguageHelper.LanguageResource;
            QuestionDialog questionDialog = new QuestionDialog(lg["LAN_Tip"], lg["LAN_ResetStatisticsInfoTip"]);
            if (!questionDialog.ShowDialog().Value) return;

            bool result = ControllerAPI.SetOperationInfoReset();
            if (!result)
            {

                InformationDialog informationDialog = new InformationDialog(lg["LAN_Tip"], CombineMultiLanguage(new List<string>() { lg["LAN_Reset"], lg["LAN_Failed"] }), false);
                informationDialog.ShowDialog();
            }
        }

        /// <summary>
        /// 清除
        /// </summary>
        private void Cleanup()
        {
            // Unchecks every statistics and real-time item and the Ext module; the electrical
            // module's check state is left as it is.
            foreach (ExtendInfo extendInfo in StatisticsInfoList)
            {
                extendInfo.IsChecked = false;
            }

            foreach (ExtendInfo extendInfo in RunningInfoList)
            {
                extendInfo.IsChecked = false;
            }

            ExtModuleInfo.IsChecked = false;
        }

        /// <summary>
        /// 扩展模块归零
        /// </summary>
        private void ExtZero()
        {
            // ExtZeroEnabled is false while the live pressure type is absolute, so zeroing is
            // skipped then even if the view invokes the command.
            if (!ExtZeroEnabled) return;

            // Only failure is reported; a successful zero shows no dialog.
            bool result = ControllerAPI.SetGasExtPMZero();
            if (!result)
            {
                LanguageResource lg = LanguageHelper.LanguageResource;
                InformationDialog informationDialog = new InformationDialog(lg["LAN_ZeroClearing"], CombineMultiLanguage(new List<string>() { lg["LAN_ZeroClearing"], lg["LAN_Failed"] }), false);
                informationDialog.ShowDialog();
            }
        }

        /// <summary>
        /// 检漏
        /// </summary>
        private void Detection()
        {
            // Opens the supply detection window modally; this call returns only after that window
            // closes.
            SupplyDetectionWindow supplyDetectionWindow = new SupplyDetectionWindow();
            supplyDetectionWindow.ShowDialog();
        }
        /// <summary>
        /// 选择电测模块
        /// </summary>
        /// <param name="electricalItem"></param>
        private void SelectElectricalModule(ElectricalItem electricalItem)
        {
            // Sends the chosen category to the device named by the current ElectricalUsbDeviceID;
            // CurrentCategory is updated from later live frames, not by this method.
            ElectricalAPI.SetElectricalMeasurementItem(CurrElectricalModuleInfo.ElectricalUsbDeviceID, electricalItem.Category);
        }

        /// <summary>
        /// 电测模块归零
        /// </summary>
        private void ElectricalZero()
        {
            LanguageResource lg = LanguageHelper.LanguageResource;
            // Zeroes the category currently reported for the device, then always shows the
            // outcome, passing the result as the dialog's last argument.
            bool result = ElectricalAPI.SetElectricalZero(CurrElectricalModuleInfo.ElectricalUsbDeviceID, CurrElectricalModuleInfo.CurrentCategory);

            string resultStr = result ? lg["LAN_Successful"] : lg["LAN_Failed"];

            InformationDialog informationDialog = new InformationDialog(lg["LAN_Tip"], CombineMultiLanguage(new List<string>() { lg["LAN_ZeroClearing"], resultStr }), result);
            informationDialog.ShowDialog();
        }

        /// <summary>
        /// 电测模块参数设置命令
        /// </summary>
        private void ElectricalSetParamter()
        {
            // Opens the measurement settings window modally with the "Electrical" argument.
            MeasureSettingWindow measureSettingWindow = new MeasureSettingWindow("Electrical");
            measureSettingWindow.ShowDialog();
        }
        #endregion
    }
}
