using System.Threading;
using System.Threading.Tasks;
using Obdalio.Platform.Aaeon;

namespace IXVOTRA.Platform
{
    /// <summary>
    /// Tones on the host board's buzzer. A tone plays on a background task, one after another; the
    /// over-range alarm repeats until stopped.
    /// </summary>
    public static class SoundManager
    {
        static readonly object s_PlayLock = new object();
        static volatile bool s_IsAlarming;

        public static bool OverRangeAlarmEnable { get; set; } = true;
        public static bool SwitchActionPromptEnable { get; set; } = true;

        public static void PlayKeyTone() => Play(30);
        public static void PlayError() => Play(100, 80, 100, 80, 100);
        public static void PlayCueTone() => Play(200);
        public static void PlayShowDialog() => Play(60);
        public static void PlayScreenShot() => Play(40, 40, 40);
        public static void PlayDeviceOnline() => Play(80, 60, 160);
        public static void OnlinePrompt() => Play(80, 60, 160);
        public static void OfflinePrompt() => Play(300);

        public static void SwitchActionPrompt()
        {
            if (SwitchActionPromptEnable)
                Play(150, 100, 150);
        }

        /// <summary>
        /// Repeats 500 ms on, 500 ms off while OverRangeAlarmEnable holds, until StopOverRangeAlarm.
        /// </summary>
        public static void StartOverRangeAlarm()
        {
            if (!OverRangeAlarmEnable || s_IsAlarming)
                return;
            s_IsAlarming = true;
            Task.Run(() =>
            {
                while (s_IsAlarming && OverRangeAlarmEnable)
                    PlayPattern(new[] { 500, 500 });
                s_IsAlarming = false;
            });
        }

        public static void StopOverRangeAlarm() => s_IsAlarming = false;

        /// <summary>
        /// Durations in ms, alternately on and off.
        /// </summary>
        static void Play(params int[] pattern) => Task.Run(() => PlayPattern(pattern));

        static void PlayPattern(int[] pattern)
        {
            lock (s_PlayLock)
            {
                for (int i = 0; i < pattern.Length; i++)
                {
                    Buzzer.SetOn(i % 2 == 0);
                    Thread.Sleep(pattern[i]);
                }
                Buzzer.SetOn(false);
            }
        }
    }
}
