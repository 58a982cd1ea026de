/*
 * Starts the updater: it copies the window's string resources into the language table, takes the
 * folder above the executable as the package root, and parses the arguments into the environment
 * that the main window runs. UpdaterStart.Create sets the shared UpgradeFirmwareConfig before the
 * AnalysisVersion calls. The environment then receives an array copied from config.updateItems as
 * the list stands after those calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Configuration;
using IXVOTRA.Common.Enum;
using IXVOTRA.Updater.Config;

namespace IXVOTRA.Updater
{
    /// <summary>
    /// Started from the package (package\IXVOTRA.Updater\IXVOTRA.Updater.exe) with the "Key=Val;"
    /// arguments of UPDAte:STARt: lists what the package updates and runs it in the window.
    /// </summary>
    public partial class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var app = new App();
            app.InitializeComponent();
            // Only string resources are copied, keyed by the key's ToString, so a later resource
            // with an equal key text overwrites an earlier one.
            foreach (DictionaryEntry entry in app.Resources)
                if (entry.Value is string text) LanguageHelper.LanguageResource[entry.Key.ToString()] = text;
            // Example: with the executable in ...\package\IXVOTRA.Updater\, the base directory
            // plus ".." resolves to ...\package.
            string packageRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            // The shell's arguments are joined with spaces, so a value split into several args
            // becomes one string again before it is cut at ';'.
            app.Run(new MainWindow(UpdaterStart.Create(string.Join(" ", args), packageRoot)));
        }
    }

    /// <summary>
    /// Reads the arguments and lists what the package at packageRoot updates.
    /// </summary>
    public static class UpdaterStart
    {
        public static UpdaterEnvironment Create(string arguments, string packageRoot)
        {
            var args = new Dictionary<string, string>();
            foreach (string pair in arguments.Split(';'))
            {
                int i = pair.IndexOf('=');
                // A pair with no '=' or with '=' first is dropped, keys and values are trimmed,
                // and a repeated key keeps its last value; " Language = en " gives key "Language",
                // value "en".
                if (i > 0) args[pair.Substring(0, i).Trim()] = pair.Substring(i + 1).Trim();
            }

            var config = UpgradeFirmwareConfig.Instance;
            config.DeployRootPath = args.TryGetValue("DeployRoot", out string root) ? root : string.Empty;
            config.UpdateHostPath = packageRoot;
            config.UpdateControllerPath = Path.Combine(packageRoot, "controller");
            config.UpdateModulesPath = Path.Combine(packageRoot, "modules");
            // True only when the argument is present and parses as true; a missing or unparsable
            // value gives false.
            config.IsLiquidControl = args.TryGetValue("IsLiquidControl", out string liquid) && bool.TryParse(liquid, out bool isLiquid) && isLiquid;

            ProgramUpdater.AnalysisVersion(args);
            ControllerUpdater.AnalysisVersion(args);
            foreach (var module in new[] { BoardPMType.HighPressureModule, BoardPMType.LowPressureModule, BoardPMType.ExtentionModule, BoardPMType.BarometerModule })
                PressureModuleUpdater.AnalysisVersion(args, module);

            // language stays null when the argument is absent.
            args.TryGetValue("Language", out string language);
            return new UpdaterEnvironment(language, config.DeployRootPath, packageRoot, config.updateItems.ToArray());
        }
    }
}
