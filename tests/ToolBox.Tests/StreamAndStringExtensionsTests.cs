/*
 * Checks copying streams to files and back, the Base64 and line helpers for strings, and the
 * flattening of exception messages. It also checks the MemberInfo value accessors, the Stopwatch
 * helpers, and that NonCloseableMemoryStream keeps its data after Close.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace ToolBox.Tests
{
    public class StreamAndStringExtensionsTests
    {
        /// <summary>
        /// One field and one property, so the value accessors are tried on both member kinds.
        /// </summary>
        class Target
        {
            public int Field;
            public string Property { get; set; }
        }

        [Fact]
        public void StreamsGoToAndFromFiles()
        {
            var file = Path.GetTempFileName();
            var stream = new MemoryStream(new byte[] { 1, 2, 3, 4 }) { Position = 2 };
            // By default the whole stream is written whatever its position, and the position is
            // put back at 2.
            stream.ToFile(file);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(file));
            Assert.Equal(2, stream.Position);
            // With these flags, only the bytes from the current position are written and the
            // position is left at the end.
            stream.ToFile(file, false, false);
            Assert.Equal(new byte[] { 3, 4 }, File.ReadAllBytes(file));
            Assert.Equal(4, stream.Position);

            Stream read;
            // A file that another reader holds open can still be read.
            using (File.OpenRead(file))
                read = new MemoryStream().FromFile(file);
            // FromFile returns the stream rewound to the start.
            Assert.Equal(0, read.Position);
            Assert.Equal(new byte[] { 3, 4 }, ((MemoryStream)read).ToArray());
            Assert.Equal(new byte[] { 3, 4 }, Extensions.MemStreamFromFile(file).ToArray());
            File.Delete(file);
        }

        [Fact]
        public void StringReflectionAndTimingExtensions()
        {
            Assert.Equal("Grüße", "Grüße".ToUtf8Base64().FromUtf8Base64());
            // The fixed string ties the result to UTF-8, where the round trip alone would not.
            Assert.Equal("R3LDvMOfZQ==", "Grüße".ToUtf8Base64());
            Assert.Equal("Grüße", "Grüße".ToUnicodeBase64().FromUnicodeBase64());
            // Lines splits on CRLF and on LF but not on a lone CR, and a trailing newline gives a
            // final empty entry.
            Assert.Equal(new[] { "a", "b\rc", "" }, "a\r\nb\rc\n".Lines());
            // A null string gives an empty sequence.
            Assert.Empty(((string)null).Lines());

            var message = new Exception("outer", new InvalidOperationException("inner")).GetCompleteMessage(false);
            // Each inner exception goes on its own line, indented two more spaces, as type name
            // and message.
            Assert.Equal("System.Exception: outer" + Environment.NewLine + "  System.InvalidOperationException: inner" + Environment.NewLine, message);

            Exception thrown;
            try { throw new Exception("outer", new InvalidOperationException("inner")); }
            catch (Exception ex) { thrown = ex; }
            // With true, text mentioning LastException appears for the thrown exception with an
            // inner one, but not for an unthrown exception that has none.
            Assert.Contains("LastException", thrown.GetCompleteMessage(true));
            Assert.DoesNotContain("LastException", new Exception("alone").GetCompleteMessage(true));

            var target = new Target();
            typeof(Target).GetField("Field").SetValue(target, 5);
            typeof(Target).GetProperty("Property").SetValue(target, "p");
            Assert.Equal(5, typeof(Target).GetField("Field").GetValue(target));
            Assert.Equal("p", typeof(Target).GetProperty("Property").GetValue(target));
            // A member that is neither a field nor a property makes GetValue throw.
            Assert.Throws<Exception>(() => typeof(Target).GetMethod("ToString").GetValue(target));

            var watch = Stopwatch.StartNew();
            Thread.Sleep(30);
            watch.Stop();
            // Milliseconds as a double; a sleep of 30 ms must land between 25 and 1000.
            Assert.InRange(watch.ElapsedmsExact(), 25, 1000);
            // Seconds must equal milliseconds divided by 1000 to six decimals, and microseconds
            // must be milliseconds times 1000, within 1.
            Assert.Equal(watch.ElapsedmsExact() / 1000, watch.ElapsedSecondsExact(), 6);
            Assert.InRange(watch.ElapsedMicroSeconds(), watch.ElapsedmsExact() * 1000 - 1, watch.ElapsedmsExact() * 1000 + 1);
        }

        [Fact]
        public void NonCloseableMemoryStreamSurvivesClose()
        {
            var source = new MemoryStream(new byte[] { 1, 2, 3 }) { Position = 1 };
            var stream = new NonCloseableMemoryStream(source);
            stream.Close();
            // The copy starts at the source's position 1, so it holds 2 and 3 and begins at
            // position 0. After Close it still works, and the source stays open.
            Assert.Equal(0, stream.Position);
            Assert.Equal(new byte[] { 2, 3 }, stream.ToArray());
            Assert.True(source.CanRead);

            var file = Path.GetTempFileName();
            stream.Position = 1;
            stream.SaveToFile(file);
            // SaveToFile writes the whole content, not only the part from position 1, and keeps
            // the position.
            Assert.Equal(1, stream.Position);
            Assert.Equal(new byte[] { 2, 3 }, new NonCloseableMemoryStream(file).ToArray());
            File.Delete(file);
        }
    }
}
