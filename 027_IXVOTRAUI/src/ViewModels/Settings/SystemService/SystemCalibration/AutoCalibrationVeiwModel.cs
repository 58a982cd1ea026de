/*
 * Runs an automatic multipoint calibration of one module on a background thread. For each row of
 * CalpointList it sets the controller target, waits for live data to report stable, then writes
 * the point, and it advances GridSelIndex only when all three succeed. Start creates the thread
 * once and opens the pause gate, while Pause, Resume and Cancel steer the loop through a
 * ManualResetEvent and a CancellationTokenSource. When every point is written the calibration is
 * submitted with today's date; otherwise it is aborted. Stability comes from the controller's
 * live-data event, subscribed in the constructor.
 */
using System.Collections.ObjectModel;
using System.Threading;
using IXVOTRA.UI.MasterStyle;
using Obdalio.Core;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngClient.API;
using System;
using IXVOTRA.NngComm.BusinessModel.Module;
using System.Linq;
using Framework;
using IXVOTRA.NngComm.BusinessModel.Controller;
using Configuration;
using IXVOTRA.NngClient.Model;

namespace IXVOTRA.UI.ViewModels.Settings.SystemService.SystemCalibration
{
    public class AutoCalibrationVeiwModel:WindowViewModelBase
    {
        private System.Threading.CancellationTokenSource _CancellationToken;
        private Thread _AutoCalibrationThread = null;
        /// <summary>
        /// Created unsignaled; Start sets it, and Pause and Resume toggle it to hold or release the
        /// worker at the end of each pass.
        /// </summary>
        private ManualResetEvent _PauseEvent = new ManualResetEvent(false);
        /// <summary>
        /// The initializer is always overwritten by the constructor; readonly still allows
        /// assignment there.
        /// </summary>
        private  readonly CalibrationRole Role = CalibrationRole.Customer;

        #region ViewModel properties
        private SysCalibrationModuleInfo _CalibrationModule;
        public SysCalibrationModuleInfo CalibrationModule
        {
            get => _CalibrationModule;
            set
            {
                SetProperty(ref _CalibrationModule, value);
            }
        }
        private ObservableCollection<MultipointCalInfo> _CalpointList;

        /// <summary>
        /// Serves both as the grid's selected row and as the index of the next point to calibrate;
        /// the worker thread increments it, so its change notifications come from that thread.
        /// </summary>
        public int GridSelIndex { get => _GridSelIndex; set 
            {
                SetProperty(ref _GridSelIndex, value,nameof(GridSelIndex));
            } 
        }

        /// <summary>
        /// Only IsStabled is refreshed, by ReceiveLiveData; SyncSetTarget polls it.
        /// </summary>
        public LiveData LiveData { get => _LiveData; set 
            {
                SetProperty(ref _LiveData, value, nameof(LiveData));
            } 
        }

        public ObservableCollection<MultipointCalInfo> CalpointList
        {
            get => _CalpointList;
            set => SetProperty(ref _CalpointList, value);
        }

        /// <summary>
        /// Set true after the submit call, whatever that call returns.
        /// </summary>
        public bool IsCalibratFinished { get => _IsCalibratFinished; set {
                SetProperty(ref _IsCalibratFinished, value, nameof(IsCalibratFinished));
            } 
        }
        #endregion

        private int _GridSelIndex=0;
        private LiveData _LiveData = new LiveData();
        private bool _IsCalibratFinished = false;

        /// <summary>
        /// The event subscription supplies the stability flag the worker waits on. The token source
        /// is never recreated, so once cancelled this instance cannot run again.
        /// </summary>
        public AutoCalibrationVeiwModel(SysCalibrationModuleInfo module,CalibrationRole role) 
        {
            CalibrationModule=module;
            Role = role;
            _CancellationToken = new CancellationTokenSource();
            ControllerAPI.LiveDataReceived += new Action<LiveData>(ReceiveLiveData);
        }

        /// <summary>
        /// 判断是否可以执行自动校准
        /// </summary>
        /// <returns></returns>
        public  static bool CanAutoCalibration(SysCalibrationModuleInfo module)
        {
            // Allowed only when a paired range covers this module's range. For example, PM4non
            // with limits 0..100 qualifies if a configured PM4 has Lrv <= 0 and Urv >= 100.
            var res = GetExclusiveType(module.CalModuleType);
            if (res == BoardPMType.Undefine) 
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 自动校准方法
        /// </summary>
        private void AutoCalibrationExecute()
        {
            //校准准备
            CheckCalibrationRes(ModuleAPI.CalStart(CalibrationModule.ModuleIndex, Role, false));
            //监听校准结果
            while (!_CancellationToken.IsCancellationRequested && GridSelIndex < CalpointList.Count)
            {
                //读取当前点的目标值
                var target = double.Parse(CalpointList[GridSelIndex].CalibrationPoint);
                // If the target cannot be set, does not stabilize in time, or the write fails,
                // GridSelIndex stays put and the same point is retried on the next pass.
                if (SyncSetTarget(target))
                {
                    if (WriteCalPointByStep(GridSelIndex))
                    {
                        // Once this reaches CalpointList.Count the loop condition ends the run.
                        GridSelIndex++;
                    }
                }

                // Blocks while paused; Cancel also wakes a paused run so the loop can exit.
                WaitHandle.WaitAny(new WaitHandle[] { _PauseEvent, _CancellationToken.Token.WaitHandle });
            }
            //校准提交或者取消
            if (GridSelIndex == CalpointList.Count)
            {
                // Reached only when all points were written, e.g. 5 points end with GridSelIndex
                // 5; a cancel before that goes to the abort branch.
                string caldate= DateTime.Now.ToString("yyyy-MM-dd");
                CheckCalibrationRes(ModuleAPI.CalSubmitWithDate(CalibrationModule.ModuleIndex, Role, caldate, CalibrationModule.IsMultiRange));
                IsCalibratFinished = true;
            }
            else
            {
                // Aborting discards the points already written for this run.
                CheckCalibrationRes(ModuleAPI.CalAbort(CalibrationModule.ModuleIndex, Role, CalibrationModule.IsMultiRange));
            }
        }

        /// <summary>
        /// 开始自动校准
        /// </summary>
        public void Start()
        {
            // The thread is created only on the first call; later calls just reopen the pause
            // gate, acting like Resume.
            if (_AutoCalibrationThread == null)
            {
                _AutoCalibrationThread = new Thread(AutoCalibrationExecute);
                // Background, so it does not keep the process alive at exit.
                _AutoCalibrationThread.IsBackground = true;
                _AutoCalibrationThread.Priority = ThreadPriority.AboveNormal;
                _AutoCalibrationThread.Start();
            }
            _PauseEvent.Set();
        }

        /// <summary>
        /// 取消自动校准
        /// </summary>
        public void Cancel()
        {
            // Once cancelled, the loop exits at its next check and the run is aborted unless every
            // point was already written.
            if(_CancellationToken!=null)_CancellationToken.Cancel();
        }

        /// <summary>
        /// 暂停自动校准
        /// </summary>
        public void Pause()
        {
            // The gate is checked only after a point is handled, so the current point finishes
            // before the worker blocks.
            _PauseEvent.Reset();
        }

        /// <summary>
        /// 继续自动校准
        /// </summary>
        public void Resume()
        {
            _PauseEvent.Set();
        } 

        /// <summary>
        /// 取当前监测值
        /// </summary>
        /// <param name="liveData"></param>
        private void ReceiveLiveData(LiveData liveData)
        {
            // Runs on the thread raising the event and copies just the flag into the existing
            // LiveData instance, so the worker's poll sees the new value.
            this.LiveData.IsStabled = liveData.IsStabled;
        }

        #region private method
        /// <summary>
        /// 获取可以排它的量程类型（合并量程校准时可以排除其他量程）
        /// </summary>
        /// <param name="pMtype"></param>
        /// <returns></returns>
        private static BoardPMType GetExclusiveType(BoardPMType pMtype)
        {
            //获取可以排它的量程
            NngCalibrationPM PM4 = GetCalibrationPM(BoardPMType.PM4);
            // Each lookup fetches the full range list again, so this method queries the module API
            // four times.
            NngCalibrationPM PM4non = GetCalibrationPM(BoardPMType.PM4non);
            NngCalibrationPM PM4_non = GetCalibrationPM(BoardPMType.PM4_non);
            //获取被排它的量程
            NngCalibrationPM calibrationPM = GetCalibrationPM(pMtype);
            // If this type is not configured, GetCalibrationPM returns an empty model with default
            // limits.
            double ULrv = calibrationPM.Lrv;
            double Urv = calibrationPM.Urv;
            // A non-PM4 variant pairs with PM4 when PM4's range contains its own; e.g. PM4
            // -10..200 covers PM4non 0..100.
            if (pMtype == BoardPMType.PM4non || pMtype == BoardPMType.PM4_non)
            {
                if (!string.IsNullOrEmpty(PM4.Id))
                {
                    if (PM4.Lrv <= ULrv && PM4.Urv >= Urv)
                    {
                        return BoardPMType.PM4;
                    }
                }
            }
            else if (pMtype == BoardPMType.PM4)
            {
                // For PM4, PM4_non is preferred; PM4non is tried only when PM4_non has no Id, not
                // when PM4_non's range fails to cover.
                if (!string.IsNullOrEmpty(PM4_non.Id))
                {
                    double ULrv1 = PM4_non.Lrv;
                    double Urv1 = PM4_non.Urv;
                    if (ULrv1 <= ULrv && Urv1 >= Urv)
                    {
                        return BoardPMType.PM4_non;
                    }
                }
                else if (!string.IsNullOrEmpty(PM4non.Id))
                {
                    double ULrv1 = PM4non.Lrv;
                    double Urv1 = PM4non.Urv;
                    if (ULrv1 <= ULrv && Urv1 >= Urv)
                    {
                        return BoardPMType.PM4non;
                    }
                }
            }
            // Any other type, or a pair that does not cover the range, gives Undefine and so
            // blocks auto calibration.
            return BoardPMType.Undefine;
        }

        /// <summary>
        /// 获取量程上下限
        /// </summary>
        /// <param name="pMType"></param>
        /// <returns></returns>
        private static NngCalibrationPM GetCalibrationPM(BoardPMType pMType)
        {
            // Returned unchanged when no entry matches, which callers detect through an empty Id.
            NngCalibrationPM PM2 = new NngCalibrationPM();

            NngCalibrationPMs nngCalibrationPMs = ModuleAPI.GetCalibrationPMs();
            if (nngCalibrationPMs != null)
            {
                foreach (var item in nngCalibrationPMs.Modules)
                {
                    if (item.PMType == pMType)
                    {
                        PM2 = item;
                        break;
                    }
                }
            }
            return PM2;
        }

        /// <summary>
        /// 设置控制器目标值
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private bool SetTareget(double target) {
            try
            {
                NngTargetInfo tInfo = ControllerAPI.GetTargetInfo();
                // Reuses the unit and PType from the controller's current target so only the value
                // changes; any exception counts as failure.
                return ControllerAPI.SetTarget(target, tInfo.UnitId, tInfo.PType).IsSuccess;
            }
            catch (Exception)
            {
                return false;
            }
            
        }

        private bool SyncSetTarget(double target)
        {
            // Taken before the set call, so the one-second settle sleep counts toward the
            // 10-second limit.
            DateTime dt = DateTime.Now;
            bool isSet = SetTareget(target);
            //确保值已经完全变化
            Thread.Sleep(1000);
            if (!isSet)
            {
                return false;
            }
            bool isStable = false;
            // Spins without sleeping, re-reading the flag that ReceiveLiveData updates; e.g. if
            // stability arrives 4 s after the set, about 3 s are spent here after the sleep.
            while (!isStable)
            {
                isStable = LiveData.IsStabled;
                TimeSpan ts = DateTime.Now.Subtract(dt);
                //超时取消
                if (ts.TotalSeconds > 10)
                {
                    // After 10 s the point counts as failed and the caller retries it.
                    return false;
                }
            }
            return isStable;
        }


        private bool WriteCalPointByStep(int index)
        {
            // A null list or an index past the end writes nothing and returns false.
            if (CalpointList != null && index < CalpointList.Count)
            {
                // RefValue comes from RealCalValue and CalValue from StandardCalValue; PointsCount
                // tells the module how many points this run has.
                var NngWritePoint = new NngWritePoint()
                {
                    ModuleIndex= CalibrationModule.ModuleIndex,
                    Role= Role,
                    PointIndex=index,
                    PointsCount= CalpointList.Count,
                    RefValue = CalpointList.ElementAt(index).RealCalValue,
                    CalValue = CalpointList.ElementAt(index).StandardCalValue,
                    IsMultiRange=CalibrationModule.IsMultiRange
                };
                return ModuleAPI.WriteCalPoint(NngWritePoint, false);
            }
            return false;
        }

        private bool CheckCalibrationRes(bool res,bool isShowSuc = true) 
        {
            // Only a success with isShowSuc false skips the dialog; every call in this class uses
            // the default, so each start, submit and abort result is shown.
            if (res && (!isShowSuc) )return res;

            LanguageResource lang = LanguageHelper.LanguageResource;
            // The status text is appended to the localized calibration title to form the dialog
            // message.
            string statue = res ? lang["Successful"].ToString() : lang["Failed"].ToString();
            // Modal dialog shown on the UI thread; the calling thread blocks until it is closed.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                InformationDialog informationDialog = new InformationDialog(lang["Calibration"].ToString(), lang["Calibration"].ToString() + statue.ToString(), true);
                informationDialog.ShowDialog();
            });
            return res;
        }

        #endregion
    }
}
