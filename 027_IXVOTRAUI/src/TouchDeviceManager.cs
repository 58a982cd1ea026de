/*
 * Lazily created singleton that finds the touch screen through WMI and can reset it by disabling
 * and then re-enabling the device. Resets are serialized by a lock. ResetTick records the last
 * successful init or reset, so FirstChanceExceptionReset can skip resets that come within 5
 * seconds of it. StarWatch runs a background loop that logs when the touch tablet count drops
 * below 2.
 */
using IXVOTRA.NngClient.API;
using System;
using System.Linq;
using System.Management;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace IXVOTRA.UI
{
    public class TouchDeviceManager
    {
        public static TouchDeviceManager Instance
        {
            get 
            {
                return _Instance.Value;
            }
        }

        private ManagementObject _TouchDevice = null;
        private bool firstResetFlag = false;
        object lockRestObj = new object();
        long ResetTick = 0;
        private TouchDeviceManager() 
        {
            _TouchDevice = GetTouchDevice();
        }

        /// <summary>
        /// Returns the first Plug and Play entity named "HID-compliant touch screen", or null when
        /// none matches or the WMI query throws.
        /// </summary>
        private ManagementObject GetTouchDevice()
        {
            ManagementObject? touchDevice = null;
            try
            {
                #region 搜索
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM win32_PnPEntity");
                foreach (ManagementObject device in searcher.Get())
                {
                    if (Convert.ToString(device["Name"]) == "HID-compliant touch screen")
                    {
                        touchDevice = device;
                        break;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                touchDevice = null;
                Obdalio.Log.LogHelper.Error(ex);
            }
            return touchDevice;
        }
        /// <summary>
        /// Resets the device, waits 3 seconds, then queries it again so the Status read comes from
        /// a fresh object; returns true only when Status is "OK", which also stamps ResetTick.
        /// </summary>
        public bool InitializeTouchDevice()
        {
            if (_TouchDevice == null)
            {
                _TouchDevice = GetTouchDevice();
            }
            if (_TouchDevice != null)
            {
                ResetTouchDevice();
                Thread.Sleep(3000);

                _TouchDevice = GetTouchDevice();
                if (_TouchDevice != null)
                {
                    var processStarted = false;
                    {
                        foreach (PropertyData p in _TouchDevice.Properties)
                        {
                            if (p.Name.Trim() == "Status")
                            {
                                if (p?.Value?.ToString().Trim() == "OK")
                                {
                                    ResetTick = Environment.TickCount64;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        public void StarWatch()
        {
            Task.Run(() =>
            {
                while (true)
                {
                    TouchTabletCollection TTCollection = new TouchTabletCollection();
                    // A null collection compares as false here, so only a real count below 2 is
                    // logged; the check repeats every 2 seconds without end.
                    if (TTCollection?.Count < 2)
                    {
                        Obdalio.Log.LogHelper.Error($"{nameof(TouchTabletCollection)}.{nameof(TTCollection.Count)}: {TTCollection?.Count}");
                    }
                    Thread.Sleep(2000);
                }
            });
        }

        public void ResetTouchDevice()
        {
            // The lock keeps disable/enable pairs from two threads from interleaving; each reset
            // holds it for about 2 seconds.
            lock (lockRestObj)
            {
                if (_TouchDevice == null)
                    return;
                DisableTouch();
                Thread.Sleep(2000);
                EnableTouch();
            }
        }

        private void EnableTouch()
        {
            try
            {
                // Any failure to enable is ignored, as is a failure to disable below.
                _TouchDevice.InvokeMethod("Enable", null);
            }
            catch (Exception ex)
            {

            }
        }
        private void DisableTouch()
        {
            try
            {
                _TouchDevice.InvokeMethod("Disable", null);
            }
            catch (Exception ex)
            {

            }
        }

        public void FirstChanceExceptionReset()
        {
            // Example: with ResetTick at 10000, a call at 14000 does nothing, while one at 16000
            // resets. Wait blocks the caller for the reset plus a 3-second settle, roughly 5
            // seconds.
            if (Environment.TickCount64 - ResetTick > 5000)
            {
                Task.Run(() =>
                {
                    ResetTouchDevice();
                    Thread.Sleep(3000);
                    ResetTick = Environment.TickCount64;

                }).Wait();
            }
        }

        private static readonly Lazy<TouchDeviceManager> _Instance =
                new Lazy<TouchDeviceManager>(() => new TouchDeviceManager());
    }
}
