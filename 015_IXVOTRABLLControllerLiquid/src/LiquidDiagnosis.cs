using IXVOTRA.Common;
using IXVOTRA.Common.Dictionary;
using Obdalio.Diagnosis;
using Obdalio.DotNetEx;
using static IXVOTRA.BLL.Diagnosis.LiveDiagnosis;

namespace IXVOTRA.BLL.Controller.Liquid
{
    /// <summary>
    /// The liquid controller's diagnoses (codes 2xx, texts in DiagnosisDic), checked once a second:
    /// over target, control faults of the board's live diagnosis, accumulator, internal modules
    /// offline, and the board's exception bits.
    /// </summary>
    public class LiquidDiagnosis
    {
        /// <summary>
        /// Bit n of the exception bytes (byte n / 8, bit n % 8) reports the n-th of these codes.
        /// </summary>
        public static readonly int[] BoardExceptionCodes = Enumerable.Range(210, 20).Concat(Enumerable.Range(240, 23)).ToArray();

        public static void Initialize(LiquidController controller)
        {
            DiagnosisMgr.Register(new InnerLiquidDiagnosis(1000, controller));
        }

        public class InnerLiquidDiagnosis : IDiagnosisable
        {
            /// <summary>Set once the pressure ran over the target; kept, with the highest pressure seen, until reset.</summary>
            private static bool s_IsOverTargetTriggered = false;
            private static double s_MaxPressure = double.NaN;
            /// <summary>Set by the service: no warning for the high internal module being offline.</summary>
            public static bool s_IsIPMHOnlineWarnDisabled = false;

            public int IntervalMilliseconds { get; private set; }
            public LiquidController Controller { get; private set; }

            public InnerLiquidDiagnosis(int intervalMilliseconds, LiquidController controller)
            {
                IntervalMilliseconds = intervalMilliseconds;
                Controller = controller;
            }

            public static void ResetOverTargetTriggeredFlag()
            {
                s_IsOverTargetTriggered = false;
                s_MaxPressure = double.NaN;
            }

            public List<XException> Execute()
            {
                var exceptions = new List<XException>();
                var controller = Controller;
                var board = controller.LiquidBoard;
                var diagnosis = board.BoardLiveDiagnosis;
                string unit = controller.PressureUnitName;
                string target = controller.TargetPressure.ToString(controller.Decimals, true) + unit;
                string pressure = controller.Pressure.ToString(controller.Decimals, true) + unit;
                void Add(int code, params string[] paras)
                {
                    var x = new XException(code, DiagnosisDic.GetMessage(code), ExceptionLogLevel.Error, ExceptionLevel.Stop);
                    foreach (var p in paras)
                        x.AddParam(p);
                    exceptions.Add(x);
                }

                if (s_IsOverTargetTriggered || diagnosis.IsTargetOverPressure)
                {
                    s_IsOverTargetTriggered = true;
                    s_MaxPressure = double.IsNaN(s_MaxPressure) ? controller.Pressure : Math.Max(s_MaxPressure, controller.Pressure);
                    Add(200, target, s_MaxPressure.ToString(controller.Decimals, true) + unit);
                }
                if (diagnosis.IsControlUnstable)
                    Add(201, target, pressure);
                if (diagnosis.IsTargetUnreachableInPressureRiseWithPinNoEnough)
                    Add(202, target, pressure);
                if (diagnosis.IsTargetUnreachableInPressureRiseWithPinEnough)
                    Add(203, target, pressure);
                if (diagnosis.IsTargetUnreachableInPressureDrop)
                    Add(204, target, pressure);
                if (board.Accumulator_Working_PressureIsTooLow)
                    Add(209);
                if (!board.IPML.IsOnline)
                    Add(270);
                if (!board.IPMH.IsOnline && !s_IsIPMHOnlineWarnDisabled)
                    Add(271);

                // The diagnosis test (service request) stands in for the board's exception bytes.
                var bytes = ConfigDefine.DiagnosisTest ? ConfigDefine.DiagnosisTestExceptionBytes : board.Livedata.Exception._exceptionBytes;
                for (int n = 0; bytes != null && n < BoardExceptionCodes.Length && n / 8 < bytes.Length; n++)
                {
                    if ((bytes[n / 8] & (1 << (n % 8))) != 0)
                        Add(BoardExceptionCodes[n]);
                }
                return exceptions;
            }
        }
    }
}
