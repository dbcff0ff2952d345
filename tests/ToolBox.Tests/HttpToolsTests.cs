/*
 * Runs an HttpListener on a free loopback port that answers by path suffix, and drives HttpTools
 * against it. The download and link tests check return values for image, text and missing paths. A
 * slow path lets Answer measure how many requests the server handles at once, which shows whether
 * the ConnectionLimiter gate holds. The constructor wires the limiter to the static dispatcher
 * events and Dispose unhooks it again, so each test begins and ends with the gate idle.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace ToolBox.Tests
{
    /// <summary>
    /// Serves its own responses on 127.0.0.1 and subscribes ConnectionLimiter to the dispatcher's
    /// events as a caller of HttpTools does. One class, so that the static limiter is used by one
    /// test at a time.
    /// </summary>
    public class HttpToolsTests : IDisposable
    {
        /// <summary>
        /// Body served for every .png path; the tests compare the downloaded bytes with it.
        /// </summary>
        static readonly byte[] Png = { 0x89, 0x50, 0x4e, 0x47, 1, 2, 3 };
        readonly HttpListener listener = new HttpListener();
        readonly string baseUrl;
        /// <summary>
        /// running counts the requests currently inside Answer, and maxRunning keeps the highest
        /// value running has reached.
        /// </summary>
        int running, maxRunning;

        public HttpToolsTests()
        {
            // Binding to port 0 lets the system pick a free port, and the probe is stopped again
            // so that HttpListener can take the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            baseUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            // A background thread, so a GetContext call that is blocked cannot keep the test
            // process alive.
            new Thread(Serve) { IsBackground = true }.Start();

            // Set well above the limiter's values, so the peak that Answer measures comes from
            // ConnectionLimiter and not from the framework's per-host cap.
            ServicePointManager.DefaultConnectionLimit = 20;
            // The events are static, so the handlers added here must be removed in Dispose, or
            // they would pile up across test instances.
            ConnectionLimiterDispatcher.ConnectionStarting += ConnectionLimiter.StartConnection;
            ConnectionLimiterDispatcher.ConnectionDone += ConnectionLimiter.StopConnection;
        }

        public void Dispose()
        {
            ConnectionLimiterDispatcher.ConnectionStarting -= ConnectionLimiter.StartConnection;
            ConnectionLimiterDispatcher.ConnectionDone -= ConnectionLimiter.StopConnection;
            // Closing the listener makes the blocked GetContext throw, which ends Serve.
            listener.Close();
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    var context = listener.GetContext();
                    // Each request goes to the thread pool, so slow answers overlap and running
                    // can rise above one.
                    ThreadPool.QueueUserWorkItem(_ => Answer(context));
                }
            }
            catch (Exception)
            {
                // the listener was closed
            }
        }

        void Answer(HttpListenerContext context)
        {
            var now = Interlocked.Increment(ref running);
            int max;
            // Raises maxRunning to now unless another thread has already stored a value at least
            // as high; a failed exchange rereads the value and tries again.
            while ((max = maxRunning) < now && Interlocked.CompareExchange(ref maxRunning, now, max) != max) { }
            var path = context.Request.Url.AbsolutePath;
            if (path.StartsWith("/slow"))
                Thread.Sleep(200);
            // Counted down before the answer, so the client cannot free its slot first.
            Interlocked.Decrement(ref running);

            var response = context.Response;
            // Only .png paths get the image body, and everything else gets the text. .txt paths
            // are served as text/plain, and any other path is answered with 404.
            byte[] body = path.EndsWith(".png") ? Png : System.Text.Encoding.UTF8.GetBytes("text");
            if (path.EndsWith(".png"))
                response.ContentType = "image/png";
            else if (path.EndsWith(".txt"))
                response.ContentType = "text/plain";
            else
                response.StatusCode = 404;
            response.ContentLength64 = body.Length;
            // A HEAD request gets the headers with the length but no body.
            if (context.Request.HttpMethod != "HEAD")
                response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        [Fact]
        public void DownloadsImagesFilesAndTestsLinks()
        {
            var token = CancellationToken.None;
            Assert.Equal(Png, HttpTools.DownloadImageData(baseUrl + "a.png", token));
            Assert.Equal(Png, HttpTools.DownloadImageStream(baseUrl + "a.png", token).ToArray());
            // A text response is not accepted as an image, and a 404 gives null instead of an
            // exception.
            Assert.Null(HttpTools.DownloadImageData(baseUrl + "a.txt", token));
            Assert.Null(HttpTools.DownloadImageStream(baseUrl + "missing", token));

            var stream = new MemoryStream();
            Assert.True(HttpTools.DownloadToStream(baseUrl + "a.txt", stream, token));
            // Reading from the current position returns the whole body, so the stream is expected
            // back at position 0.
            Assert.Equal("text", new StreamReader(stream).ReadToEnd());
            Assert.False(HttpTools.DownloadToStream(baseUrl + "missing", new MemoryStream(), token));

            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            var file = HttpTools.DownloadToFile(baseUrl + "b.png", folder, token);
            Assert.Equal(Path.Combine(folder, "b.png"), file);
            Assert.Equal(Png, File.ReadAllBytes(file));
            // The file name comes from the URL path alone; the query and the fragment are dropped,
            // which leaves c.png.
            Assert.Equal(Path.Combine(folder, "c.png"), HttpTools.DownloadToFile(baseUrl + "c.png?size=2#top", folder, token));
            Assert.Null(HttpTools.DownloadToFile(baseUrl + "missing", folder, token));
            // A failed download leaves no file behind.
            Assert.False(File.Exists(Path.Combine(folder, "missing")));
            Directory.Delete(folder, true);

            Assert.True(HttpTools.TestLink(baseUrl + "a.txt", token));
            Assert.False(HttpTools.TestLink(baseUrl + "missing", token));
            Assert.True(HttpTools.TestImageLink(baseUrl + "a.png", token));
            Assert.False(HttpTools.TestImageLink(baseUrl + "a.txt", token));
            // Every start must be matched by a done, so no slot stays taken after the calls
            // return.
            Assert.Equal(0, ConnectionLimiter.CurrentConnections);
        }

        [Fact]
        public void NoMoreRequestsRunAtOnceThanTheLimiterAllows()
        {
            // Two slots for six threads that one barrier releases together. Each slow request
            // holds the server for 200 ms, long enough for the other threads to queue at the gate.
            ConnectionLimiter.ConcurrentConnections = 2;
            try
            {
                var start = new Barrier(6);
                var threads = Enumerable.Range(0, 6).Select(i => new Thread(() =>
                    {
                        start.SignalAndWait();
                        HttpTools.DownloadImageData(baseUrl + "slow" + i + ".png", CancellationToken.None);
                    })).ToList();
                threads.ForEach(t => t.Start());
                threads.ForEach(t => t.Join());
            }
            finally
            {
                // Restored even when the test fails, because the limiter is static and shared with
                // the other tests.
                ConnectionLimiter.ConcurrentConnections = 4;
            }
            // The peak must equal the limit exactly: more would mean the gate leaked, and fewer
            // would mean it let through less than allowed.
            Assert.Equal(2, maxRunning);
            Assert.Equal(0, ConnectionLimiter.CurrentConnections);
        }

        [Fact]
        public void CancelledStartAtAFullGateThrows()
        {
            ConnectionLimiter.ConcurrentConnections = 0;
            try
            {
                var cancelled = new CancellationToken(true);
                // With no free slot and a token that is already cancelled, StartConnection throws
                // instead of waiting forever.
                Assert.Throws<OperationCanceledException>(() => ConnectionLimiter.StartConnection(cancelled));
            }
            finally
            {
                ConnectionLimiter.ConcurrentConnections = 4;
            }
            // The cancelled start must not have taken a slot.
            Assert.Equal(0, ConnectionLimiter.CurrentConnections);
        }
    }
}
