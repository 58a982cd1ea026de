/*
 * Offers commands to disable, enable and reset the touch screen while touch input is tested in the
 * window passed in. Disable and enable act on a Plug and Play device found through WMI by its
 * name. ResetTouch re-registers the window's handle with WPF's non-public stylus input logic
 * through reflection. Reset2Touch disables the device and enables it again after two seconds.
 * Exceptions from the device and reflection calls in these handlers are logged rather than thrown.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Management;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace IXVOTRA.UI.ViewModels
{
    public class TouchTestViewModel : WindowViewModelBase
    {

        /// <summary>

               /// 禁用触控屏幕命令
        /// </summary>
        public IRelayCommand DisableTouchCommand { get; private set; }
        /// <summary>
        /// 启用触控屏幕命令
        /// </summary>

        public IRelayCommand EnableTouchCommand { get; private set; }

        /// <summary>
        /// 重置触控屏幕命令
        /// </summary>
        public IRelayCommand ResetTouchCommand { get; private set; }

        public IRelayCommand Reset2TouchCommand { get; private set; }


        /// <summary>
        /// 触控设备
        /// </summary>
        private ManagementObject _TouchDevice = null;
        /// <summary>
        /// Window whose handle and presentation source ResetTouch re-registers.
        /// </summary>
        private TouchTestWindow testWindow=null;
        public TouchTestViewModel(TouchTestWindow window)
        {
            this.testWindow = window;
            DisableTouchCommand = new RelayCommand(DisableTouch);
            EnableTouchCommand = new RelayCommand(EnableTouch);
            ResetTouchCommand = new RelayCommand(ResetTouch);
            Reset2TouchCommand = new RelayCommand(Reset2Touch);
            // Looked up once here; if no matching device is found, enabling and disabling do
            // nothing.
            GetTouchDevice();
        }
        private void ResetTouch()
        {
            try
            {
                // Null when no tablet device exists or the lookup failed, and the reset is then
                // skipped.
                object stylusLogic=GetStylusLogic();
                if (stylusLogic == null)
                {
                    return;
                }
                Type inputManager = typeof(InputManager);
                // WispLogic is a non-public WPF type, found by name in the assembly that holds
                // InputManager.
                Type wispLogic = inputManager.Assembly.GetType("System.Windows.Input.StylusWisp.WispLogic");

                WindowInteropHelper windowHelper =new WindowInteropHelper (this.testWindow);
                var source = HwndSource.FromHwnd(windowHelper.Handle);

                var unRegisterMethodInfo = wispLogic.GetMethod("UnRegisterHwndForInput", BindingFlags.NonPublic | BindingFlags.Instance);
                // The window's HwndSource is unregistered first and then registered again with the
                // current input manager and the window's presentation source.
                unRegisterMethodInfo.Invoke(stylusLogic, new object[] { source });

                var registerMethodInfo = wispLogic.GetMethod("RegisterHwndForInput", BindingFlags.NonPublic | BindingFlags.Instance);

                
                registerMethodInfo.Invoke(stylusLogic, new object[] { InputManager.Current, PresentationSource.FromVisual(this.testWindow) });
            }
            catch (Exception ex)
            {
                Obdalio.Log.LogHelper.Error(ex);
            }

        }
        /// <summary>
        /// 获取tablet的stylusLogic属性，在处理touch screen冲突时会用到。
        /// </summary>
        /// <returns></returns>
        private object GetStylusLogic()
        {
           // The non-public StylusLogic property is read only when at least one tablet device
           // exists.
           TabletDeviceCollection tabletDevices =Tablet.TabletDevices;

            try
            {
                if (tabletDevices.Count > 0)
                {
                    Type inputManager = typeof(InputManager);
                    object stylusLogic = inputManager.InvokeMember(
                        "StylusLogic",
                        BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty,
                        null,
                        InputManager.Current,
                        null);
                    return stylusLogic;
                }

            }
            catch(Exception ex)
            {
                Obdalio.Log.LogHelper.Error(ex);
            }
            return null;

            
        }

        /// <summary>
        /// Runs on the calling thread, so the two-second sleep blocks that thread between disable
        /// and enable.
        /// </summary>
        private void Reset2Touch() { 
        DisableTouch();
            System.Threading.Thread.Sleep(2000);    
            EnableTouch();
        }

        /// <summary>
        /// 启用触控屏幕
        /// </summary>
        private void EnableTouch()
        {
            if (_TouchDevice == null) return;

            try
            {
                // Calls the WMI Enable method on the device with no arguments.
                _TouchDevice.InvokeMethod("Enable", null);

            }
            catch(Exception ex)
            {
                Obdalio.Log.LogHelper.Error(ex);
            }
        }


        /// <summary>
        /// 禁用触控屏幕
        /// </summary>
        private void DisableTouch()
        {
            if (_TouchDevice == null) return;

            try
            {
                _TouchDevice.InvokeMethod("Disable", null);

            }
            catch (Exception ex)
            {
                Obdalio.Log.LogHelper.Error(ex);
            }
        }




        /// <summary>
        /// 获取触控设备
        /// </summary>
        private void GetTouchDevice()
        {
            // Enumerates every Plug and Play entity and keeps the last one whose Name exactly
            // matches the touch screen string.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher($"SELECT * FROM win32_PnPEntity");
            ManagementObjectCollection collection = searcher.Get();
            foreach (ManagementObject obj in collection)
            {
                if (Convert.ToString(obj["Name"]) == "HID-compliant touch screen")
                {
                    _TouchDevice = obj;
                }
            }
        }
    }
}
