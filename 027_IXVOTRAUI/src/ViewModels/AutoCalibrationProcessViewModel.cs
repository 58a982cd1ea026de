/*
 * Runs multipoint auto calibration on a background thread, one detected module after another. For
 * each module it fills the point grid from the edited point list, works out the height correction
 * offset, starts calibration on the module and reloads the reference module's data. Then, row by
 * row, it drives the controller to the point, waits for the stability flag, checks the module
 * reading against the reference and writes the point. The live data event runs alongside on its
 * own thread, updating LiveData.IsStabled, both modules' pressure text and the active row's
 * reading, all of which the worker reads. A failed row pauses the worker on a ManualResetEvent
 * until ContinueAutoCal; finishing every row of the last module opens the save window, while
 * cancelling aborts the module and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using IXVOTRA.NngClient;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using Obdalio.Business.Config;
using Obdalio.Core;
using Obdalio.Log;
using System.Collections.ObjectModel;
using Framework;
using System.Windows.Threading;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 自动标定视图模型
    /// </summary>
    public class AutoCalibrationProcessViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Checked by the worker before each module and in each row loop. CancelAutoCalibration
        /// sets it and nothing resets it, so one cancel ends the run for good.
        /// </summary>
        private CancellationTokenSource _CancellationToken;
        /// <summary>
        /// Stays set after the first start, so StartAutoCalibration creates and starts the thread
        /// only once.
        /// </summary>
        private Thread _AutoCalibrationThread = null;
        /// <summary>
        /// Created unsignalled and signalled by StartAutoCalibration. The worker waits on it after
        /// every row, so a Reset from PauseAutoCal or PauseAutoCalibration holds the worker before
        /// its next row until a Set.
        /// </summary>
        private ManualResetEvent _PauseEvent = new ManualResetEvent(false);
        /// <summary>
        /// 检定超时时间
        /// </summary>
        private int _TimeoutInterval = 15;
        /// <summary>
        /// 检定过程或检定完成的数据集合
        /// </summary>
        private ObservableCollection<AutoCalibrationSavePoints> _SaveCalPointsinfo = new System.Collections.ObjectModel.ObservableCollection<AutoCalibrationSavePoints>();
        /// <summary>
        /// 高度修正参数
        /// </summary>
        private HeightCorrection heightCorrection;
        /// <summary>
        /// Held in the current module's unit. It is subtracted from the reference reading when a
        /// point is written and added back in the deviation check.
        /// </summary>
        private float CorrectionAltitudePressure = 0;//高度修正压力值
        /// <summary>
        /// Fraction of the module span allowed between the module reading and the corrected
        /// reference; the float literal widens to about 0.1000000015.
        /// </summary>
        private const double AllowedCalibrationDeviation = 0.1f;
        /// <summary>
        /// 自动标定过程中发现的参考模块的检定点表
        /// </summary>
        private List<AutoCalibrationEditPoints> DetectedCalPMPointList;

        /// <summary>
        /// 发现的用于标定的标定模块集合
        /// </summary>
        public ObservableCollection<SysCalibrationModuleInfo> DetectedCalibrationModules
        {
            get => _DetectedCalibrationModules;
            set => SetProperty(ref _DetectedCalibrationModules, value);
        }
        private ObservableCollection<SysCalibrationModuleInfo> _DetectedCalibrationModules = new ObservableCollection<SysCalibrationModuleInfo>();

        /// <summary>
        /// 当前阶段发现的标定模块
        /// </summary>
        public SysCalibrationModuleInfo CurrentDetectedModule
        {
            get => _CurrentDetectedModule;
            set => SetProperty(ref _CurrentDetectedModule, value);
        }
        private SysCalibrationModuleInfo _CurrentDetectedModule = new SysCalibrationModuleInfo();

        /// <summary>
        /// 发现的标定基准模块:电子标准器用作参考模块（基准模块）
        /// </summary>
        public SysCalibrationModuleInfo StandardCalibrationModule
        {
            get => _StandardCalibrationModule;
            set => SetProperty(ref _StandardCalibrationModule, value);
        }
        private SysCalibrationModuleInfo _StandardCalibrationModule = new SysCalibrationModuleInfo();

        /// <summary>
        /// 发现的标定模块对应的自动标定检定点列表
        /// </summary>
        public ObservableCollection<MultipointCalInfo> MultipointCalInfos { get => _MultipointCalInfos; set => SetProperty(ref _MultipointCalInfos, value); }
        private ObservableCollection<MultipointCalInfo> _MultipointCalInfos = new ObservableCollection<MultipointCalInfo>();
        /// <summary>
        /// 是否完成标定
        /// </summary>
        public bool IsCalibratFinished
        {
            get => _IsCalibratFinished;
            set => SetProperty(ref _IsCalibratFinished, value);
        }
        private bool _IsCalibratFinished = false;
        /// <summary>
        /// 實時标定点索引
        /// </summary>
        public int GridSelIndex
        {
            get => _GridSelIndex;
            set => SetProperty(ref _GridSelIndex, value);
        }
        private int _GridSelIndex = 0;

        /// <summary>
        /// 当前标定模块实时数值
        /// </summary>
        public LiveData LiveData
        {
            get => _LiveData;
            set => SetProperty(ref _LiveData, value);
        }
        private LiveData _LiveData = new LiveData();

        /// <summary>
        /// 标定模式:自动标定
        /// </summary>
        public CalibrationRole Role = CalibrationRole.AutoMultipoint;

        /// <summary>
        /// 标定方式:1是自动，2是手动
        /// </summary>
        public int CalibrationMode
        {
            get => _CalibrationMode;
            set => SetProperty(ref _CalibrationMode, value);
        }
        private int _CalibrationMode = 1;

        /// <summary>
        /// 停止自动标定
        /// </summary>
        public ICommand StopAuto_CalCommand { get; set; }
        /// <summary>
        /// 退出标定
        /// </summary>
        public ICommand ExitCommand { get; set; }
        /// <summary>
        /// 继续自动标定
        /// </summary>
        public ICommand ContinueAutoCalCommand { get; set; }

        /// <summary>
        /// The correction offset is worked out for each module before its first point is written,
        /// because every written point uses it. The live-data handler is attached first so that stability
        /// flags arrive while the first target is being driven.
        /// </summary>
        public AutoCalibrationProcessViewModel(AutoCalibrationModel model)
        {
            Role = model.Role;
            DetectedCalibrationModules = new ObservableCollection<SysCalibrationModuleInfo>(model.DetectedCalPMs);
            StandardCalibrationModule = model.StandardCalPM;
            DetectedCalPMPointList = model.DetectedCalPMPoints;
            StopAuto_CalCommand = new RelayCommand(this.StopAutoCal);
            ExitCommand = new RelayCommand(this.ExitCalibration);
            ContinueAutoCalCommand = new RelayCommand(this.ContinueAutoCal);
            // Seconds that SyncSetTarget waits for stability. int.Parse throws on text that is not
            // a whole number, so the view model is not created in that case.
            _TimeoutInterval = int.Parse(model.TimeoutInterval);
            this.heightCorrection = model.HeightCorrection;
            _CancellationToken = new CancellationTokenSource();
            // Only CancelAutoCalibration removes this handler.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
            // The offset is converted to each module's unit once that module becomes current.
            StartAutoCalibration();

        }
        /// <summary>
        ///接收实时数据
        /// </summary>
        /// <param name="liveData"></param>
        private void ReceiveLiveData(NngClient.Model.LiveData liveData)
        {
            // Runs on the thread that raises the event, not on the worker; SyncSetTarget polls the
            // flag set here.
            this.LiveData.IsStabled = liveData.CalibrationIsStabled;
            //当前发现的标定模块实时数据
            CurrentDetectedModule.PressureValue = GetModuleLiveData(liveData, CurrentDetectedModule.CalModuleType);
            //标基准模块实时数据
            StandardCalibrationModule.PressureValue = GetModuleLiveData(liveData, StandardCalibrationModule.CalModuleType);
            // The text color of both module readings follows the current theme on every update.
            if (Configuration.UserConfig.Instance.Theme == ThemeType.Dark)
            {
                CurrentDetectedModule.ReferenceTextColor = "#FFFFFF";
                StandardCalibrationModule.ReferenceTextColor = "#FFFFFF";
            }
            else
            {
                CurrentDetectedModule.ReferenceTextColor = "#111111";
                StandardCalibrationModule.ReferenceTextColor = "#111111";
            }
            //更新检定指示表
            if (GridSelIndex < MultipointCalInfos.Count)
            {
                if (GridSelIndex < MultipointCalInfos.Count && MultipointCalInfos[GridSelIndex].IsActive)
                {
                    MultipointCalInfos[GridSelIndex].RealCalValue = liveData.CalibrationPMValueText;
                }
            }

        }

        /// <summary>
        /// 暂停自动标定
        /// </summary>
        private void PauseAutoCal()
        {
            // Mode 2 marks the run as waiting for the user; the Reset makes the worker block at
            // its next WaitOne.
            this.CalibrationMode = 2;
            _PauseEvent.Reset();

        }
        /// <summary>
        /// 继续自动标定
        /// </summary>
        private void ContinueAutoCal()
        {
            // Returns to mode 1; the Set lets the worker retry the same row, since GridSelIndex
            // did not advance.
            this.CalibrationMode = 1;
            _PauseEvent.Set();

        }
        /// <summary>
        /// 停止自动标定
        /// </summary>
        private void StopAutoCal()
        {
            // Cancellation happens only when the user confirms.
            Framework.QuestionDialog questionDialog = new Framework.QuestionDialog(LanguageHelper.LanguageResource["LAN_Tip"], LanguageHelper.LanguageResource["LAN_StopOrNot"], "", "");
            if (questionDialog.ShowDialog().Value)
                CancelAutoCalibration();
        }
        /// <summary>
        /// 停止自动标定提示保存检定点数据
        /// </summary>
        private void SaveAutoCal()
        {
            // Called from the worker, so the window is shown on the UI thread. Invoke blocks the
            // worker until the save window closes, and then this window closes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                IXVOTRA.UI.Views.AutoCalibrationSaveWindow autoCalibrationSaveWindow = new AutoCalibrationSaveWindow(_SaveCalPointsinfo, Role);
                autoCalibrationSaveWindow.ShowDialog();
                this.Cancel();
            });
        }

        /// <summary>
        /// 开始自动标定
        /// </summary>
        public void StartAutoCalibration()
        {
            // Later calls skip thread creation and only signal the pause event.
            if (_AutoCalibrationThread == null)
            {
                _AutoCalibrationThread = new Thread(AutoCalibrationExecute);
                _AutoCalibrationThread.IsBackground = true;
                _AutoCalibrationThread.Priority = ThreadPriority.AboveNormal;
                _AutoCalibrationThread.Start();
            }
            _PauseEvent.Set();
        }
        /// <summary>
        /// 自动标定执行
        /// </summary>
        private void AutoCalibrationExecute()
        {
            try
            {
                //遍历每一个检定点，依次进行标定
                foreach (var module in DetectedCalibrationModules)   //外侧for,发现的标定模块遍历
                {
                    // A cancel during a module's last row stops the run before the next module
                    // starts.
                    if (_CancellationToken.IsCancellationRequested)
                        break;
                    InitCalibraitonPoint(module);
                    InitCorrectionAltitudePressure();
                    // Each module's grid starts at its first row.
                    this.GridSelIndex = 0;
                    //步骤1: 启动标定(将标定点数写入Module)
                    if (!NngClient.API.Module.ModuleAPI.CalStart(this.CurrentDetectedModule.ModuleIndex, this.Role, false, this.CurrentDetectedModule.IsMultiRange, true, 0.05, 15))
                        return;
                    // The reference module is reloaded from the controller for each module after
                    // calibration starts, and may replace the one passed in the model.
                    UpdateStandardModuleInfo();
                    //标定点集合遍历
                    while (!_CancellationToken.IsCancellationRequested && GridSelIndex < MultipointCalInfos.Count)  //内侧for循環
                    {
                        MultipointCalInfos[GridSelIndex].IsActive = true;
                        // Rows hold text made by double.ToString in InitCalibraitonPoint, so this
                        // parse reads back the same number.
                        var value = double.Parse(MultipointCalInfos[GridSelIndex].CalibrationPoint);

                        if (SyncSetTarget(value))
                        {
                            if (WriteCalPointByStep(GridSelIndex))
                            {
                                // Only a success moves on; after a failure, the same index is
                                // tried again once the user continues.
                                GridSelIndex++;
                            }
                            else
                            {
                                MultipointCalInfos[GridSelIndex].IsActive = false;
                                //两种情况会导致检定失败：
                                //1.写点过程失败了
                                //2.参考值偏差过大也是标定失败
                                //发生上面俩种情况的时候暂停自动标定过程
                                PauseAutoCal();
                            }
                        }
                        else
                        {
                            MultipointCalInfos[GridSelIndex].IsActive = false;
                            //控制标定点失败时暂停自动标定过程
                            PauseAutoCal();
                        }

                        //阻落自动标定线程主要用于手动模式，当遇到异常的时候会执行暂停自动模式
                        this._PauseEvent.WaitOne();
                        //判断模块是否是取消，或者模块检定已经完成
                        if (_CancellationToken.IsCancellationRequested)
                        {//取消Break退出循环，取消次最高优先级
                            break;
                        }


                    }//end while



                }//end foeach module
                // Compares against the last module's rows only. It holds when the row loop
                // finished all rows, while a cancel part way through leaves the index smaller and
                // skips the save step. A last module with no rows also counts as finished, since 0
                // equals 0.
                if (GridSelIndex == MultipointCalInfos.Count())
                {
                    IsCalibratFinished = true;
                    NngClient.API.ControllerAPI.SetMeasure(false, true);
                    //弹保存选择
                    SaveAutoCal();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the run aborts the current module and closes the window, then
                // shows a failure message on the UI thread.
                Obdalio.Log.LogHelper.Warn("Auto calibration executsion failed," + ex.ToString());
                CancelAutoCalibration();
                Application.Current.Dispatcher.Invoke(() =>
                  {
                      LanguageResource langRes = LanguageHelper.LanguageResource;
                      InformationDialog msg = new InformationDialog(langRes["LAN_Calibration"].ToString(), langRes["LAN_Calibration"].ToString() + langRes["LAN_Failed"].ToString(), false);
                      msg.ShowDialog();
                  });
            }

        }

        /// <summary>
        /// 取消自动标定
        /// </summary>
        public void CancelAutoCalibration()
        {
            // Sets the flag the worker checks; the worker is not interrupted and stops only when
            // it next checks the flag.
            if (_CancellationToken != null)
                _CancellationToken.Cancel();
            // Aborts calibration on whichever module is current at that moment, using its index
            // and multi-range flag.
            NngClient.API.Module.ModuleAPI.CalAbort(this.CurrentDetectedModule.ModuleIndex, this.Role, this.CurrentDetectedModule.IsMultiRange);
            //退出时在此取消实时数据事件注册
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            var result = NngClient.API.ControllerAPI.SetMeasure(false, true);
            //执行返回操作
            RaiseCloseRequest(false);

        }
        /// <summary>
        /// 暂停自动标定
        /// </summary>
        public void PauseAutoCalibration()
        {
            // Unlike PauseAutoCal, this leaves CalibrationMode unchanged.
            _PauseEvent.Reset();

        }

        /// <summary>
        /// 继续自动标定
        /// </summary>
        public void ResumeAutoCalibration()
        {
            // Unlike ContinueAutoCal, this leaves CalibrationMode unchanged.
            _PauseEvent.Set();

        }

        /// <summary>
        ///初始化单个模块的考定点界面
        /// </summary>
        /// <param name="module"></param>
        private void InitCalibraitonPoint(SysCalibrationModuleInfo module)
        {
            if (module != null)
            {
                // Set first, because the live data handler reads this module's type to pick its
                // reading.
                CurrentDetectedModule = module;
                // Matched by ID to the entries built in the edit window. With no match, the grid
                // is left as it was and no save record is added.
                var CalPoints = DetectedCalPMPointList.FirstOrDefault(o => o.ID == module.ID);
                if (CalPoints != null)
                {
                    // The grid is bound to the view, so it is rebuilt on the UI thread; the worker
                    // waits for Invoke to return.
                    Application.Current.Dispatcher.Invoke(() =>
                      {
                          MultipointCalInfos.Clear();
                          foreach (var item in CalPoints.EditPoints)
                          {
                              double val;

                              // Rows whose text is not a number are dropped, so row indexes count
                              // only numeric points. The reference column starts with the target
                              // value, and the reading shows "---" until live data arrives.
                              if (double.TryParse(item.Value, out val))
                              {
                                  MultipointCalInfos.Add(new MultipointCalInfo
                                  {
                                      CalibrationPoint = val.ToString(),
                                      StandardCalValue = val.ToString(),
                                      RealCalValue = "---",
                                  });
                              }
                          }
                          // One save record per module, holding a new collection of the rows so
                          // that the next module's Clear does not empty it.
                          _SaveCalPointsinfo.Add(new AutoCalibrationSavePoints
                          {
                              ID = CurrentDetectedModule.ID,
                              MultipointCalInfos = new System.Collections.ObjectModel.ObservableCollection<MultipointCalInfo>(MultipointCalInfos),
                              ModuleIndex = CurrentDetectedModule.ModuleIndex,
                              IsMultiRange = CurrentDetectedModule.IsMultiRange,
                              RangeText = CurrentDetectedModule.RangText,
                              RangeText1 = CurrentDetectedModule.RangText1,
                              RangeText2 = CurrentDetectedModule.RangText2,
                              Unit = CurrentDetectedModule.Unit,
                              CalModuleType = CurrentDetectedModule.CalModuleType,
                          });
                      });

                }

            }

        }


        /// <summary>
        ///设置一次标定点控制
        /// </summary>
        /// <param name="target">控制的数值</param>
        private bool SetTareget(double target)
        {
            try
            {
                // The target uses the controller's current unit and pressure type; any exception
                // counts as a failure.
                NngTargetInfo nngTargetInfo = ControllerAPI.GetTargetInfo();
                return ControllerAPI.SetTarget(target, nngTargetInfo.UnitId, nngTargetInfo.PType).IsSuccess;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 同步设置一次标定点控制，一般用于自动标定控制每一个标定点压力
        /// </summary>
        /// <param name="target">控制的数值</param>
        private bool SyncSetTarget(double target)
        {
            DateTime startTime = DateTime.Now;

            // The result is not checked here; a failed set shows up only as a stability timeout.
            SetTareget(target);
            // Blocks the worker for 1 s before polling; this second counts toward the timeout,
            // since startTime was taken before it.
            Task.Delay(1000).Wait();

            bool isStabled = false;
            // Polls with no delay between reads. Example: with a 15 s timeout, the row fails once
            // more than 15 s have passed since the call started, and a message is shown on the UI
            // thread.
            while (!isStabled)
            {
                isStabled = LiveData.IsStabled;
                TimeSpan endTime = DateTime.Now - startTime;

                if (endTime.TotalSeconds > _TimeoutInterval)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                      {
                          LanguageResource langRes = LanguageHelper.LanguageResource;
                          InformationDialog msg = new InformationDialog(langRes["LAN_Calibration"].ToString(), langRes["LAN_ControlCalibrationPointFailed"].ToString(), false);
                          msg.ShowDialog();

                      });
                    return false;
                }
            }
            return isStabled;
        }


        /// <summary>
        /// 根据索引步骤标定检定次数
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>

        private bool WriteCalPointByStep(int index)
        {
            bool writeResult = false;
            try
            {


                //检测检定数据有效性
                if (MultipointCalInfos != null && index < MultipointCalInfos.Count)
                {
                    // Clearing IsActive first stops the live data handler from changing
                    // RealCalValue while it is checked and written. The reference column then
                    // takes the standard module's current reading text.
                    MultipointCalInfos[GridSelIndex].IsActive = false;
                    MultipointCalInfos[GridSelIndex].StandardCalValue = StandardCalibrationModule.PressureValue;

                    // If the reference text is not a number, no point is written and a message
                    // appears; a positive result from that dialog cancels the run.
                    if (float.TryParse(MultipointCalInfos.ElementAt(index).StandardCalValue, out float refVal))
                    {//参考值检定偏差检查
                        // A reading too far from the reference fails the row;
                        // CheckStandardDeviation has already cancelled the run by then.
                        if (!CheckStandardDeviation(MultipointCalInfos[GridSelIndex].StandardCalValue, MultipointCalInfos.ElementAt(index).RealCalValue))
                        {
                            return writeResult;
                        }

                        // PointIndex is 1-based: row 0 of 5 is sent as point 1 of 5. Example: a
                        // reference of 100.5 with an offset of 0.3 is sent as "100.2".
                        NngWritePoint writePoint = new NngWritePoint
                        {
                            ModuleIndex = this.CurrentDetectedModule.ModuleIndex,
                            Role = this.Role,
                            PointIndex = index + 1,
                            PointsCount = MultipointCalInfos.Count,
                            RefValue = (refVal - CorrectionAltitudePressure).ToString(),//参考值需要修正，修正过后再写点
                            CalValue = MultipointCalInfos.ElementAt(index).RealCalValue,
                            IsMultiRange = this.CurrentDetectedModule.IsMultiRange

                        };
                        // Keeps the reference value actually sent on the row.
                        MultipointCalInfos[GridSelIndex].CorrectionRefValue = writePoint.RefValue;
                        //开始写入单个标定点


                        writeResult = NngClient.API.Module.ModuleAPI.WriteCalPoint(writePoint, this.CurrentDetectedModule.IsMultiRange);

                    }
                    else
                    {
                        //弹出参考值，获取失败
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            LanguageResource langRes = LanguageHelper.LanguageResource;
                            InformationDialog msg = new InformationDialog(langRes["LAN_Calibration"].ToString(), langRes["LAN_StandardValueGetFailed"].ToString(), false);
                            if (msg.ShowDialog().GetValueOrDefault())
                                CancelAutoCalibration();
                        });
                    }
                }


            }
            catch (Exception)
            {
                // Parse errors from CheckStandardDeviation, such as a reading that is still "---",
                // end here as a failed write.
                writeResult = false;
            }



            return writeResult;
        }
        /// <summary>
        /// 检定偏差
        /// </summary>
        /// <param name="strStandard"></param>
        /// <param name="strRef"></param>
        /// <returns></returns>
        private bool CheckStandardDeviation(string strStandard, string strRef)
        {
            // Both parses throw on text that is not a number; WriteCalPointByStep catches that.
            float standardVal = float.Parse(strStandard);
            float refVal = float.Parse(strRef);
            // Example: module Lrv 0 and Urv 200 give a limit of about 20. A reading of 50.3,
            // reference 50 and offset 0.2 give an absolute difference of 0.5, which passes. The
            // offset is added because the reference minus the offset is what gets written.
            double cali_interval = (this.CurrentDetectedModule.Urv - this.CurrentDetectedModule.Lrv) * AllowedCalibrationDeviation;
            if (cali_interval > (Math.Abs(refVal - standardVal + CorrectionAltitudePressure)))
            {
                return true;
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LanguageResource langRes = LanguageHelper.LanguageResource;
                    InformationDialog msg = new InformationDialog(langRes["LAN_Warning"].ToString(), langRes["LAN_IndicatingValueDeviationTooLargeWarning"].ToString(), false);
                    msg.ShowDialog();
                    // A failure cancels the whole run, not just this row.
                    CancelAutoCalibration();
                });
                return false;
            }
        }
        /// <summary>
        /// 自动标定模块集合，遍历每个模块是否和ModuleType匹配
        /// </summary>
        /// <param name="liveData"></param>
        /// <param name="moduleType"></param>
        /// <returns></returns>

        private string GetModuleLiveData(NngClient.Model.LiveData liveData, BoardPMType moduleType)
        {
            // ExtPM1 and ExtPM2 share one live value; any other type gives an empty string.
            if (moduleType == BoardPMType.IPMH)
            {
                return liveData.IPMH_PValueText;
            }
            else if (moduleType == BoardPMType.IPML)
            {
                return liveData.IPML_PValueText;
            }
            else if (moduleType == BoardPMType.ExtPM1 || moduleType == BoardPMType.ExtPM2)
            {
                return liveData.ExtPM_PValueText;
            }
            return string.Empty;
        }

        /// <summary>
        /// 高度修正压力值初始化
        /// </summary>
        private void InitCorrectionAltitudePressure()
        {
            var liveData = NngClient.API.ControllerAPI.GetLiveData();
            // Height, density and gravity are converted from the unit system chosen in the
            // correction settings to metric.
            UnitsType unitType = this.heightCorrection.IsMetric ? UnitsType.Metric : UnitsType.Imperial;
            PressureUnit controlUnit = Units.GetUnitById(this.CurrentDetectedModule.UnitId) as PressureUnit;
            //标定压温度高度等修正压力值
            TemperatureUnit TempUnit = Units.GetUnitById(this.heightCorrection.TemperatureUnitId) as TemperatureUnit;
            // When the barometer is offline, a fixed 100 kPa is used instead.
            double atmValueInKPa = liveData.ATMIsOnline ? NngClient.API.ServiceAPI.UnitConvertToKPa(liveData.ATMPM_PValue, controlUnit) : 100;
            double heightInM = UnitsConverter.ToHeight(this.heightCorrection.Height, unitType, UnitsType.Metric);
            double density = UnitsConverter.ToDensity(this.heightCorrection.Density, unitType, UnitsType.Metric);
            double gravity = UnitsConverter.ToGravity(this.heightCorrection.Gravity, unitType, UnitsType.Metric);
            var value = NngClient.API.ServiceAPI.UnitConvertToKPa(liveData.Value, controlUnit);
            double temperatureCelsius = TemperatureUnit.ConvertToCelsius(this.heightCorrection.Temperature, TempUnit);

            // Passes the control medium flag, pressure type, metric height, density, gravity,
            // temperature in Celsius and both pressures in kPa. The last argument is true for any
            // pressure type except gauge.
            var hmdCorrectValueKpa = NngClient.API.ServiceAPI.GetHeightCorrectionValue(
            NngClient.API.ControllerAPI.IsLiquidControl,
            liveData.PType,
            heightInM,
            density,
            gravity,
            temperatureCelsius,
            value,
            atmValueInKPa,
            liveData.PType != PressureType.Guage);

            // The kPa result is converted back to the module's unit, and a NaN result becomes 0 so
            // no correction is applied.
            CorrectionAltitudePressure = Convert.ToSingle(NngClient.API.ServiceAPI.UnitConvertFromKPa(hmdCorrectValueKpa, controlUnit));
            CorrectionAltitudePressure = double.IsNaN(CorrectionAltitudePressure) ? 0.0f : CorrectionAltitudePressure;
        }

        /// <summary>
        /// 退出标定过程
        /// </summary>
        private void ExitCalibration()
        {
            // Exit asks for the same confirmation as stop.
            this.StopAutoCal();
        }

        /// <summary>
        ///更新基准模块数据
        /// </summary>
        private void UpdateStandardModuleInfo()
        {
            NngCalibrationPMs calibrationPMs = NngClient.API.Module.ModuleAPI.GetCalibrationPMs();
            if (calibrationPMs != null)
            {
                // The first ExtPM1 module becomes the reference; if there is none, or the reply is
                // null, the previous reference stays.
                NngCalibrationPM ModuleInfoStu = calibrationPMs.Modules.FirstOrDefault(o => o.PMType == BoardPMType.ExtPM1);

                if (ModuleInfoStu != null)
                {
                    // For gauge type, 100 is taken off both bounds, so Lrv 100 and Urv 300 become
                    // 0 and 200. RangWithoutUnit below still shows the unadjusted bounds.
                    double Lrv = ModuleInfoStu.InnerPType == PressureType.Guage ? (ModuleInfoStu.Lrv - 100) : ModuleInfoStu.Lrv;
                    double Urv = ModuleInfoStu.InnerPType == PressureType.Guage ? (ModuleInfoStu.Urv - 100) : ModuleInfoStu.Urv;
                    // An empty accuracy becomes 0; other text that is not a number throws, and the
                    // run's catch handles it.
                    double tepAccuracy = string.IsNullOrEmpty(ModuleInfoStu.Accuracy) ? 0.0 : double.Parse(ModuleInfoStu.Accuracy);
                    StandardCalibrationModule = new SysCalibrationModuleInfo()
                    {
                        ID = ModuleInfoStu.Id,
                        RangText = ModuleInfoStu.InnerRangText,
                        RangText1 = this.GetRangeTextFromMultiRange(ModuleInfoStu.InnerRangText, 0),
                        RangText2 = this.GetRangeTextFromMultiRange(ModuleInfoStu.InnerRangText, 1),
                        CalModuleType = ModuleInfoStu.PMType,
                        ModuleIndex = ModuleInfoStu.ModuleIndex,
                        Unit = ModuleInfoStu.UnitText,
                        Lrv = Lrv,
                        Urv = Urv,
                        UnitId = ModuleInfoStu.UnitID,
                        IsMultiRange = ModuleInfoStu.IsMultiRange,
                        RangWithoutUnit = $"({Math.Round(ModuleInfoStu.Lrv, 2)}~{Math.Round(ModuleInfoStu.Urv, 2)})",
                        PMType = ModuleInfoStu.PMType,
                        IsShowSplitOffline = false,
                        Accuracy = tepAccuracy,
                    };

                }

            }



        }

        /// <summary>
        /// 下标从0开始
        /// </summary>
        /// <param name="rangeText"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private string GetRangeTextFromMultiRange(string rangeText, int index)
        {
            // Splits on the ideographic comma. Example: "0~100kPa、0~200kPa" with index 1 gives
            // "R2: 0~200kPa " with a trailing space; an index past the end gives an empty string.
            string[] strArray = rangeText.Split("、");
            if (strArray.Count() > 0 && index < strArray.Count())
            {
                return $"R{index + 1}: {strArray[index]} ";
            }
            return string.Empty;

        }
    }
}
