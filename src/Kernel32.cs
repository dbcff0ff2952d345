using System.Runtime.InteropServices;

namespace ToolBox
{
    /// <summary>
    /// kernel32 calls shared by the extensions.
    /// </summary>
    internal static class Kernel32
    {
        [DllImport("kernel32.dll")]
        static extern bool QueryPerformanceCounter(out long count);

        /// <summary>
        /// The 64-bit high-resolution performance counter.
        /// </summary>
        public static long ReadCycleCounter()
        {
            long count;
            QueryPerformanceCounter(out count);
            return count;
        }
    }
}
