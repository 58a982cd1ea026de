/*
 * Drives one pressure module through its command set. Initialize runs a retrying step machine: it
 * reads the firmware version to build a Feature and pick a command set, switches quartz CDP
 * sensors to absolute mode, reads the serial number and the range, and installs one or more
 * functional items on the Channel before giving the module an Id. The Feature, PMCommands and
 * PMCommParams setters copy their values into the base class, so they must be assigned through
 * these members. Atmospheric pressure moves between modules through one publish loop shared by the
 * whole process and a subscribe loop owned by each instance.
 */
using System;
using System.Threading.Tasks;
using Obdalio.Business.Methods;
using Obdalio.Business.Pressure;
using Obdalio.Business.PressureModule.Commands;
using Obdalio.Core;
using Obdalio.Log;

namespace Obdalio.Business.PressureModule
{
    /// <summary>
    /// 压力感应模块
    /// </summary>
    public class TelveriaPressureModule : PressureModule, 
        IMeasuringRateSettingMethod
        , IExtendMethod,
        IZeroMethod,
        IDisposable
    {
        /// <summary>
        /// Shared by every instance, so only one publish loop runs in the process. A second
        /// StartATMPublish while that loop is stored is ignored and keeps the first value source
        /// and callback.
        /// </summary>
        static System.Threading.CancellationTokenSource s_ATMPublishCTS;
        static Task s_ATMPublishTask;

        public bool IsAvailableAsATM { get => Channel.IsAvailableAsATM; }

        public bool AsSystemATM { get => Channel.AsSystemATM; }

        public void SetAsSystemATM(bool asATM)
        {
            Channel.SetAsSystemATM(asATM);
        }

        /// <summary>
        /// Publishes this module's own reading as the atmosphere. Each tick reads the "Filtered"
        /// variable of the selected functional item in kPa, and falls back to 100 kPa when that
        /// variable is missing or is not a TPressureVar.
        /// </summary>
        public static void StartATMPublish(Action<double> publishFunc, TelveriaPressureModule pm)
        {
            StartATMPublish(publishFunc, () =>
            {
                double atm_kPa = 100;
                if (pm.Channel.SelectedPressureFunctionalItem.VarMgr["Filtered"] is TPressureVar v)
                {
                    atm_kPa = v.Value_kPa;
                }
                return atm_kPa;
            });
        }

        /// <summary>
        /// Publishes the same fixed kPa value on every tick.
        /// </summary>
        [Obsolete]
        public static void StartATMPublish(Action<double> publishFunc, double fixedAtmosphere_kPa)
        {
            StartATMPublish(publishFunc, () =>
            {
                return fixedAtmosphere_kPa;
            });
        }

        /// <summary>
        /// Starts a loop only when no task is stored. The token source is captured in a local, so
        /// the loop keeps watching its own source even after StopATMPublish and a later Start
        /// replace the static fields. Each pass reads a value, hands it to publishFunc, then waits
        /// 500 ms, so values go out about twice a second.
        /// </summary>
        static void StartATMPublish(Action<double> publishFunc, Func<double> getAtmospherekPaFunc)
        {
            if (s_ATMPublishTask == null)
            {
                s_ATMPublishCTS = new System.Threading.CancellationTokenSource();
                var cts = s_ATMPublishCTS;
                s_ATMPublishTask = Task.Run(async () =>
                {
                    while (!cts.IsCancellationRequested)
                    {
                        // Exceptions from the value source and publishFunc are swallowed so that
                        // one failed read or publish does not end the loop.
                        try
                        {
                            double atm_kPa = (double)getAtmospherekPaFunc?.Invoke();
                            publishFunc?.Invoke(atm_kPa);
                        }
                        catch
                        {

                        }
                        await Task.Delay(500);
                    }
                });
            }
        }

        /// <summary>
        /// Requests cancellation and clears the task reference at once without waiting, so the old
        /// loop may finish one more pass. A following Start can then create a new loop.
        /// </summary>
        public static void StopATMPublish()
        {
            if (s_ATMPublishCTS != null)
            {
                s_ATMPublishCTS.Cancel();
            }
            s_ATMPublishTask = null;
        }

        /// <summary>
        /// Per-instance counterpart of the publish loop: it pulls atmosphere values from a caller's
        /// function and pushes them into this module's selected functional item.
        /// </summary>
        System.Threading.CancellationTokenSource _ATMSubCTS = null;
        Task _ATMSubTask = null;
        /// <summary>
        /// Starts only when no subscribe task is stored. The loop reads subscribeFunc and writes
        /// the value as kPa, with no wait between passes. Any exception, including a null function
        /// or a missing selected item, is swallowed, so the loop runs until cancelled.
        /// </summary>
        public void StartATMSubscribe(Func<double> subscribeFunc)
        {
            if (this._ATMSubTask == null)
            {
                this._ATMSubCTS = new System.Threading.CancellationTokenSource();
                var cts = this._ATMSubCTS;
                this._ATMSubTask = Task.Run(() =>
                {
                    while (!cts.IsCancellationRequested)
                    {
                        try
                        {
                            double atm_kPa = (double)subscribeFunc?.Invoke();
                            this.Channel.SelectedPressureFunctionalItem.UpdateAtmosphere(atm_kPa, PressureUnit.kPa);
                        }
                        catch
                        {
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Cancels the subscribe loop and clears its task so the next StartATMSubscribe creates a
        /// new one. The running loop is not awaited.
        /// </summary>
        public void StopATMSubscribe()
        {
            if (this._ATMSubCTS != null)
            {
                this._ATMSubCTS.Cancel();
            }
            this._ATMSubTask = null;
        }

        /// <summary>
        /// One-off atmosphere update in the caller's unit. It does nothing when the channel or its
        /// selected functional item is null.
        /// </summary>
        public void UpdateATMValueOnce(double atmValue, PressureUnit pUnit)
        {
            this.Channel?.SelectedPressureFunctionalItem?.UpdateAtmosphere(atmValue, pUnit);
        }

        /// <summary>
        /// Starts as the Empty command set; Initialize replaces it once the firmware version is
        /// known.
        /// </summary>
        TelveriaPressureModuleCommands _PMCommands = TelveriaPressureModuleCommands.Empty;

        /// <summary>
        /// Setting this also assigns the base Commands, so both views of the command set stay the
        /// same.
        /// </summary>
        public TelveriaPressureModuleCommands PMCommands
        {
            get => _PMCommands;
            protected set
            {
                this._PMCommands = value;
                this.Commands = value;
            }
        }

        TelveriaPressureModuleFeature _Feature = TelveriaPressureModuleFeature.Empty;
        /// <summary>
        /// Setting a feature also copies its SWVersion into the base SWVersion, so assigning Empty
        /// resets the version as well.
        /// </summary>
        public TelveriaPressureModuleFeature Feature
        {
            get => _Feature;
            protected set
            {
                this._Feature = value;
                this.SWVersion = _Feature.SWVersion;
            }
        }

        PMCommParams _PMCommParams = PMCommParams.Empty;
        /// <summary>
        /// Copied into the base CommParams on every set.
        /// </summary>
        public PMCommParams PMCommParams
        {
            get => _PMCommParams;
            protected set
            {
                this._PMCommParams = value;
                this.CommParams = value;
            }
        }

        /// <summary>
        /// True when the communication parameters use the asynchronous ASCII dispatcher.
        /// </summary>
        public bool IsBurst => this.PMCommParams.Dispatcher is Protocols.Ascii.AsyncAsciiDispatcher;

        public PMLiveData LiveData { get; set; }


        /// <summary>
        /// Milliseconds between readings, 200 by default; SetReadingRate recomputes it from seconds
        /// and count.
        /// </summary>
        int _ReadingIntervalMilliseconds = 200;
        internal int ReadingIntervalMilliseconds
        {
            get => _ReadingIntervalMilliseconds;
            private set => _ReadingIntervalMilliseconds = value;
        }

        /// <summary>
        /// Assigning the Empty values through the setters pushes them into the base Commands,
        /// CommParams and SWVersion too. The two registrations let channel code reach Zero and
        /// SetReadingRate through the channel's MethodMgr.
        /// </summary>
        public TelveriaPressureModule(string name, bool isInnerModule, AutoRangeType autoRangeType = AutoRangeType.Disabled)
            : base(name, isInnerModule, autoRangeType)
        {
            this.PMCommands = TelveriaPressureModuleCommands.Empty;
            this.PMCommParams = PMCommParams.Empty;
            this.Feature = TelveriaPressureModuleFeature.Empty;

            this.Channel.MethodMgr.Register<IZeroMethod>(this);
            this.Channel.MethodMgr.Register<IMeasuringRateSettingMethod>(this);
        }

        /// <summary>
        /// A null option means the default one.
        /// </summary>
        public TelveriaPressureModule(string name, bool isInnerModule, PressureModuleOption option)
            : this(name, isInnerModule, (option ?? new PressureModuleOption()).AutoRangeType)
        {
        }

        /// <summary>
        /// Presetting a non-empty feature lets Initialize skip the firmware query. Presetting the
        /// commands as well also skips building them from the factory.
        /// </summary>
        public void SetFeature(TelveriaPressureModuleFeature feature)
        {
            this.Feature = feature;
        }

        public void SetCommParams(PMCommParams commParams)
        {
            this.PMCommParams = commParams;
        }

        public void SetCommands(TelveriaPressureModuleCommands commands)
        {
            this.PMCommands = commands;
        }

        /// <summary>
        /// Steps of the machine: 0 obtains Feature and PMCommands, 1 puts quartz sensors in
        /// absolute mode, 10 reads the serial number, 20 reads the range and builds functional
        /// items, and int.MaxValue ends it. A pass that does not advance the step counts as a
        /// failure; the fourth failed pass in a row at the same step returns false, and any advance
        /// resets the counter.
        /// </summary>
        public override bool Initialize()
        {
            int step = 0;
            int tmpStep = step;
            int tryCount = 0;
            while (true)
            {
                switch (step)
                {
                    case 0:
                        // Try get category 
                        bool isSendSucceed = false;
                        // With no feature yet, the firmware version string is read and turned into
                        // the Feature and its matching command set. A failure, or empty
                        // parameters, leaves the step at 0 for another try.
                        if (TelveriaPressureModuleFeature.IsNullOrEmpty(this.Feature))
                        {
                            string fw;
                            if (!PMCommParams.IsNullOrEmpty(this.PMCommParams)
                                && TelveriaPressureModuleCommands.GetFirmwareVersion(this.PMCommParams, out fw))
                            {
                                this.SWVersion = new XVersion(fw);
                                this.Feature = new TelveriaPressureModuleFeature(this.SWVersion);
                                this.PMCommands = TelveriaPressureModuleCommandsFactory.GetCommands(Feature, this.PMCommParams);
                                isSendSucceed = true;
                            }
                        }
                        else
                        {
                            // With a feature already set, commands are built only when they are
                            // missing, and building them needs communication parameters.
                            if (TelveriaPressureModuleCommands.IsNullOrEmpty(this.PMCommands))
                            {
                                // Go on if got category actively.
                                if (!PMCommParams.IsNullOrEmpty(this.PMCommParams))
                                {
                                    this.PMCommands = TelveriaPressureModuleCommandsFactory.GetCommands(Feature, this.PMCommParams);
                                    isSendSucceed = true;
                                }
                            }
                            else
                                isSendSucceed = true;
                        }

                        // Quartz sensors go through step 1 first; all others go straight to the
                        // serial number.
                        if (isSendSucceed)
                        {
                            // Do something only for some models.
                            // Get sensor work mode when category is CDP
                            if (Feature.IsQuartzSensor)
                                step = 1;
                            else
                                step = 10;
                        }
                        break;
                    case 1:
                        PressureType sensorMode = PressureType.Unknown;
                        // Step 1 needs CDP commands. With any other command type, or a failed read
                        // or switch, the step stays at 1 until it runs out of tries.
                        CDPMCommands cdpc = this.PMCommands as CDPMCommands;

                        if (cdpc != null
                            && cdpc.GetSensorWorkMode(out sensorMode))
                        {
                            // A sensor already in absolute mode is left as it is. Otherwise it is
                            // switched, and the step advances only when the switch succeeds.
                            if (sensorMode == PressureType.Absolute)
                                step = 10;
                            else if (cdpc.SetSensorWorkMode(PressureType.Absolute))
                                step = 10;
                        }
                        break;
                    case 10:
                        {
                            // On success the serial number is stored; it becomes part of the Id
                            // after the loop.
                            if (this.PMCommands.GetSerialNumber(out string sn))
                            {
                                this.SN = sn;
                                step = 20;
                            }
                        }
                        break;
                    case 20:
                        // Get range and ...
                        if (this.PMCommands.GetRange(out var lrv
                            , out var urv
                            , out var p
                            , out var pt
                            , out byte accuracy))
                        {
                            // Process Measuring Variable need information of ORAN
                            this.Channel.ORANPType = pt;
                            // The 'as' cast leaves ORANPUnit null when the id does not resolve to
                            // a PressureUnit.
                            var pUnit = Units.GetUnitById(p) as PressureUnit;
                            this.Channel.ORANPUnit = pUnit;

                            // Five decimals are used for every accuracy built in this step.
                            var decimals = 5;
                            // Only DPS_EX modules that report at least one sub-range take the
                            // multi-range path. Every other case, including a failed count query,
                            // builds a single functional item from the range just read.
                            if (Feature.Category == TelveriaPressureModelCategory.DPS_EX
                                && this.PMCommands.GetMultiRangesCount(out var count)
                                && count > 0)
                            {
                                var fis = new System.Collections.Generic.List<PressureFunctionalItem>();
                                for (int i = 0; i < count; i++)
                                {
                                    // Reads each sub-range's own limits, unit, type and accuracy
                                    // code by index. The first failed read or accuracy lookup
                                    // stops the loop early.
                                    if (this.PMCommands.GetMultiRangeInfo(i
                                        , out var lrv_tmp
                                        , out var urv_tmp
                                        , out var p_tmp
                                        , out var pt_tmp
                                        , out byte accuracy_tmp))
                                    {
                                        if (!GetAccuracy(accuracy_tmp, decimals, i, out var accuracy_object))
                                        {
                                            break;
                                        }

                                        var pRange = CreatePressureRange(lrv_tmp, urv_tmp, p_tmp, pt_tmp, accuracy_object);
                                        var fi = new PressureFunctionalItem(Guid.NewGuid(), this.Channel, pRange);
                                        fis.Add(fi);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                // Every sub-range must succeed. With 3 reported and only 2 built,
                                // nothing is installed and step 20 runs again from its start.
                                if (fis.Count == count)
                                {
                                    this.Channel.SetFunctionalItems(fis.ToArray());
                                    this.Channel.IsMultirange = true;
                                    step = int.MaxValue;
                                }
                                else
                                {
                                    break;
                                }

                            }
                            else
                            {
                                // Index -1 makes GetAccuracy use the single-range accuracy command
                                // instead of a sub-range one.
                                if (!GetAccuracy(accuracy, decimals, -1, out var accuracy_object))
                                {
                                    break;
                                }

                                var pRange = CreatePressureRange(lrv, urv, pUnit, pt, accuracy_object);
                                var fi = new PressureFunctionalItem(Guid.NewGuid(),
                                    this.Channel,
                                    pRange);
                                // This one item replaces whatever functional items the channel
                                // held before.
                                this.Channel.SetFunctionalItems(new PressureFunctionalItem[] { fi });

                                step = int.MaxValue;
                            }
                        }
                        break;
                }

                // int.MaxValue is the finished marker, so it is checked before the retry
                // bookkeeping.
                if (step == int.MaxValue)
                    break;

                if (tmpStep == step)
                {
                    if ((tryCount++) > 2)
                        return false;
                }
                else
                {
                    tryCount = 0;
                    tmpStep = step;
                }
            }

            // With a serial number the Id is "PM@" followed by it. Without one, the Id is a SHA-1
            // of the client name plus each range's text and accuracy, joined by ':', written as 40
            // uppercase hex characters. That Id therefore depends only on those texts.
            if (!string.IsNullOrEmpty(this.SN))
                this.Id = $"PM@{this.SN}";
            else
            {
                var sb = new System.Text.StringBuilder();
                sb.Append(this.PMCommParams.Dispatcher.Client?.Name);
                foreach (var item in this.Channel.FunctionalItems)
                {
                    sb.Append(':');
                    sb.Append(item.Range.RangeText);
                    sb.Append(':');
                    sb.Append(item.Range.Accuracy);
                }
                var hashString = Convert.ToHexString(System.Security.Cryptography.SHA1.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(sb.ToString())));
                this.Id = $"PM@{hashString}";
            }

            // Neither result is checked, so a failed date read or clock write does not make
            // Initialize fail. The clock is set in UTC.
            this.PMCommands.GetMFRDate(out var mfrDate);

            this.PMCommands.SetRTC(System.DateTime.UtcNow);

            // Initialize Process model
            this.Channel.InitializeProcessVariableManager();
            this.Channel.InitializeProcessFunctionManager();

            return true;
        }

        /// <summary>
        /// Code 100 means the module holds its accuracy as text. That text is fetched for the given
        /// range (rangeIndex -1 for the single range) and parsed. A failed fetch returns false,
        /// while a parse failure still returns true with a TTextualAccuracy holding the raw text.
        /// Any other code maps through the fixed table to a %FS fraction, e.g. code 150 gives
        /// 0.005; a code outside the table gives NaN.
        /// </summary>
        private bool GetAccuracy(byte accuracy_int, int decimals, int rangeIndex, out TAccuracy accuracy)
        {
            accuracy = null;
            if (accuracy_int == 100)
            {
                bool isSendSucceed;
                string accString;
                if (rangeIndex == -1)
                {
                    isSendSucceed = PMCommands.GetAccuracy(out accString);
                }
                else
                {
                    isSendSucceed = PMCommands.GetMultiRangeAccuracy(rangeIndex, out accString);
                }

                if (isSendSucceed)
                    TelveriaPressureModuleAccuracy.AnalyzeAccuracy(accString, decimals, out accuracy);
                else
                    return false;
            }
            else
            {
                var accuracy_fs = TelveriaPressureModuleAccuracy.AnalyzeAccuracy(accuracy_int);
                accuracy = new TSingleAccuracy(AccuracyCategory.FS, accuracy_fs, decimals);
            }
            return true;
        }

        /// <summary>
        /// Ranges the feature judges high precision get one more digit in each of the two digit
        /// counts (5 and 7 instead of 4 and 6). Over-range limits are computed from type, unit,
        /// lower and upper values and stored in the option.
        /// </summary>
        TPressureRange CreatePressureRange(double lrv, double urv, PressureUnit pUnit, PressureType pType, TAccuracy accuracy)
        {
            int dsNum = 4;
            int msNum = 6;
            if (this.Feature.IsHighPrecision(accuracy))
            {
                dsNum = 5;
                msNum = 7;
            }

            (var orl, var ourl) = TPressureRange.CalculateOverrangeLimits(pType, pUnit, lrv, urv);
            var option = new TPressureRangeOption(dsNum, msNum);
            option.SetRangeLimit(pType, pUnit, orl, ourl);

            return new TPressureRange("InnerRange", pType, pUnit, lrv, urv, 6, accuracy, option);
        }

        /// <summary>
        /// Feature is always cleared, so the next Initialize reads the firmware again unless a
        /// feature is preset. Non-proxied modules also drop their commands and parameters, which
        /// pushes Empty into the base class.
        /// </summary>
        public override bool UnInitialize()
        {
            this.Feature = TelveriaPressureModuleFeature.Empty;
            // If this is a proxy, it can't be uninitialized.
            if (!this.PMCommands.IsProxied)
            {
                this.PMCommands = TelveriaPressureModuleCommands.Empty;
                this.PMCommParams = PMCommParams.Empty;
            }
            return base.UnInitialize();
        }

        /// <summary>
        /// The interval is seconds * 1000 / count in integer arithmetic: 1 s and 5 readings give
        /// 200 ms, and 1 s and 3 give 333. A count of 0 throws DivideByZeroException. The module is
        /// told the rate only when its feature supports rate changes in burst mode; otherwise only
        /// the local interval changes and true is returned.
        /// </summary>
        bool IMeasuringRateSettingMethod.SetReadingRate(int seconds, int count)
        {
            this.ReadingIntervalMilliseconds = seconds * 1000 / count;
            if (this.Feature.IsRateChangingSupportInBurstMode)
                return this.PMCommands.SetReadingRate(seconds, count);
            else
                return true;
        }

        /// <summary>
        /// Zeroing goes straight to the current command set with the caller's reference value.
        /// </summary>
        bool IZeroMethod.Zero(double referenceValue)
        {
            return PMCommands.Zero(referenceValue);
        }

        #region IDisposable Support
        private bool disposedValue;

        /// <summary>
        /// Only records that disposal happened; later calls do nothing further.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
