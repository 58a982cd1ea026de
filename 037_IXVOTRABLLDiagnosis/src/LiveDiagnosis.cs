using Obdalio.Diagnosis;

namespace IXVOTRA.BLL.Diagnosis
{
    /// <summary>
    /// The controller's live diagnosis: the checks registered on DiagnosisMgr (gas and liquid
    /// diagnoses) run on its thread, started with the first use; their current findings stand in
    /// ExceptionMgr, which the publish services read.
    /// </summary>
    public static class LiveDiagnosis
    {
        public static ExceptionManager ExceptionMgr { get; } = new ExceptionManager();
        public static DiagnosisManager DiagnosisMgr { get; } = new DiagnosisManager(ExceptionMgr);

        static LiveDiagnosis()
        {
            DiagnosisMgr.Start();
        }
    }
}
