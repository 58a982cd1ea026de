using NLog.Config;

namespace Obdalio.Log
{
    /// <summary>
    /// The logging configuration the programs adjust at start (the DynamicAddress folder, the
    /// rules of the log viewer).
    /// </summary>
    public static class LogManager
    {
        public static LoggingConfiguration Configuration
        {
            get => NLog.LogManager.Configuration;
            set => NLog.LogManager.Configuration = value;
        }

        public static void ReconfigExistingLoggers() => NLog.LogManager.ReconfigExistingLoggers();
    }
}
