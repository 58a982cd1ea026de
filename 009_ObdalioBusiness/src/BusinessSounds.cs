/*
 * Holds six optional callbacks a module uses to play alarm and prompt sounds, and calls one on
 * request. The callbacks are fixed at construction, and a null one makes its method do nothing, so
 * callers need no null checks.
 */
namespace Obdalio.Business
{
    /// <summary>
    /// The sounds a module plays; any of them may be null (not played).
    /// </summary>
    public class BusinessSounds
    {
        /// <summary>
        /// Readonly and set only in the constructor, so the sounds cannot be swapped later.
        /// </summary>
        private readonly Action _StartOverRangeAlarm;
        private readonly Action _StopOverRangeAlarm;
        private readonly Action _OnlinePrompt;
        private readonly Action _OfflinePrompt;
        private readonly Action _StartMeasurementStabledPrompt;
        private readonly Action _StopMeasurementStabledPrompt;

        /// <summary>
        /// Arguments come in start/stop pairs: over-range alarm, online/offline prompt, then
        /// measurement-stable prompt; any of them may be null.
        /// </summary>
        public BusinessSounds(Action startOverRangeAlarm, Action stopOverRangeAlarm, Action onlinePrompt, Action offlinePrompt,
            Action startMeasurementStabledPrompt, Action stopMeasurementStabledPrompt)
        {
            _StartOverRangeAlarm = startOverRangeAlarm;
            _StopOverRangeAlarm = stopOverRangeAlarm;
            _OnlinePrompt = onlinePrompt;
            _OfflinePrompt = offlinePrompt;
            _StartMeasurementStabledPrompt = startMeasurementStabledPrompt;
            _StopMeasurementStabledPrompt = stopMeasurementStabledPrompt;
        }

        /// <summary>
        /// The callback runs synchronously on the calling thread, and an exception it throws
        /// reaches the caller.
        /// </summary>
        public void StartOverRangeAlarmFunc() => _StartOverRangeAlarm?.Invoke();
        public void StopOverRangeAlarmFunc() => _StopOverRangeAlarm?.Invoke();
        public void OnlinePromptFunc() => _OnlinePrompt?.Invoke();
        public void OfflinePromptFunc() => _OfflinePrompt?.Invoke();
        public void StartMeasurementStabledPromptFunc() => _StartMeasurementStabledPrompt?.Invoke();
        public void StopMeasurementStabledPromptFunc() => _StopMeasurementStabledPrompt?.Invoke();
    }
}
