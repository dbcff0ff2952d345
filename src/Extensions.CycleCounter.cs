using System.Diagnostics;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;


namespace ToolBox
{
  public static partial class Extensions
  {
    /// <summary>
    /// Retreives the 64-bit cycle counter only in Debug build and returns 0 in Release build.
    /// </summary>
    /// <param name="numIter"></param>
    /// <returns></returns>
    public static long ReadCycleCounter (int numIter = 1000)
    {
      long cycles = 0L, median = 0L, avg = 0L;
#if DEBUG && !SILVERLIGHT           // Silverlight JITter won't allowed inlined native code and will throw an exception instead. Use it in Release build only.

      // warm up the cycle counter
      for (int i = 0; i < numIter; ++i) {
        cycles = Kernel32.ReadCycleCounter();
      }

      for (int i = 0; i < numIter; ++i) 
      {
        cycles = Kernel32.ReadCycleCounter();
        if (i % 2 == 0)
          median++;
        else
          median--;

        // empty loop to spin the processor
        do { avg++; } while (avg % 512 != 0);
        cycles = Kernel32.ReadCycleCounter();
      }
      Debug.Assert (median >= 0L);
#endif
      return cycles;

    } // of Extensions.ReadCycleCounter
  } // of Extensions
} // of namespace ToolBox
