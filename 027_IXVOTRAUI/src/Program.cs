/*
 * Entry point of the UI process. Main takes a named mutex to allow one instance at a time. It then
 * sets up logging, client sync, custom pressure units, the application object, exception logging,
 * settings, the database and an exit watcher, and finally opens the first window. Unhandled
 * exceptions on the dispatcher, in unobserved tasks and in the app domain are all logged; only the
 * dispatcher ones are marked handled so the UI keeps running.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows;
using Configuration;
using System.Threading.Tasks;
using IXVOTRA.Common;
using IXVOTRA.NngClient;
using IXVOTRA.NngClient.API.Module;
using System.Management;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using Obdalio.OS;
using Obdalio.Log;
using IXVOTRA.DataCenter.Data.DB;

#nullable enable
namespace IXVOTRA.UI
{
    class Program
    {
        static AppInitializer appInitializer = new AppInitializer();
        // 并发对象
        static Mutex mutex = null;

        [STAThread]
        static void Main(params string[] args)
        {
            mutex = new Mutex(false, "IXVOTRA");
            // Waits up to 5 seconds for the named mutex; if another process still holds it, this
            // instance returns without starting anything.
            var hasHandle = mutex.WaitOne(5000);
            if (hasHandle == false)
            {
                return;
            }
            try
            {
                // 加载log配置信息
                try
                {
                    // Logging setup errors are swallowed, so startup continues with whatever
                    // logging configuration is in place.
                    Obdalio.Log.LogHelper.CreateConfigFileLogger("nlog.config");
                    LogManager.Configuration.Variables["DynamicAddress"] = ConfigDefine.Path_logs;
                }
                catch { }

                // Turns on WPF's pointer-message touch stack; the switch is set before any window
                // is created so input initialization sees it.
                AppContext.SetSwitch("Switch.System.Windows.Input.Stylus.EnablePointerSupport", true);

                // 同步客户端信息，防止再次调用同步接口阻塞等待2s超时
                ClientManager.InitializeSync();
                var GlobalpressureUnit = Obdalio.Core.PressureUnit.kPa;
                // Custom pressure units are read and registered before the application initializer
                // and settings initialization run.
                var customizedPressureUnit = ModuleAPI.GetCustomPressurUnitList();
                ModuleAPI.RegisterPressureCustomUnits(customizedPressureUnit);
                appInitializer.Initialize();
                // Current_Startup is called directly rather than through the Startup event, with a
                // null argument it never reads; it uses Application.Current, so the application
                // object must exist by this point.
                Current_Startup(System.Windows.Application.Current, null!);
                System.Windows.Application.Current.Exit += Current_Exit;
                appInitializer.SettingsInitialize();

                // 数据库初始化
                DataBase.Initialize();
                // 创建程序退出观察者
                var exitWatcher = new ApplicationExitWatcher("IXVOTRA.UI");
                // ExitApplication is handed to the watcher as the callback that ends the process.
                exitWatcher.Start(ExitApplication);

                // Forces "." as the decimal separator on this thread's cultures so number
                // formatting and parsing match regardless of the system locale.
                Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator = ".";
                Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator = ".";

                LogHelper.Info($"UI init finish");
                // With a debugger attached the self-test window is skipped and MainWindow opens
                // directly; otherwise SelfTestWindow runs and opens MainWindow itself.
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    MainWindow mainWindow = new MainWindow(null);
                    mainWindow.ShowDialog();
                }
                else
                {
                    SelfTestWindow selftest = new SelfTestWindow();
                    selftest.ShowDialog();
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            finally
            {
                // Released on the same thread that acquired it, after the first window's modal
                // loop has ended or startup failed.
                mutex.ReleaseMutex();
            }
        }
        static void InitializeTouchDevice()
        {
            Task.Run(() =>
            {
                while (true)
                {
                    if (TouchDeviceManager.Instance.InitializeTouchDevice())
                    {
                        TouchDeviceManager.Instance.StarWatch();
                        AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;
                        return;
                    }
                    Thread.Sleep(3000);
                }
            });
        }

        /// <summary>
        /// The handler unsubscribes before logging so an exception raised while logging does not
        /// re-enter it, then in finally removes and re-adds itself, leaving exactly one
        /// subscription.
        /// </summary>
        private static void CurrentDomain_FirstChanceException(object? sender, System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs e)
        {
            AppDomain.CurrentDomain.FirstChanceException -= CurrentDomain_FirstChanceException;
            try
            {
                LogHelper.Error(e.Exception);
            }
            catch(Exception ex) 
            {
                LogHelper.Error(ex);
            }
            finally
            {
                AppDomain.CurrentDomain.FirstChanceException -= CurrentDomain_FirstChanceException;
                AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;
            }
        }

        private static void Current_Startup(object sender, StartupEventArgs e)
        {
            System.Windows.Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            // These handlers are only attached once this method runs.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        private static void Current_Exit(object sender, ExitEventArgs e)
        {
            LogHelper.Warn("Current App Exit");
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The message gets an "App Exception Will Exit" prefix when the runtime is
            // terminating; a non-Exception object is appended through its own string form.
            if (e.IsTerminating)
            {
                stringBuilder.Append($"App Exception Will Exit");
            }
            if (e.ExceptionObject is Exception)
            {
                stringBuilder.Append((e.ExceptionObject as Exception).ToString());
            }
            else
            {
                stringBuilder.Append(e.ExceptionObject);
            }
            LogHelper.Error($"CurrentDomain_UnhandledException : {stringBuilder.ToString()} ");
        }

        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Falls back to the method's name when there is no exception text to log.
            LogHelper.Error(e?.Exception?.ToString() ?? nameof(TaskScheduler_UnobservedTaskException));
        }

        private static void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception is System.ComponentModel.Win32Exception we)
            {
                LogHelper.Error($"{nameof(System.ComponentModel.Win32Exception)}_NativeErrorCode:{we.NativeErrorCode}");
            }
            LogHelper.Error(e?.Exception?.ToString() ?? nameof(Current_DispatcherUnhandledException));
            // Marking the exception handled keeps the dispatcher running instead of terminating
            // the application; a Win32Exception also logs its native error code first.
            e.Handled = true;
        }

        private static void ExitApplication()
        {
            LogHelper.Warn($"ApplicationExitWatcher Exit");
            // Ends the process with exit code 0 immediately, even while modal windows are open.
            Environment.Exit(0);
        }

        private static ManagementObject _TouchDevice = null;
        private static void TouchDevice()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Name FROM win32_PnPEntity");
                foreach (ManagementObject device in searcher.Get())
                {
                    if (Convert.ToString(device["Name"]) == "HID-compliant touch screen")
                    {
                        _TouchDevice = device;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _TouchDevice = null;
                LogHelper.Error(ex);
            }
            Thread.Sleep(5000);
        }
    }
}
