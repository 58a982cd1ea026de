/*
 * Process entry point: it blocks a second instance, loads configuration, builds the controller,
 * starts background monitors, then runs a message loop with no main form until exit.
 * InitializeController is shared by startup and by ControllerManager's reconnection loop. Its
 * isFirstInitialization flag limits platform setup, self-test, config backup and the exit watcher
 * to startup. Each call installs a new controller and a new main form matched to its type.
 */
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Gas;
using IXVOTRA.BLL.Controller.Liquid;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.BLL.Gas;
using IXVOTRA.BLL.Liquid;
using IXVOTRA.BLL.NngService;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.OperatingData;
using IXVOTRA.Platform;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Obdalio.Business.PressureModule;
using Obdalio.Core;
using Obdalio.Log;
using NLog.Layouts;
using Obdalio.OS;
using Obdalio.OS.Native;

namespace IXVOTRA.BLL
{
    internal static class Program
    {
        private static Mutex s_SingleInstanceMutex;
        private static BaseController s_Controller;
        internal static BaseController Controller => s_Controller;
        private static Form s_MainForm;
        [STAThread]
        static void Main()
        {
            string mutexName = "IXVOTRA.BLL.exe";
            bool isFirstInstance = false;
            try
            {
                // The named mutex is owned only by the first process; a later launch sees
                // isFirstInstance false and returns.
                s_SingleInstanceMutex = new Mutex(true, mutexName, out isFirstInstance);
                if (!isFirstInstance)
                    return;

                ApplicationConfiguration.Initialize();
                try
                {
                    LogHelper.CreateConfigFileLogger("nlog.config");
                    // Logging setup failures are swallowed so startup continues without a
                    // configured logger.
                    LogManager.Configuration.Variables["DynamicAddress"] = new SimpleLayout(ConfigDefine.Path_logs);
                }
                catch { }

                IXVOTRAEnvironment.SystemStatus = SystemStatus.Starting;
                MfrConfigManager.LoadProduct();
                UserConfigManager.LoadConfig();
                // Runs before operation data is initialized, so a pending factory reset empties
                // the database folder before it is opened.
                CheckFactoryResetFlag();
                OperationDataManager.Entity.InitializeAsync();

                CustomPressureUnitConfig cpuConfig = UserConfigManager.GetCustomPressureUnitConfig();
                List<PressureUnit> customUnits = new List<PressureUnit>();
                foreach (var unit in cpuConfig.CustomUnits)
                {
                    // Each custom unit is stored relative to its reference unit: Factor 1000 with
                    // RefFactor 10 registers a ratio of 100.
                    customUnits.Add(new PressureUnit(unit.Id, unit.Name, unit.RefUnit, unit.Factor / unit.RefFactor) { IsCustomized = true });
                }
                PressureUnit.RegisterCustomUnits(customUnits.ToArray());

                InitializeController(true);

                ControllerManager.StartConnectionStatusWatcher();

                RunForwardToolMonitor();

                // Application.Run with no form keeps the message loop alive; the process ends
                // through NotifyToExit or when Run returns.
                Application.Run();

            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            finally
            {
                // Only the owning instance may release the mutex; others just close their handle.
                if (isFirstInstance)
                {
                    s_SingleInstanceMutex?.ReleaseMutex();
                }
                s_SingleInstanceMutex?.Close();
                s_SingleInstanceMutex = null;
            }
            ExitApplication();
        }

        internal static void InitializeController(bool isFirstInitialization)
        {
            BaseController controller = null;
            bool internalSimulate = false;
            // internalSimulate is false, so this branch always runs.
            if (!internalSimulate)
            {
                if (isFirstInitialization)
                    PlatformManager.Initialize();

                controller = ControllerManager.GetController();
                controller.Initialize(ModuleConfigHelper.PressureModuleConfigLoading);


                // Each controller type registers its own extension interface before ServiceManager
                // and ExtendInterfaceService.Start see it.
                if (controller is LiquidController)
                {
                    ZeroReturnerInterface zr = new ZeroReturnerInterface(controller as LiquidController);
                    ExtendInterfaceService.Instance.RegisterInterface(zr);
                }
                else
                {
                    GasLiquidSeparatorInterface gls = new GasLiquidSeparatorInterface(controller as GasController);
                    ExtendInterfaceService.Instance.RegisterInterface(gls);
                }

                ServiceManager.InitializeController(controller, GetSystemInfo);

                ServiceManager.InitializeConfig();
                ServiceManager.InitializeNngService();
                if (isFirstInitialization)
                    PowerOnSeflTest.Start(controller);
                ServiceManager.InitializeExtendInterfaceConfig();

                FrontDoorManager.Instance.Initialize(controller);
                ExtendInterfaceService.Instance.Start(controller);
                controller.SetMeasure(true);
            }
            if (isFirstInitialization)
                ConfigBackupHelper.BackupToLast();

            // Published only after initialization, so Controller keeps the previous instance until
            // the new one is ready.
            s_Controller = controller;
            if (isFirstInitialization)
                new ApplicationExitWatcher("IXVOTRA.BLL").Start(NotifyToExit);

            if (s_MainForm != null)
            {
                Form oldForm = s_MainForm;
                // Unhooked first so that closing the replaced form does not trigger NotifyToExit
                // and end the process.
                oldForm.FormClosed -= MainForm_FormClosed;
                if (oldForm.IsHandleCreated && oldForm.Visible)
                    oldForm.Invoke(new Action(() => { oldForm.Close(); oldForm.Dispose(); }));
                else
                    oldForm.Dispose();
                s_MainForm = null;
            }

            Form mainForm = null;
            if (controller is LiquidController liquidController)
                mainForm = new Liquid.LiquidControllerMainForm(liquidController);
            else if (controller is GasController gasController)
                mainForm = new Gas.GasControllerMainForm(gasController);
            else
                mainForm = new MainForm();

            s_MainForm = mainForm;

            // While Bootloader.exe runs, the form stays hidden until the named event is signalled.
            // Each signal opens it as a modal dialog, and the event is reset after the dialog
            // closes.
            if (NativeMethods.IsProcessRunning("Bootloader.exe"))
            {
                var task = new Task(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var showFormEvent = new EventWaitHandle(false, EventResetMode.ManualReset, @"EVENT_IXVOTRA_BLL_DEBUG_SHOWFORM");
                            if (showFormEvent != null)
                            {
                                if (showFormEvent.WaitOne())
                                {
                                    if (!mainForm.IsDisposed)
                                        mainForm.ShowDialog();
                                    showFormEvent.Reset();
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    catch { }
                }, TaskCreationOptions.LongRunning);
                task.Start();
            }
            else
            {
                // Otherwise the form opens minimized as a modal dialog on its own long-running
                // task, and closing it exits the process.
                mainForm.WindowState = FormWindowState.Minimized;
                var task = new Task(() =>
                {
                    mainForm.FormClosed -= MainForm_FormClosed;
                    mainForm.FormClosed += MainForm_FormClosed;
                    mainForm.ShowDialog();
                }, TaskCreationOptions.LongRunning);
                task.Start();
            }
        }
        private static void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            NotifyToExit();
        }

        private static void ExitApplication()
        {
            // Used when the message loop ends normally; NotifyToExit instead calls
            // Environment.Exit, which skips this teardown.
            s_Controller?.UnInitialize();
            s_Controller = null;
            PlatformManager.Unitialize();
            ExtendInterfaceService.Instance.Stop();
        }

        private static void NotifyToExit()
        {
            PlatformManager.Unitialize();
            Environment.Exit(0);
        }

        public static SystemInfo GetSystemInfo()
        {
            SystemInfo info = new SystemInfo();
            info.PowerOnSeflTestProgress = PowerOnSeflTest.Progress;
            return info;
        }

        /// <summary>
        /// Lets an external tool borrow the board link: the start event suspends the daemon and
        /// disconnects, and the stop event reconnects and resumes. Both named events are
        /// auto-reset, so each signal releases one step.
        /// </summary>
        private static void RunForwardToolMonitor()
        {
            Task.Run(() =>
            {
                EventWaitHandle handle = new EventWaitHandle(false, EventResetMode.AutoReset, @"IXVOTRA_ForwardTool_Start");
                EventWaitHandle stopHandle = new EventWaitHandle(false, EventResetMode.AutoReset, @"IXVOTRA_ForwardTool_Stop");
                while (true)
                {
                    handle.WaitOne();
                    s_Controller.Board.SuspendDaemon();
                    // The short pause comes after suspending the daemon and before the link is
                    // dropped.
                    Thread.Sleep(200);
                    ControlBoard.CommClient.Disconnect();
                    stopHandle.WaitOne();
                    ControlBoard.CommClient.Connect();
                    s_Controller.Board.ResumeDaemon();
                }
            });
        }

        private static bool CheckFactoryResetFlag()
        {
            var config = MfrConfigManager.GetProductFeatureConfig();
            var flag = config.IsFactoryRequestFlagSet;

            if (flag)
            {
                FileSysHelper.TryDeleteFilesInDirectory(ConfigDefine.DataPath_DB);
                config.IsFactoryRequestFlagSet = false;
                MfrConfigManager.SetProductFeatureConfig(config);
            }

            return flag;
        }
    }
}
