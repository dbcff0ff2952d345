/*
 * Reads the process error mode from kernel32 to check that ErrorModeContext sets it for a using
 * scope and restores the earlier value on dispose, including nested scopes. It also checks the
 * short path lookup and the cycle counter reader.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace ToolBox.Tests
{
    /// <summary>
    /// Runs on the kernel32 stand-in of stubs/ under Mono.
    /// </summary>
    public class Kernel32Tests
    {
        /// <summary>
        /// Only queries the mode, so the test can observe what ErrorModeContext changed.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern int GetErrorMode();

        /// <summary>
        /// Counts assertion failures and swallows all other trace output.
        /// </summary>
        class FailureListener : TraceListener
        {
            public int Failures;
            public override void Fail(string message, string detailMessage) { Failures++; }
            public override void Write(string message) { }
            public override void WriteLine(string message) { }
        }

        [Fact]
        public void ErrorModeIsSetForTheScopeAndPutBack()
        {
            var before = GetErrorMode();
            using (new ErrorModeContext(ErrorModes.FailCriticalErrors | ErrorModes.NoOpenFileErrorBox))
            {
                // The combined flags must read back as exactly this value.
                Assert.Equal(0x8001, GetErrorMode());
                using (new ErrorModeContext(ErrorModes.Default))
                    Assert.Equal(0, GetErrorMode());
                Assert.Equal(0x8001, GetErrorMode());
            }
            Assert.Equal(before, GetErrorMode());
        }

        [Fact]
        public void ShortPathOfAnExistingFolder()
        {
            var folder = Path.GetTempPath();
            // The temp folder is expected to come back unchanged, and a missing path gives an
            // empty string instead of an exception.
            Assert.Equal(folder, PathEx.GetShortPath(folder));
            Assert.Equal("", PathEx.GetShortPath(Path.Combine(folder, "not-there")));
        }

        [Fact]
        public void CycleCounterDoesNotGoDown()
        {
            // In Debug builds its Debug.Assert must hold for an even count of iterations too.
            var failures = new FailureListener();
            // Added before the reads and removed in finally, so a failing assert is counted but
            // the listener never stays on for other tests.
            Trace.Listeners.Add(failures);
            long first, second;
            try
            {
                first = Extensions.ReadCycleCounter();
                // The second reading is taken after the first and must not be lower than it.
                second = Extensions.ReadCycleCounter(1);
            }
            finally
            {
                Trace.Listeners.Remove(failures);
            }
            Assert.Equal(0, failures.Failures);
            Assert.NotEqual(0, first);
            Assert.True(second >= first);
        }
    }
}
