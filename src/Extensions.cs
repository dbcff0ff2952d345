/*
 * Independent extension helpers: exact Stopwatch timings, flattened exception messages, ForEach
 * loops that can route handler exceptions to a callback, bulk adds, partitioning, reflection get
 * and set for fields and properties, Base64 text encodings, line splitting, and copying between
 * streams and files. None of them keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;

namespace ToolBox
{
    public static partial class Extensions
    {
        /// <summary>
        /// ElapsedTicks counts raw timer ticks, not TimeSpan ticks, so it must be divided by ticks
        /// per millisecond derived from Stopwatch.Frequency.
        /// </summary>
        public static double ElapsedmsExact(this System.Diagnostics.Stopwatch sw) {
            // Stopwatch.Frequency is a long, so it is divided by 1000.0 to keep the fraction of a
            // frequency that is no multiple of 1000.
            double factor = System.Diagnostics.Stopwatch.Frequency / 1000.0;
            return sw.ElapsedTicks / factor;
        }
        public static double ElapsedSecondsExact(this System.Diagnostics.Stopwatch sw) {
            double factor = System.Diagnostics.Stopwatch.Frequency;
            return sw.ElapsedTicks / factor;
        }
        public static long ElapsedMicroSeconds(this System.Diagnostics.Stopwatch sw) {
            // Divided as a double as well: a frequency of 10,000,000 gives a factor of 10 ticks per
            // microsecond, one of 3,579,545 a factor of 3.579545.
            double factor = System.Diagnostics.Stopwatch.Frequency / 1000000.0;
            return Convert.ToInt64( Math.Round(sw.ElapsedTicks / factor));
        }
        /// <summary>
        /// Writes one line per exception along the InnerException chain, indented two spaces per
        /// level, so an outer exception with one inner gives "System.Exception: a" and then "
        /// System.ArgumentException: b".
        /// </summary>
        public static string GetCompleteMessage(this System.Exception exception, bool addStackTrace) {
            Exception unrollex = exception;
            // lastex ends at the innermost exception, whose stack trace is appended only when it
            // differs from the outer one.
            Exception lastex = exception;
            var result = new System.Text.StringBuilder();
            var i = 0;
            while (unrollex != null)
            {
                result.AppendLine(string.Format("{0}{1}: {2}", string.Empty.PadLeft(i * 2), unrollex.GetType(), unrollex.Message));
                unrollex = unrollex.InnerException;
                if (unrollex != null)
                    lastex = unrollex;
                i++;
            }

            if (addStackTrace)
            {
                result.Append(" --- Stacktrace: ");
                result.Append(exception.StackTrace);
                if (lastex != exception)
                {
                    result.Append(" --- Stacktrace LastException: ");
                    result.Append(lastex.StackTrace);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// An element's exception goes to exceptionHandler and the loop continues with the next
        /// element; without a handler the exception is rethrown and ends the loop.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> handler, Action<Exception> exceptionHandler = null)
        {
            foreach (var element in enumerable)
            {
                try
                {
                    handler(element);
                }
                catch (Exception ex)
                {
                    if (exceptionHandler != null)
                        exceptionHandler(ex);
                    else
                        throw;
                }
            }
        }

        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T, int> handler, Action<Exception> exceptionHandler = null)
        {
            var i = 0;
            foreach (var element in enumerable)
            {
                try
                {
                    // The index advances even when the handler throws, so it always matches the
                    // element's position.
                    handler(element, i++);
                }
                catch (Exception ex)
                {
                    if (exceptionHandler != null)
                        exceptionHandler(ex);
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// The handler returns true to stop the loop early; an element whose handler threw does not
        /// stop it when an exception handler is given.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> enumerable, Func<T, int, bool> handler, Action<Exception> exceptionHandler = null)
        {
            var i = 0;
            foreach (var element in enumerable)
            {
                try
                {
                    var cancel = handler(element, i++);
                    if (cancel)
                        break;
                }
                catch (Exception ex)
                {
                    if (exceptionHandler != null)
                        exceptionHandler(ex);
                    else
                        throw;
                }
            }
        }

        public static void AddRange<T>(this IList<T> list, IEnumerable<T> collection)
        {
            // A List<T> uses its own AddRange; any other IList gets one Add per element.
            var listClass = list as List<T>;
            if (listClass != null)
            {
                listClass.AddRange(collection);
            }
            else
            {
                foreach (var element in collection)
                {
                    list.Add(element);
                }
            }
        }

        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dict, IEnumerable<KeyValuePair<TKey, TValue>> collection)
        {
            foreach (var element in collection)
            {
                // A duplicate key throws ArgumentException from Add, leaving the pairs before it
                // already added.
                dict.Add(element.Key, element.Value);
            }
        }

        /// <summary>
        /// Groups elements by index divided by partitionSize, so 7 items with size 3 give [0,1,2],
        /// [3,4,5], [6]. The query is deferred and GroupBy buffers the whole sequence once it is
        /// enumerated; a partitionSize of 0 fails only then, with DivideByZeroException.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Partition<T>(this IEnumerable<T> seq, int partitionSize)
        {
            return seq.Select((x, i) => new { Index = i, Value = x })
                   .GroupBy(x => x.Index / partitionSize)
                   .Select(x => x.Select(v => v.Value));
        }

        /// <summary>
        /// Only fields and properties are handled, other members throw; properties are set without
        /// index arguments, so indexers are not covered.
        /// </summary>
        public static void SetValue(this System.Reflection.MemberInfo mi, object obj, object value)
        {
            if (mi is System.Reflection.FieldInfo)
                ((System.Reflection.FieldInfo)mi).SetValue(obj, value);
            else if (mi is System.Reflection.PropertyInfo)
                ((System.Reflection.PropertyInfo)mi).SetValue(obj, value, null);
            else
                throw new Exception("not implemented");
        }
        public static object GetValue(this System.Reflection.MemberInfo mi, object obj)
        {
            if (mi is System.Reflection.FieldInfo)
                return ((System.Reflection.FieldInfo)mi).GetValue(obj);
            else if (mi is System.Reflection.PropertyInfo)
                return ((System.Reflection.PropertyInfo)mi).GetValue(obj, null);
            else
                throw new Exception("not implemented");
        }

        /// <summary>
        /// Encoding.Unicode is UTF-16 little endian, so text must be decoded with the same pair
        /// that encoded it: "A" gives "QQ==" as UTF-8 and "QQA=" as UTF-16.
        /// </summary>
        public static string ToUtf8Base64(this string s)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s));
        }

        public static string FromUtf8Base64(this string s)
        {
            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }

        public static string ToUnicodeBase64(this string s)
        {
            return Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes(s));
        }

        public static string FromUnicodeBase64(this string s)
        {
            return System.Text.Encoding.Unicode.GetString(Convert.FromBase64String(s));
        }

        /// <summary>
        /// Splits on CRLF or LF, with CRLF listed first so it is matched as one break; a lone CR
        /// does not split, and a trailing newline gives a final empty line.
        /// </summary>
        public static string[] Lines(this string source)
        {
            if (source == null)
                return new string[] {};
            return source.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        }

        /// <summary>
        /// Save the stream to a file.
        /// </summary>
        /// <param name="stream">stream to save</param>
        /// <param name="Filename">Destination filename</param>
        /// <param name="StartFromZero">Copy of the stream will start from the very first byte</param>
        /// <param name="ResetStartPoint">Reset position of the stream</param>
        public static void ToFile(this Stream stream, string Filename, bool StartFromZero = true, bool ResetStartPoint = true)
        {
            // With either option on, a non-seekable stream is refused before the file is created;
            // passing both false copies a non-seekable stream from its current position.
            if (StartFromZero || ResetStartPoint)
                if (!stream.CanSeek) throw new Exception("Stream cannot seek to beginning");

            var stPosition = 0L;

            if (stream.CanSeek)
            {
                stPosition = stream.Position;

                if (StartFromZero)
                    stream.Seek(0, SeekOrigin.Begin);
            }

            // FileMode.Create overwrites an existing file; the copy runs in 100-byte reads until
            // Read returns 0.
            using (var fileStream = new FileStream(Filename, FileMode.Create))
            {
                var bytes = new byte[100];
                int count = 0;
                do
                {
                    count = stream.Read(bytes, 0, bytes.Length);
                    if (count > 0)
                        fileStream.Write(bytes, 0, count);
                } while (count > 0);
            }

            if (stream.CanSeek)
            {
                // Restores the position saved before any seek, so the caller's stream is left
                // where it was found.
                if (ResetStartPoint)
                    stream.Position = stPosition;
            }
        }

        /// <summary>
        /// Reads buffer from a file and saves into the stream
        /// </summary>
        /// <param name="stream">Target stream</param>
        /// <param name="filename">Input file</param>
        /// <returns>Stream</returns>
        public static Stream FromFile(this Stream stream, string filename)
        {
            // The file is written at the stream's current position and the stream is then rewound
            // to its start, so it must be writable and seekable.
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                fs.CopyTo(stream);
            }

            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Creates a stream from a file and saves the byte-array in a memory stream
        /// </summary>
        /// <param name="filename">Input file</param>
        /// <returns>Stream</returns>
        public static MemoryStream MemStreamFromFile(string filename)
        {
            // Reads the whole file into memory at once; the returned stream starts at position 0
            // and cannot grow.
            return new MemoryStream(System.IO.File.ReadAllBytes(filename));
        }
    }
}
