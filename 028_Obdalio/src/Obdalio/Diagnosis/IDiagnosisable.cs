/*
 * Contract for a periodic check: Execute returns the current exceptions, and IntervalMilliseconds
 * sets its delay.
 */
namespace Obdalio.Diagnosis
{
    public interface IDiagnosisable
    {
        public List<XException>? Execute();
        public int IntervalMilliseconds { get; }
    }

}
