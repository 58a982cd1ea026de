using NLog;
using NLog.Config;

namespace Obdalio.Log
{
    /// <summary>
    /// The programs' one logger, over NLog. Until a configuration file is loaded, messages go
    /// nowhere; CreateConfigFileLogger loads one (a relative path is taken from the program's
    /// folder).
    /// </summary>
    public static class LogHelper
    {
        private static readonly Logger s_Logger = NLog.LogManager.GetLogger("Obdalio");

        public static void CreateConfigFileLogger(string configFilePath)
        {
            if (!Path.IsPathRooted(configFilePath))
                configFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configFilePath);
            NLog.LogManager.Configuration = new XmlLoggingConfiguration(configFilePath);
        }

        public static void Trace(string message) => s_Logger.Trace(message);
        public static void Debug(string message) => s_Logger.Debug(message);
        public static void Info(string message) => s_Logger.Info(message);
        public static void Info(string message, object[] args) => s_Logger.Info(message, args);
        public static void Warn(string message) => s_Logger.Warn(message);
        public static void Error(string message) => s_Logger.Error(message);
        public static void Error(Exception ex) => s_Logger.Error(ex, ex?.Message);
        public static void Fatal(string message) => s_Logger.Fatal(message);
    }
}
