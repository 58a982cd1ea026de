/*
 * Runs the controller's power-on diagnosis while publishing its 0–100 progress, which
 * GetSystemInfo reports, and holds the system status at PowerOnSelfTest until the diagnosis call
 * returns.
 */
using IXVOTRA.BLL.Controller;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using System;

namespace IXVOTRA.BLL
{
    class PowerOnSeflTest
    {
        public static int Progress { get; private set; } = 0;
       
        public static void Start(BaseController controller)
        {
            Progress = 0;
            IXVOTRAEnvironment.SystemStatus = SystemStatus.PowerOnSelfTest;
            int timeout = 60000;
            // Liquid boards get three minutes instead of one.
            if (controller.Board.IsLiquidControl)
                timeout = 3 * 60 * 1000;
            controller.StartPowerOnDiagnosis((progress) =>
            {
                Progress = progress;
                return Progress;
            }, Progress, 100, timeout);
            IXVOTRAEnvironment.SystemStatus = SystemStatus.Normal;
        }
    }
}
