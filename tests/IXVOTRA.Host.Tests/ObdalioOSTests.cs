/*
 * Checks three operating-system helpers: an exit watcher that calls back only for the application
 * name it was started with, a process lookup by executable file name, and conversion between
 * DateTime and a SystemTime structure, including refusal of a day the month lacks.
 */
using System.Diagnostics;
using System.Threading;
using Obdalio.OS;
using Obdalio.OS.Native;

namespace IXVOTRA.Host.Tests
{
    public class ObdalioOSTests
    {
        [Fact]
        public void ExitWatcherCallsBackOnlyWhenItsAppIsNamed()
        {
            using var called = new ManualResetEventSlim();
            // The event is set only from the watcher's callback, so the 300 ms wait below shows
            // that a notice for another name leaves it unset.
            new ApplicationExitWatcher("IXVOTRA.Host.Tests.A").Start(called.Set);

            ApplicationExitWatcher.NotifyAppExit("IXVOTRA.Host.Tests.B");
            Assert.False(called.Wait(300));

            ApplicationExitWatcher.NotifyAppExit("IXVOTRA.Host.Tests.A");
            Assert.True(called.Wait(5000));
        }

        [Fact]
        public void IsProcessRunningFindsRunningProgramByExeName()
        {
            Assert.True(NativeMethods.IsProcessRunning(Process.GetCurrentProcess().ProcessName + ".exe"));
            Assert.False(NativeMethods.IsProcessRunning("NoSuchProgram_5f3a1c.exe"));
        }

        [Fact]
        public void SystemTimeConvertsBothWays()
        {
            var time = new DateTime(2024, 2, 29, 23, 59, 58, 123);

            TimeUtil.SystemTime st = TimeUtil.DateTime2SystemTime(time);

            Assert.Equal(new ushort[] { 2024, 2, (ushort)DayOfWeek.Thursday, 29, 23, 59, 58, 123 },
                new[] { st.year, st.month, st.dayOfWeek, st.day, st.hour, st.minute, st.second, st.milliseconds });
            // Day 1 exists in the same month and converts back with every other field kept, while
            // day 30 does not exist in that February, so the conversion must throw.
            st.day = 1;
            Assert.Equal(new DateTime(2024, 2, 1, 23, 59, 58, 123), TimeUtil.SystemTime2DateTime(st));
            st.day = 30;
            Assert.Throws<ArgumentOutOfRangeException>(() => TimeUtil.SystemTime2DateTime(st));
        }
    }
}
