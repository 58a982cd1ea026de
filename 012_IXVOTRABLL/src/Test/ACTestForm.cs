/*
 * Runs a test procedure on the liquid controller and logs its result. Start drives each of two
 * runs through three polling stages on a thread-pool thread: Exhaust, then Vent, then ACTestTask.
 * After a successful pressurising stage the recorded samples go to GetACPressureValue, which uses
 * SlidingWindowMaxChange to find the steepest stretch and reads a pressure value just after its
 * peak. The values from successful runs are then combined into one result. Every stage polls the
 * shared cancelEvent, so the Vent and Measure buttons abort a running test.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Liquid;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.Common.Enum;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Obdalio.Core;
using static IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard;

namespace IXVOTRA.BLL.Test
{
    public partial class ACTestForm : Form
    {
       
       /// <summary>
       /// Manual-reset, so once Set it stays signalled until Start resets it, and every stage that
       /// is still polling exits with Cancel.
       /// </summary>
       private ManualResetEvent cancelEvent = new ManualResetEvent(false);

        private LiquidController _Controller;

        /// <summary>
        /// Holds one filtered sample list per successful run. Start clears and refills it, and the
        /// chart form receives this same list.
        /// </summary>
        private List<List<ValueSample>> sampleList = new List<List<ValueSample>>();

        /// <summary>
        /// Starts a background loop that never ends. Every 300 ms it formats the control status and
        /// both pressures to three decimals and pushes the text to the label.
        /// </summary>
        public ACTestForm(LiquidController controller)
        {
            InitializeComponent();
            this._Controller = controller;

            Task.Run(() =>
            {
                while(true)
                {
                    Thread.Sleep(300);
                    var info = $"controlState:  {_Controller.LiquidBoard.Livedata.CtrlStatus}   pv:    {_Controller.LiquidBoard.Livedata.Pressure.ToString("F3")}  Pin:   {_Controller.LiquidBoard.Livedata.PumpSourcePressure.ToString("F3")}";
             
                    UpdateInfo(info);
                }
            });
        }

        /// <summary>
        /// Calls itself again through Invoke when reached from a worker thread, so the label is
        /// only written on the UI thread.
        /// </summary>
        private void UpdateInfo(string msg)
        {
            if (this.labControllerInfo.InvokeRequired)
            {
                this.labControllerInfo.Invoke(new Action<string>(UpdateInfo), msg);
            }
            else
            {
                this.labControllerInfo.Text = msg; 
            }
        }

        /// <summary>
        /// Signals cancel before venting so that a running test loop stops instead of driving the
        /// valves alongside the manual command.
        /// </summary>
        private void btnVent_Click(object sender, EventArgs e)
        {
            this.cancelEvent.Set();
            this._Controller.SetVent();
        }

        private void btnMeasure_Click(object sender, EventArgs e)
        {
            this.cancelEvent.Set();
            this._Controller.SetMeasure(true);
        }

        /// <summary>
        /// The button stays disabled while the awaited work runs. It is enabled again afterwards,
        /// even when the board is offline and the task returns at once.
        /// </summary>
        private async void btnStart_Click(object sender, EventArgs e)
        {
            this.cancelEvent.Reset();
            this.btnStart.Enabled = false;

            await Task.Run(() =>
            {
                if (!this._Controller.LiquidBoard.IPMH.IsOnline)
                {
                    return;
                }

                Stopwatch s = new Stopwatch();

                s.Start();
                List<(ACTestResultType, double)> resultList = new List<(ACTestResultType, double)>();
                this.sampleList.Clear();

                int testCount = 2;

                for (int i = 0; i < testCount; i++)
                {
                    var hr = ACTestResultType.Unknown;
                    // Each stage runs only if the one before it returned Success, so hr carries
                    // the first non-success result into resultList.
                    hr = Exhaust(this.cancelEvent);
                          
                    if (hr == ACTestResultType.Success)
                    { 
                        hr = Vent(this.cancelEvent); 
                    }

                    if (hr == ACTestResultType.Success)
                    {
                        hr = ACTestTask(this.cancelEvent);
                    }

                    List<ValueSample> acData = null;
                    double pV = double.NaN;

                    if (hr == ACTestResultType.Success)
                    {
                        // Keeps only samples strictly between -100 and 5000. GetACPressureValue
                        // applies the same filter again.
                        acData = this._Controller.LiquidBoard.Livedata.CtrlDataInfos.ValueSamples.Where(o => (o.SampleValue > -100 && o.SampleValue < 5000)).ToList();
                        this.sampleList.Add(acData);

                        StringBuilder sb = new StringBuilder();
                        foreach (var s2 in acData)
                        {
                            sb.AppendLine($"Tick={s2.Tick},Value={s2.SampleValue}");
                        }
                          Log(sb.ToString());

                        hr = GetACPressureValue(acData, out pV);    
                    }

                    // A NaN value is recorded for a failed run, but only Success entries are
                    // averaged below.
                    resultList.Add((hr, pV));


                    if (hr == ACTestResultType.Success)
                    {
                        Log($"蓄能器压力值：{pV}"); 
                    }
                    else
                    {
                        Log($"{hr}");
                    }
                }

                   
                List<double> pvList = new List<double>();
                for (int i = 0; i < resultList.Count; i++)
                {
                    if (resultList[i].Item1 == ACTestResultType.Success)
                    {
                        pvList.Add(resultList[i].Item2);
                    }
                }

                s.Stop();

                // After sorting, pvList[1] is the larger value. For example, 300 and 600 differ by
                // more than 200, so 600 is used; 300 and 450 average to 375.
                pvList.Sort();

                if (pvList?.Count > 0)
                {
                    double compressibility = 0;

                    if (pvList.Count == 2)
                    {
                        if (Math.Abs(pvList[0] - pvList[1]) > 200)
                        {
                            compressibility = pvList[1];
                        }
                        else
                        {
                            compressibility = pvList.Average();
                        }
                    }
                    else 
                    {
                        // With testCount at 2, this branch only sees a single value, which
                        // FindCorrectData returns unchanged.
                        compressibility = FindCorrectData(pvList, 200).Average();
                    }

                    Log("统计的AC值" + string.Join(",", pvList));

                    Log($"测试成功 计算AC值{compressibility}"); 
                }
                else
                {
                    // resultList always holds testCount entries here, so index 0 is the first
                    // run's outcome.
                    Log($"测试失败 {resultList[0].Item1}");
                }

                Log($"运行时间{s.ElapsedMilliseconds} 毫秒");
            });


            this.btnStart.Enabled = true;
        }

        /// <summary>
        /// Keeps each value that lies within diff of every other value. For [100, 150, 280] with
        /// diff 200, 100 and 150 are kept, and 280 is dropped because it is 180 from 100 but the
        /// check is against all values; here 280 − 100 = 180 passes, so all three are kept, whereas
        /// adding 400 drops 100 and 150 (gaps 300 and 250).
        /// </summary>
        private List<double> FindCorrectData(List<double> list, double diff)
        {
            List<double> result = new List<double>();

            for(int i=0;i< list.Count; i++)
            {
                bool correct = true;
                for (int j = 0; j < list.Count; j++)
                {
                    if (i != j)
                    {
                        if (Math.Abs(list[i] - list[j]) > diff)
                        {
                            correct = false;
                            break;
                        }
                    }
                }

                if (correct)
                {
                    result.Add(list[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns PressureLow when the whole recording spans fewer than 5000 ticks or the steepest
        /// window starts after the first half. Otherwise acPV is the median of the six samples that
        /// follow the highest sample in that window.
        /// </summary>
        private ACTestResultType GetACPressureValue(List<ValueSample> acData, out double acPV)
        {
            acPV = 0;
            ACTestResultType re = ACTestResultType.Unknown;

            var data = acData?.Where(o => (o.SampleValue > -100 && o.SampleValue < 5000)).ToList();

            if (data == null || data.Count == 0)
            {
                re = ACTestResultType.Fail;
                return re;
            }

            long s = data[0].Tick;
            long en = data[data.Count - 1].Tick;
            // The time values come from the samples' Tick fields, so all, t and the 5000 limit
            // share the samples' tick unit.
            long all = en - s;

            int windowSize = 16; // 窗口大小设置为16

            var maxChange = SlidingWindowMaxChange(data, windowSize);

            long maxChangeStart = maxChange.startTick;
            long maxChangeEnd = maxChange.endTick;
            double totalChange = maxChange.change;

            // divTime is the fraction of the run that had passed when the steepest window began.
            // For example, first tick 1000, last 11000 and window start 4000 give 0.3.
            var t = maxChangeStart - s;
            var divTime = (double)t / (double)all;

            StringBuilder log = new StringBuilder();

            log.AppendLine($"最大变化的窗口开始于Tick={maxChangeStart}，结束于Tick={maxChangeEnd}，总变化幅度为{totalChange}，"
               + $" 执行总时间{en}-{s}={all},"
               + $"  执行到最大窗口时间{t} , "
               + $" 最大变化率在执行时间的百分比{divTime}");

            Log(log.ToString());
            if (all < 5000)
            {
                re = ACTestResultType.PressureLow;
                return re;
            }
            if (divTime > 0.5)
            {
                re = ACTestResultType.PressureLow;
                return re;
            }

            // If several samples tie for the highest value, OrderByDescending keeps their original
            // order, so the earliest one in the window is picked.
            var maxSample = data.Where(o => (o.Tick >= maxChangeStart && o.Tick <= maxChangeEnd)).OrderByDescending(s => s.SampleValue).FirstOrDefault();

            if (maxSample == null)
            {
                re = ACTestResultType.Fail;
                return re;
            }

            // FindIndex matches on Tick, so a repeated tick returns the first sample with it.
            int index = data.FindIndex(o => o.Tick == maxSample.Tick);

            if (index < 0)
            {
                re = ACTestResultType.Fail;
                return re;
            }

            // Six samples must follow the peak. With 20 samples, a peak at index 14 needs indexes
            // 15 to 20 and fails.
            if (index + 1 + 6 > data.Count)
            {
                re = ACTestResultType.Fail;
                return re;
            }

            List<double> values = new List<double>();
            for (int i = index + 1; i < index + 1 + 6; i++)
            {
                values.Add(data[i].SampleValue);
            }

            values.Sort();

            // The median of six sorted values is the mean of the 3rd and 4th. For
            // [9,10,11,12,13,14] this is (11+12)/2 = 11.5.
            acPV = (values[2] + values[3]) / 2;

            if (acPV > 0 && acPV < 5000)
            {
                re = ACTestResultType.Success;
            }
            else
            {
                re = ACTestResultType.Fail;
            }

            return re;
        }

        /// <summary>
        /// Sums the absolute steps between neighbours in each run of windowSize consecutive samples
        /// (15 steps for 16 samples). Ticks are returned for the first sample and the last sample
        /// of the window with the largest sum.
        /// </summary>
        private (long startTick, long endTick, double change) SlidingWindowMaxChange(List<ValueSample> data, int windowSize)
        {
            double maxChange = 0;
            long maxChangeStart = 0;
            long maxChangeEnd = 0;

            // 滑动窗口的起始位置
            for (int start = 0; start <= data.Count - windowSize; start++)
            {
                // A strict > keeps the earliest window when sums tie. With fewer than windowSize
                // samples, or perfectly flat data, no window wins and zeros are returned.
                double change = 0;
                // 计算窗口内相邻数据的变化幅度
                for (int i = start + 1; i < start + windowSize; i++)
                {
                    change += Math.Abs(data[i].SampleValue - data[i - 1].SampleValue);
                }

                // 如果当前窗口的变化幅度大于之前记录的最大变化幅度，则更新
                if (change > maxChange)
                {
                    maxChange = change;
                    maxChangeStart = data[start].Tick;
                    maxChangeEnd = data[start + windowSize - 1].Tick;
                }
            }

            return (maxChangeStart, maxChangeEnd, maxChange);
        }

        /// <summary>
        /// Each entry is written with a millisecond timestamp on its own line. Moving
        /// SelectionStart to the end keeps the newest text at the caret.
        /// </summary>
        private void Log(string msg)
        {
            if (this.tbLog.InvokeRequired)
            {
                this.tbLog.Invoke(new Action<string>(Log), msg);
            }
            else
            {
                this.tbLog.AppendText($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")} :{Environment.NewLine}{msg}{Environment.NewLine}");
                this.tbLog.SelectionStart = this.tbLog.Text.Length;
            }
        }

        /// <summary>
        /// Switches the board to logging the controlled object's pressure, drives the valves with a
        /// fixed pump value, and waits until pressure exceeds 5000. The samples logged meanwhile in
        /// CtrlDataInfos are what Start reads afterwards.
        /// </summary>
        private ACTestResultType ACTestTask(ManualResetEvent cancelEvent)
        {
            var hr = ACTestResultType.Unknown;
             
            _Controller.SetMeasure(true);
            // Clearing before changing the logging mode means the sample list holds only data from
            // this run.
            this._Controller.LiquidBoard.Livedata.CtrlDataInfos.Clear();
            this._Controller.LiquidBoard.LiveDataRunningMode = LiveDataRunningMode.LoggingCtrllingObjectPressure;
            // Waits one second after switching mode before timing starts and the valves are set.
            Thread.Sleep(1000);
            long tick = System.Environment.TickCount64;
            Commands.SetValvesStatus(0, 1, 0, 0, 0, 0.25f, 0);
            
            float lastPressure = 0;

            while(true)
            {
                // WaitOne with a timeout serves both as the 80 ms poll delay and as the cancel
                // check.
                if (cancelEvent.WaitOne(80))
                {
                    hr = ACTestResultType.Cancel; 
                    break;
                }

                if (System.Environment.TickCount64 - tick > 60 * 1000)
                {
                    hr = ACTestResultType.OutTime;
                    break;
                }

                // In MEASURE mode the pump source pressure is used as read. Otherwise atmosphere
                // is subtracted, so the 5000 limit is compared against a relative value.
                lastPressure = this._Controller.LiquidBoard.Livedata.CtrllingPressureType == PressureType.MEASURE ? this._Controller.LiquidBoard.Livedata.PumpSourcePressure : this._Controller.LiquidBoard.Livedata.PumpSourcePressure - this._Controller.LiquidBoard.Livedata.Atmosphere;

                if (lastPressure > 5000)
                {
                    hr = ACTestResultType.Success;
                    break;
                }
            }

            // Logging mode and venting are restored on every exit path: success, cancel or
            // timeout.
            this._Controller.LiquidBoard.LiveDataRunningMode = LiveDataRunningMode.LoggingLive;
            this._Controller.SetVent();

            return hr;
        }

        /// <summary>
        /// Commands exhaust and polls every 200 ms for up to 120 s. It succeeds once the controller
        /// reports SINGLE_END and either progress has reached 100 or the derived pressure is below
        /// 50.
        /// </summary>
        private ACTestResultType Exhaust(ManualResetEvent cancelEvent)
        {
            var tick = System.Environment.TickCount64;

            var hr = ACTestResultType.Unknown;
            this._Controller.SetExhaust();

            float pressure = 0;

            while (true)
            {
                if (cancelEvent.WaitOne(200))
                {
                    hr = ACTestResultType.Cancel;
                    break;
                }

                if (System.Environment.TickCount64 - tick > 120 * 1000)
                {
                    hr = ACTestResultType.OutTime;
                    break;
                }


                pressure = this._Controller.LiquidBoard.Livedata.CtrllingPressureType == PressureType.MEASURE ? this._Controller.LiquidBoard.Livedata.PumpSourcePressure : this._Controller.LiquidBoard.Livedata.PumpSourcePressure - this._Controller.LiquidBoard.Livedata.Atmosphere;


                if (this._Controller.LiquidBoard.Livedata.CtrlStatus == ControllerRunningStatus.SINGLE_END && (this._Controller.LiquidBoard.Livedata.CtrlExecutingProgress>= 100 || pressure<50)) // 完成
                {
                    hr = ACTestResultType.Success;
                    break;
                }
            }

            return hr;
        }

        /// <summary>
        /// Commands venting and polls every 200 ms for up to 60 s until the board reports that
        /// venting has stabilised.
        /// </summary>
        private ACTestResultType Vent(ManualResetEvent cancelEvent)
        {
            var tick = System.Environment.TickCount64;
            var hr = ACTestResultType.Unknown;
            this._Controller.SetVent();

            while (true)
            {
                if (cancelEvent.WaitOne(200))
                {
                    hr = ACTestResultType.Cancel;
                    break;
                }

                if (System.Environment.TickCount64 - tick > 60 * 1000)
                {
                    hr = ACTestResultType.OutTime;
                    break;
                }

                if (this._Controller.LiquidBoard.IsVentingStabled) // 完成
                {
                    hr = ACTestResultType.Success;
                    break;
                }
            }


            return hr;
        }

        /// <summary>
        /// Outcome of a stage or run. PressureLow comes only from GetACPressureValue's timing
        /// checks.
        /// </summary>
        public enum ACTestResultType
        {
            Unknown,
            Success,
            Fail,
            OutTime,
            Cancel,

            PressureLow
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            this.tbLog.Text = string.Empty;
        }


        /// <summary>
        /// The chart receives the list object itself rather than a snapshot of it.
        /// </summary>
        private void btnChart_Click(object sender, EventArgs e)
        {
            ACTestChart frm = new ACTestChart(this.sampleList);
            frm.Show();
        }

        /// <summary>
        /// Sends a valve command built from the text box. The text must hold seven comma-separated
        /// values in the order the Commands.SetValvesStatus call takes them.
        /// </summary>
        private void btnManual_Click(object sender, EventArgs e)
        {
           var info =   this.tbManualInfo.Text.Trim();

          

            if (string.IsNullOrEmpty(info))
            {
                return;
            }

            // Spaces around the values, as in the default text, are accepted because byte.Parse
            // and float.Parse allow leading and trailing whitespace by default.
            var arr = info.Split(',', StringSplitOptions.RemoveEmptyEntries);

            if (arr.Length != 7)
            {
                return;
            }

            // The first field is parsed as a byte and the other six as floats. Text that does not
            // parse throws inside this click handler.
            var switchingValves = byte.Parse(arr[0]);
            var vInL = float.Parse(arr[1]);
            var vOutL = float.Parse(arr[2]);
            var vInH = float.Parse(arr[3]);
            var vOutH = float.Parse(arr[4]);
            var pumpValue = float.Parse(arr[5]);
            var pistonValue = float.Parse(arr[6]);

            Commands.SetValvesStatus( switchingValves,  vInL,  vOutL,  vInH,  vOutH,  pumpValue, pistonValue);
        }
    }
}
