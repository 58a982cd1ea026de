/*
 * Loads the logger from nlog.config and points its DynamicAddress variable at a fresh temp folder.
 * It then logs one warning and checks that only a Warn*.log file holding the text appears there.
 */
using Obdalio.Log;

namespace IXVOTRA.Foundation.Tests;

public class LogTests
{
    [Fact]
    public void ALoggedLineReachesTheFileOfItsLevelUnderDynamicAddress()
    {
        string folder = Path.Combine(Path.GetTempPath(), "ixvotra-log-" + Guid.NewGuid().ToString("N"));
        LogHelper.CreateConfigFileLogger("nlog.config");
        LogManager.Configuration.Variables["DynamicAddress"] = folder;
        // Existing loggers pick up the changed variable only after this call.
        LogManager.ReconfigExistingLoggers();

        LogHelper.Warn("pressure out of range");
        // Flush writes buffered lines before the folder is read.
        NLog.LogManager.Flush();

        string[] files = Directory.GetFiles(folder, "Warn*.log");
        Assert.Single(files);
        Assert.Contains("pressure out of range", File.ReadAllText(files[0]));
        Assert.Empty(Directory.GetFiles(folder, "Error*.log"));
    }
}
