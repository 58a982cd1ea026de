using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Obdalio.Platform.Aaeon;

namespace IXVOTRA.Platform
{
    /// <summary>
    /// The host PC board as the programs use it: its starting state, the controller's power line,
    /// and assemblies shipped beside the program that are loaded on demand.
    /// </summary>
    public static class PlatformManager
    {
        /// <summary>
        /// DIO output that switches the controller's supply.
        /// </summary>
        const int ControllerPowerLine = 0;

        /// <summary>
        /// Folder beside the program whose *.dll LoadExternalAssemblies loads.
        /// </summary>
        const string ExternalAssembliesFolder = "External";

        public static void Initialize()
        {
            FanManager.RunningMode = FanManager.SystemFanRunningMode.Auto;
        }

        public static void Unitialize()
        {
            SoundManager.StopOverRangeAlarm();
        }

        public static void PowerOnController() => SetControllerPower(true);

        public static void PowerOffController() => SetControllerPower(false);

        static void SetControllerPower(bool on)
        {
            if (!Dio.SetOutput(ControllerPowerLine, on))
                throw new InvalidOperationException("The controller's power line cannot be switched.");
        }

        /// <summary>
        /// Loads each assembly of the External folder that is not loaded yet; files this runtime
        /// cannot load are skipped.
        /// </summary>
        public static void LoadExternalAssemblies()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ExternalAssembliesFolder);
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                if (IsAssemblyLoaded(Path.GetFileNameWithoutExtension(file)))
                    continue;
                try
                {
                    Assembly.LoadFrom(file);
                }
                catch (Exception)
                {
                }
            }
        }

        public static bool IsAssemblyLoaded(string assemblyName)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Any(a => string.Equals(a.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
