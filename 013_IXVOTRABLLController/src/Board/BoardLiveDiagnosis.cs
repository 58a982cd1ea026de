/*
 * Raises live fault flags for a control board. A derived class fills an IntExecuteParams snapshot
 * and calls InternalExecute on each pass, and that call updates the public flags. A one-shot timer
 * sets IsControlUnstable if the controller stays unstable and off target until the timer fires.
 * The unreachable-target flags are latched from the peak-to-peak change reported by the supplied
 * calculator. A periodic timer detects over-pressure by comparing the pressure last stored by
 * InternalExecute with its own previous sample, so fields are shared between the caller's thread
 * and thread-pool timer callbacks.
 */
using IXVOTRA.BLL.Controller.Calculator;
using IXVOTRA.Common.Enum;
using System;
using System.Threading;
using Obdalio.DotNetEx;

namespace IXVOTRA.BLL.Controller.Board
{
    /// <summary>
    /// 控制板进行工作过程中，常见的故障诊断提示，这里读取的全部是Board的属性，一些数据是按照Tick计算而来的。注意不要超时处理！！！
    /// </summary>
    public abstract class BoardLiveDiagnosis
    {
        /// <summary>
        /// 控制不稳定，这通常是由于泵的能力不够，或者泄漏，或进入系统的压力不够导致的
        /// </summary>
        public bool IsControlUnstable { get; protected set; }

        /// <summary>
        /// 目标压力无法达压(加压模式)
        /// </summary>
        public bool IsTargetUnreachableInPressureRiseWithPinNoEnough { get; protected set; }

        /// <summary>
        /// 目标压力无法达压(加压模式)
        /// </summary>
        public bool IsTargetUnreachableInPressureRiseWithPinEnough { get; protected set; }

        /// <summary>
        /// 目标压力无法达压(降压模式)
        /// </summary>
        public bool IsTargetUnreachableInPressureDrop { get; protected set; }

        /// <summary>
        /// 目标压力无法达压(周期方式持续上升判断)[自动泄放模式无效]
        /// </summary>
        public bool IsTargetOverPressure { get; protected set; }

        /// <summary>
        /// 故障诊断相关参数的配置信息
        /// </summary>
        public BoardLiveDiagnosisOption Option { get; protected set; }

        /// <summary>
        /// 本次诊断时，一共修改了多少kPa（受控稳定/压力上升/压力下降公用这个，只有一个就可以了）
        /// </summary>
        public float PressureChangedkPaForControlUnstable { get; protected set; } 


        #region private field

        /// <summary>
        /// 记录上一次诊断中的目标压力
        /// </summary>
        private float _LastTarget = float.NaN;

        /// <summary>
        /// 记录上一次诊断中的实测压力
        /// </summary>
        private float _LastPressure = float.NaN;

        /// <summary>
        /// 受控不稳定的计时器
        /// </summary>
        private Timer _UnstableTimer = null;

        /// <summary>
        /// 表示当前受控过程是否开始
        /// </summary>
        private bool _IsControlUnstableCheckStart = false;


        /// <summary>
        /// Over-pressure state: a lazily created, reused periodic timer, the count of consecutive
        /// rising ticks, and whether a check is armed.
        /// </summary>
        private Timer _TargetOverPressureTimer = null;
        private int _TargetOverPressureCount = 0;
        private bool _IsTargetOverPressureCheckStart = false;
        private float _LastTickPressure = float.NaN;//Timer中记录的上一次压力，数值每时每刻都在更新

        #endregion

        /// <summary>
        /// IsTargetOverPressure starts false by default value; derived classes may replace Option
        /// through its protected setter.
        /// </summary>
        public BoardLiveDiagnosis()
        {
            IsControlUnstable = false;
            IsTargetUnreachableInPressureRiseWithPinNoEnough = false;
            IsTargetUnreachableInPressureRiseWithPinEnough = false;
            IsTargetUnreachableInPressureDrop = false;

            Option = new BoardLiveDiagnosisOption();
        }

        /// <summary>
        /// 派生类可以直接执行本方法，来达到诊断的目的，传入的是带检查的Board(它必须继承了ControlBoard接口)
        /// </summary>
        /// <param name="board"></param>
        public abstract void Execute(ControlBoard board);

        #region protected method

        /// <summary>
        /// 派生类可以直接执行本方法，来达到诊断的目的，传入的是带检查的Board(它必须继承了ControlBoard接口)
        /// </summary>
        /// <param name="execParams"></param>
        protected void InternalExecute(IntExecuteParams execParams)
        {
            // Refreshed on every call before any branch; the window in seconds is truncated to
            // int, so 30.7 becomes 30.
            PressureChangedkPaForControlUnstable = (float)execParams.Calculator.CalculatePeaktoPeakPressurekPa((int)Option.PressureChangingTimeSeconds);


            bool isTargetEquals = Obdalio.DotNetEx.XMath.IsEqual(_LastTarget, execParams.Target_kPa); //检查目标值是否变化

            //受控压力不稳定的情况下，
            if (execParams.CtrlStatus == ControllerRunningStatus.Controlling && !execParams.Stable)
            {


                // The countdown is armed only once per episode, so later calls do not push it
                // back. With 0.02 %FS tolerance, a 10000 kPa span and factor 10, the band is
                // 0.02*0.01*10000*10 = 20 kPa. The default due time is 60 s * 1000 * 5 = 300000
                // ms.
                if (!_IsControlUnstableCheckStart)
                {
                    //当检查没有开始时
                    //检查波动范围，表示受控不稳定的范围
                    double checkRange = execParams.StableToleranceFS * 0.01 * execParams.RangeSpan_kPa * Option.TimesOfStability;
                    //测量值和目标值之间的差值超过检查范围！
                    if (Math.Abs(execParams.Pressure_kPa - execParams.Target_kPa) > checkRange)
                    {
                        //启动受控不稳定的计时器
                        StartUnstableTimer((int)(Option.StandardTimeSeconds * 1000 * Option.TimesOfStandardTime));
                    }
                }

                //压力低于设定值过多
                if (execParams.Pressure_kPa < execParams.Target_kPa - Option.PressureLessThanTarget_KPa)
                {
                    //正常情况下，应该上升的kPa
                    var oughtToBeRaisedkPa = execParams.SlewRatekPaPerSeconds * Option.PressureChangingTimeSeconds * Option.ControlSlewRateRatio;
                    // This overload counts only Controlling samples. At 10 kPa/s with the defaults
                    // (30 s, ratio 0.5), the expected rise is 150 kPa, and any smaller change
                    // latches a rise flag. Nothing in this branch clears the flags.
                    var changedkPa = execParams.Calculator.CalculatePeaktoPeakPressurekPa((int)Option.PressureChangingTimeSeconds, ControllerRunningStatus.Controlling);

                    //压力变化小于应该上升值之半
                    if (changedkPa < oughtToBeRaisedkPa)
                    {
                        // Both rise flags can end up true if the inlet-supply report changes
                        // between calls, because neither is cleared here.
                        if (execParams.IsPinPressureEnough)
                        {
                            //目标无法上升，且PIN口压力供给足够(可以认为，降不下去，消耗空气能降下去；这个不会导致报警)
                            IsTargetUnreachableInPressureRiseWithPinEnough = true;
                        }
                        else
                        {
                            //目标无法上升，且PIN口压力供给不足(可以认为，升不起来；这个会导致报警)
                            IsTargetUnreachableInPressureRiseWithPinNoEnough = true;
                        }
                    }
                }
                else if (execParams.Pressure_kPa > execParams.Target_kPa + Option.PressureMoreThanTarget_KPa)
                {
                    //压力大于设定值过多
                    //正常情况下，应该下降的kPa
                    var oughtToBeLowerkPa = execParams.SlewRatekPaPerSeconds * Option.PressureChangingTimeSeconds * Option.ControlSlewRateRatio;
                    // Mirrors the rise check for pressure more than 50 kPa (default) above target,
                    // with the same expected change and the same latching.
                    var changedkPa = execParams.Calculator.CalculatePeaktoPeakPressurekPa((int)Option.PressureChangingTimeSeconds, ControllerRunningStatus.Controlling);

                    //压力变化小于应该下降值之半
                    if (changedkPa < oughtToBeLowerkPa)
                    {
                        //目标无法下降(可以认为，降不下去，消耗空气能降下去；这个不会导致报警)
                        IsTargetUnreachableInPressureDrop = true;
                    }
                }
            }
            else
            {
                //这个时候表示仪表不在受控了,复位受控不稳定的计时器
                if (_IsControlUnstableCheckStart)
                {
                    // StopUnstableTimer also clears IsControlUnstable.
                    StopUnstableTimer();
                }

                //压力的诊断信息清空
                IsTargetUnreachableInPressureRiseWithPinEnough = false;
                // This branch is the only place the three unreachable flags are reset; being
                // Stable while still Controlling also lands here.
                IsTargetUnreachableInPressureRiseWithPinNoEnough = false;
                IsTargetUnreachableInPressureDrop = false;
            }

            //压力过度的检查，只有在受控状态才进行检测，且只有在当前未检测出为压力过度时才进行检查
            if (execParams.CtrlStatus == ControllerRunningStatus.Controlling)
            {
                // Once IsTargetOverPressure is latched, no new check arms, so the flag stays set
                // until status leaves Controlling.
                if(!IsTargetOverPressure && !_IsTargetOverPressureCheckStart)
                {
                    // With the default delta of 1000 kPa and a 5000 kPa target, pressure must
                    // exceed 6000 kPa to arm the check.
                    if (execParams.Pressure_kPa > execParams.Target_kPa + Option.TargetOverPressure_Delta__kPa)
                    {
                        StartTargetOverPressureTimer(Option.TargetOverPressure_CheckPeriodMilliseconds,execParams.Pressure_kPa);
                    }
                }
            }
            else
            {
                //不在受控中，一切都没有什么意义了
                if (_IsTargetOverPressureCheckStart)
                    StoptTargetOverPressureTimer();
            }


            //以上逻辑都处理完了，记录本次值为上一次值，作为下次诊断的参考
            _LastTarget = execParams.Target_kPa;
            // The over-pressure tick reads this value. If InternalExecute is not called between
            // two ticks, the tick sees no rise and ends the check.
            _LastPressure = execParams.Pressure_kPa;
        }

        /// <summary>
        /// Each start clears IsControlUnstable and re-arms the timer as one-shot (period -1),
        /// overriding any pending countdown. The mark set below stops InternalExecute from
        /// restarting it.
        /// </summary>
        protected void StartUnstableTimer(int dueTimeMilliseconds)
        {
            if (_UnstableTimer == null)
            {
                _UnstableTimer = new Timer(new TimerCallback(UnstableTimer_Tick));
            }

            //不用考虑配置需要更改的情况了，通过实例的生命周期来控制，下面的就直接关掉了
            IsControlUnstable = false;

            //延后X分钟（配置中可调整）复位计时器
            _UnstableTimer.Change(dueTimeMilliseconds, -1);//只计时一次

            _IsControlUnstableCheckStart = true;
        }

        /// <summary>
        /// Runs on a thread-pool thread; the flag and the running mark stay set until
        /// StopUnstableTimer.
        /// </summary>
        private void UnstableTimer_Tick(object state)
        {
            IsControlUnstable = true;
            //不设置停止计时器，由外部条件触发中断
        }

        /// <summary>
        /// The null-conditional call lets this run before the timer exists. Clearing the running
        /// mark lets the next unstable pass start a fresh countdown.
        /// </summary>
        protected void StopUnstableTimer()
        {
            IsControlUnstable = false;
            _UnstableTimer?.Change(-1, -1);//停止计时中断
            _IsControlUnstableCheckStart = false;
        }

        /// <summary>
        /// TargetOverPressure的一些标准计时器
        /// </summary>
        /// <param name="periodMilliseconds"></param>
        /// <param name="pressure_kPa"></param>
        protected void StartTargetOverPressureTimer(int periodMilliseconds,float pressure_kPa)
        {
            if(_TargetOverPressureTimer == null)
            {
                _TargetOverPressureTimer = new Timer(new TimerCallback(TargetOverPressureTimer_Tick));
            }

            // The pressure that armed the check is the first baseline; the first tick fires after
            // one full period.
            _LastTickPressure = pressure_kPa;
            IsTargetOverPressure = false;
            _TargetOverPressureCount = 0;
            _TargetOverPressureTimer.Change(periodMilliseconds, periodMilliseconds);//周期计时
            _IsTargetOverPressureCheckStart = true;
        }

        /// <summary>
        /// 在计时器的周期内检查是否压力持续上升
        /// </summary>
        /// <param name="state"></param>
        private void TargetOverPressureTimer_Tick(object state)
        {
            // Only a strict rise counts; equal, lower or NaN values end the check. With the
            // defaults (1000 ms, count 5), pressure must rise on five consecutive ticks, about 5
            // s.
            if(_LastPressure > _LastTickPressure)
            {
                //持续上升
                //计数累增
                _TargetOverPressureCount++;

                if (_TargetOverPressureCount >= Option.TargetOverPressure_CheckCount)
                {
                    // The armed mark stays set here; InternalExecute will not rearm while the flag
                    // is true anyway.
                    IsTargetOverPressure = true;
                    //停止计时器={目标超压且被停止了}
                    _TargetOverPressureTimer?.Change(-1, -1);//停止计时中断
                }
            }
            else
            {
                //无持续上升，计时器停止
                _TargetOverPressureTimer?.Change(-1, -1);//停止计时中断
                // Clearing the mark lets a later call rearm if pressure is still above the
                // threshold; IsTargetOverPressure is not touched.
                _TargetOverPressureCount = 0;
                _IsTargetOverPressureCheckStart = false;
            }

            // Each tick compares against the previous tick's sample, not the arming pressure.
            _LastTickPressure = _LastPressure;
        }
        /// <summary>
        /// Full reset used when status leaves Controlling.
        /// </summary>
        protected void StoptTargetOverPressureTimer()
        {
            IsTargetOverPressure = false;
            _TargetOverPressureCount = 0;
            _TargetOverPressureTimer?.Change(-1, -1);//停止计时中断
            _IsTargetOverPressureCheckStart = false;
        }

        #endregion //protected method

        /// <summary>
        /// 诊断时所需的参数，使用ControlBoard接口的属性无法满足需求，需要派生类实现本接口来提供数据
        /// </summary>
        protected class IntExecuteParams
        {
            /// <summary>
            /// 用于计算达压情况的实例
            /// </summary>
            public PressureChangeRateCalculator Calculator { get; set; }
            /// <summary>
            /// Any status other than Controlling resets every check.
            /// </summary>
            public ControllerRunningStatus CtrlStatus { get; set; }
            public float Target_kPa { get; set; }
            public float Pressure_kPa { get; set; }
            public bool IsPinPressureEnough { get; set; }
            public double RangeSpan_kPa { get; set; }
            public bool Stable { get; set; }
            /// <summary>
            /// Percent of full scale; it is multiplied by 0.01 and RangeSpan_kPa to get kPa.
            /// </summary>
            public double StableToleranceFS { get; set; }
            public double SlewRatekPaPerSeconds { get; set; }
        }
    }
}
