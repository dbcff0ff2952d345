using System;
using System.IO;
using System.Linq;
using System.Threading;
using ToolBox;

namespace ToolBoxExample
{
    /// <summary>
    /// Downloads the http URLs among the arguments into the current folder, then scores all the
    /// files by size and last write time and prints them, best first.
    /// </summary>
    class Program
    {
        class ScoredFile
        {
            public string Name;
            public long Size;
            public DateTime LastWriteTime;
            public double Score;
        }

        static bool IsUrl(string arg)
        {
            return arg.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || arg.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }

        static void Main(string[] args)
        {
            // The caller's part of the limiter: HttpTools only raises the dispatcher's events.
            ConnectionLimiterDispatcher.ConnectionStarting += ConnectionLimiter.StartConnection;
            ConnectionLimiterDispatcher.ConnectionDone += ConnectionLimiter.StopConnection;

            var files = args
                .Select(arg => IsUrl(arg) ? HttpTools.DownloadToFile(arg, Environment.CurrentDirectory, CancellationToken.None) : arg)
                .Where(path => path != null)
                .Select(path => new FileInfo(path))
                .Select(info => new ScoredFile { Name = info.Name, Size = info.Length, LastWriteTime = info.LastWriteTime })
                .ToList();

            var scorer = new Scorer<ScoredFile>();
            scorer.AddCriterion(new NumericCriterion("Size", 1));
            scorer.AddCriterion(new DateCriterion("LastWriteTime", 1));
            scorer.CalcScores(files);

            var sizes = new FileSizeFormatProvider();
            foreach (var file in files.OrderByDescending(f => f.Score))
                Console.WriteLine(string.Format(sizes, "{0}\t{1:AT}\t{2:0.000}", file.Name, file.Size, file.Score));
        }
    }
}
