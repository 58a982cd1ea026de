/*
 * Drives one pressure module over a serial client through a status loop. Offline or Unavailable
 * moves to Trying when polled, or to Scanning otherwise; Scanning probes the baud rate and
 * firmware version; Trying stops any burst, sets the baud rate, initializes and starts burst
 * reading; Running reads live data every cycle and pushes it into the module's channel. Live data
 * comes from the dispatcher's latest burst line, parsed by ParseBurstText, or from a direct ReadPV
 * call when the dispatcher is not asynchronous. In Running, more than 2000 ms without data
 * triggers a firmware-version probe, which decides between staying up and going Offline and
 * stopping.
 */
using System.Globalization;
using System.Text;
using Obdalio.Business.PressureModule.Commands;
using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;
using Obdalio.Core;
using Obdalio.Log;
using Obdalio.Protocols.Ascii;

namespace Obdalio.Business.PressureModule
{
    public class PMDirectConnectionService : BaseModuleDirectConnectionService, IDisposable
    {
        /// <summary>
        /// Setting PModule also assigns base.Module, so both refer to the same module object;
        /// assign through this setter rather than the field.
        /// </summary>
        public TelveriaPressureModule PModule
        {
            get => _PModule;
            protected set
            {
                _PModule = value;
                base.Module = value;
            }
        }
        private TelveriaPressureModule _PModule;

        /// <summary>
        /// Fixed at true, so the constructor builds an AsyncAsciiDispatcher and Trying starts burst
        /// reading.
        /// </summary>
        private readonly bool _IsBurstReading = true;

        /// <summary>
        /// Creates the module with a feature for the given version and comm params at address 255,
        /// not proxied. The two branches differ only in the dispatcher type, which GetLiveData
        /// later tests to pick burst or direct reading.
        /// </summary>
        public PMDirectConnectionService(string moduleMame, XSerialClient client, XVersion version, bool isInnerModule) : base(client.Name, true)
        {
            PModule = new TelveriaPressureModule(moduleMame, isInnerModule);
            var feature = new TelveriaPressureModuleFeature(version);
            PModule.SetFeature(feature);
            if (_IsBurstReading)
            {

                var dispatcher= new AsyncAsciiDispatcher(client);
                PModule.SetCommParams(new PMCommParams(dispatcher, 255, false));
            }
            else
            {
                var dispatcher = new AsciiDispatcher(client);
                PModule.SetCommParams(new PMCommParams(dispatcher, 255, false));
            }
        }

        protected override void OnRunning()
        {
            // tryingCounter counts failed Initialize calls in Trying; lastLiveDataTmp is the tick
            // of the last good live data and feeds the 2000 ms silence check.
            int tryingCounter = 0;
            long lastLiveDataTmp = Environment.TickCount64;
            bool skipIntervalDelay = false;
            while (!_CancellationToken.IsCancellationRequested)
            {
                try
                {
                    switch (PModule.ModuleStatus)
                    {
                        case ModuleStatus.Offline:
                        case ModuleStatus.Unavailable:
                            {
                                // When polled, the module skips Scanning and goes straight to
                                // Trying with a fresh retry count.
                                if (IsPolled)    // auto polling when subscribed
                                {
                                    tryingCounter = 0;
                                    PModule.SetModuleStatus(ModuleStatus.Trying);
                                }
                                else
                                    PModule.SetModuleStatus(ModuleStatus.Scanning);
                                break;
                            }
                        case ModuleStatus.Scanning:
                            {
                                // Scanning stays in place until OnPolling both matches the baud
                                // rate and reads a valid firmware version.
                                if (OnPolling())
                                {
                                    tryingCounter = 0;
                                    PModule.SetModuleStatus(ModuleStatus.Trying);
                                }
                                break;
                            }
                        case ModuleStatus.Trying:
                            {
                                // The order is stop burst, change to the feature's baud rate, then
                                // Initialize; burst reading is restarted only after Initialize
                                // succeeds.
                                TelveriaPressureModuleCommands.StopBurstReading(PModule.PMCommParams);
                                TelveriaPressureModuleCommands.ChangeBaudRate(PModule.Feature.Category, PModule.PMCommParams, PModule.Feature.Baudrate);
                                if (PModule.Initialize())
                                {
                                    skipIntervalDelay=false;

                                    bool startRunning = true;
                                    if (_IsBurstReading)
                                    {
                                        // If burst reading cannot start, the status stays Trying
                                        // and the whole sequence repeats on the next loop pass.
                                        if (!PModule.PMCommands.StartBurstReading())
                                        {
                                            skipIntervalDelay = true;
                                            startRunning = false;
                                        }
                                    }

                                    if (startRunning)
                                    {
                                        // Resetting the tick here gives Running a full 2000 ms
                                        // before its first silence check.
                                        lastLiveDataTmp = Environment.TickCount64;
                                        PModule.SetModuleStatus(ModuleStatus.Running);
                                    }
                                }
                                else
                                {
                                    // Pre-increment: the first three failures stay in Trying and
                                    // the fourth (counter 4 > 3) sets Offline. From Offline, a
                                    // polled module returns to Trying with the counter reset.
                                    if (++tryingCounter > 3)
                                    {
                                        PModule.SetModuleStatus(ModuleStatus.Offline);
                                    }
                                }
                                break;
                            }
                        case ModuleStatus.Running:
                            {
                                long nowDataTmp = Environment.TickCount64;
                                // get live data
                                PModule.AsyncCommandMgr.ExecuteSingle();
                                if (GetLiveData(out PMLiveData liveData))
                                {
                                    PModule.LiveData = liveData;
                                    // The pressure value is passed for both value arguments of
                                    // SetProcessValues, together with the channel's ORANPType and
                                    // the parsed unit.
                                    PModule.Channel.SetProcessValues(PModule.Channel.ORANPType, liveData.PressureUnit, liveData.Pressure, liveData.Pressure);
                                    lastLiveDataTmp = Environment.TickCount64;
                                }
                                else
                                {
                                    // Example: last data at tick 10000 and now 12100 gives 2100 >
                                    // 2000, so the firmware version is queried. A failed query
                                    // sets Offline and calls Stop; a successful one restarts the
                                    // 2000 ms window.
                                    if (Environment.TickCount64 - lastLiveDataTmp > 2000)
                                    {
                                        LogHelper.Warn($"{PModule.Name},{PModule.SWVersion}: > 2000 ms");
                                        // check module offline?
                                        if (!TelveriaPressureModuleCommands.GetFirmwareVersion(PModule.PMCommParams, out var version))
                                        {
                                            PModule.SetModuleStatus(ModuleStatus.Offline);
                                            LogHelper.Warn($"{PModule.Name},{PModule.SWVersion}: exit thread!");
                                            Stop();
                                        }
                                        else
                                        {
                                            LogHelper.Warn($"{PModule.Name},{PModule.SWVersion}: GetFirmwareVersion!");
                                            lastLiveDataTmp = Environment.TickCount64; // incase continuous reading
                                        }
                                    }
                                }

                                // skipIntervalDelay is cleared on each successful Initialize
                                // before Running is set. It selects the fixed
                                // _RunningIntervalMilliseconds wait instead of the module's
                                // reading interval.
                                if (skipIntervalDelay)
                                    _RunningInervalEvent?.WaitOne(_RunningIntervalMilliseconds);
                                else
                                {
                                    // The cycle's own cost is subtracted so cycles start about
                                    // every ReadingIntervalMilliseconds. With 500 ms and a 120 ms
                                    // cycle the wait is 380 ms; a 600 ms cycle gives -100, which
                                    // is clamped to 0.
                                    long costTime = Environment.TickCount64 - nowDataTmp;
                                    int delay = (int)(PModule.ReadingIntervalMilliseconds - costTime);
                                    if (delay < 0) delay = 0;
                                    _RunningInervalEvent?.WaitOne(delay);
                                }
                                break;
                            }
                        default:
                            break;
                    }
                }
                catch (Exception)
                {
                    LogHelper.Error($"{PModule.Name},{PModule.SWVersion}: exit thread because an exception!");
                }
            }
        }

        /// <summary>
        /// The loop limit of 1 means the body runs once per call. A MatchBaudRate result of 0 or
        /// less power-cycles the module with 1000 ms off and returns false, so Scanning retries on
        /// the next pass. A positive result with a valid version text installs a feature for that
        /// firmware and returns true.
        /// </summary>
        private bool OnPolling()
        {
            int tryingCounter = 0;
            int result = 0;
            string versionText = string.Empty;
            while (tryingCounter++ < 1)
            {
                result = TelveriaPressureModuleCommands.MatchBaudRate(PModule.PMCommParams, out versionText);
                if (result <= 0)
                {
                    // power off
                    PModule.PowerOff();
                    Thread.Sleep(1000);
                    // power on
                    PModule.PowerOn();
                }
                else
                    break;
            }

            if (result > 0)
            {
                var fw = new XVersion(versionText);
                if (XVersion.IsValid(fw))
                {
                    PModule.SetFeature(new TelveriaPressureModuleFeature(fw));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true with parsed data on success, false otherwise, with kPa as the fallback
        /// unit. In the burst path only a line starting with "*P" counts, a missing line leaves all
        /// five values NaN, and exceptions are not caught here but reach OnRunning's handler. In
        /// the ReadPV path, exceptions are logged and treated as no data.
        /// </summary>
        private bool GetLiveData(out PMLiveData liveData)
        {
            // PV TCPV RAWP RTP TMPT
            float[] pv = new float[5] { float.NaN, float.NaN, float.NaN, float.NaN, float.NaN };
            string unitText = string.Empty;
            if (PModule.CommParams.Dispatcher is AsyncAsciiDispatcher dispatcher)
            {
                var burstText = dispatcher.ReadLastBurstData(true);
                if (!string.IsNullOrEmpty(burstText) && burstText.StartsWith("*P"))
                {
                    ParseBurstText(burstText, out pv, out unitText);
                    // The unit name is mapped back through TelveriaPressureModuleUnitMap. If the
                    // result is not a PressureUnit, the as-cast yields null and PMLiveData falls
                    // back to kPa.
                    var pUnit = TelveriaPressureModuleUnitMap.GetUnitByCommandsPUnitName(unitText) as PressureUnit;
                    liveData = new PMLiveData(pv, pUnit!);
                    return true;
                }
            }
            else
            {
                try
                {
                    if (PModule.PMCommands.ReadPV(out pv, out unitText))
                    {
                        var pUnit = TelveriaPressureModuleUnitMap.GetUnitByCommandsPUnitName(unitText) as PressureUnit;
                        liveData = new PMLiveData(pv, pUnit!);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            }
            liveData = new PMLiveData(pv, PressureUnit.kPa);
            return false;
        }

        /// <summary>
        /// Example: "*P 12.345 KPA:12.3:12.4:25.0:25.1" drops "*P", trims and splits on ':'. The
        /// first group gives pv[0] = 12.345 and unitText "KPA", and groups 1 to 4 give pv[1..4].
        /// </summary>
        private static void ParseBurstText(string burstText, out float[] pv, out string unitText)
        {
            pv = new float[5] { float.NaN, float.NaN, float.NaN, float.NaN, float.NaN };
            unitText = string.Empty;
            string str = burstText.Substring(2).Trim();
            var groups = str.Split(':');
            StringBuilder sbTemp = new StringBuilder();
            // The first group keeps only leading '-', '.' and digits. The first other character
            // starts the unit text, which is trimmed and cut at its first space, so "12.3 KPA G"
            // yields "KPA"; an all-numeric group leaves unitText empty.
            int len = groups[0].Length;
            for (int i = 0; i < len; i++)
            {
                char ch = groups[0][i];
                if (ch == '-' || ch == '.' || (ch >= '0' && ch <= '9'))
                    sbTemp.Append(ch);
                else
                {
                    // extract unit text
                    unitText = groups[0].Substring(i).Trim();
                    if (!string.IsNullOrEmpty(unitText))
                    {
                        // Remove spaces and other units on the right side
                        int index = unitText.IndexOf(' ');
                        if (index != -1)
                            unitText = unitText.Substring(0, index);
                    }
                    break;
                }
            }
            // TryParse writes 0 into the slot when the text is empty or not a number, so a value
            // that failed to parse reads as 0, not NaN.
            float.TryParse(sbTemp.ToString(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pv[0]);
            // With fewer than five groups, pv[1..4] stay NaN; groups past the fifth are ignored.
            if (groups.Length >= 5)
            {
                for (int j = 1; j < 5; j++)
                {
                    sbTemp = new StringBuilder();
                    len = groups[j].Length;
                    // Here non-numeric characters are dropped anywhere in the group instead of
                    // ending the scan, so "12.3kPa" gives 12.3.
                    for (int i = 0; i < len; i++)
                    {
                        char ch = groups[j][i];
                        if (ch == '-' || ch == '.' || (ch >= '0' && ch <= '9'))
                            sbTemp.Append(ch);
                    }
                    float.TryParse(sbTemp.ToString(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pv[j]);
                }
            }
        }

        #region IDisposable

        /// <summary>
        /// Set on the first Dispose, so base.Unitialize runs at most once however often Dispose is
        /// called.
        /// </summary>
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    base.Unitialize();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
