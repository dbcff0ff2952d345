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
        [DllImport("kernel32.dll")]
        static extern int GetErrorMode();

        [Fact]
        public void ErrorModeIsSetForTheScopeAndPutBack()
        {
            var before = GetErrorMode();
            using (new ErrorModeContext(ErrorModes.FailCriticalErrors | ErrorModes.NoOpenFileErrorBox))
            {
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
            Assert.Equal(folder, PathEx.GetShortPath(folder));
            Assert.Equal("", PathEx.GetShortPath(Path.Combine(folder, "not-there")));
        }

        [Fact]
        public void CycleCounterDoesNotGoDown()
        {
            var first = Extensions.ReadCycleCounter();
            var second = Extensions.ReadCycleCounter(1);
            Assert.NotEqual(0, first);
            Assert.True(second >= first);
        }
    }
}
