using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.IO;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using System.Net;

namespace ToolBox
{
    public static class HttpTools
    {
        /// <summary>
        /// Buffers the whole body into a byte array and wraps it in a MemoryStream positioned at
        /// zero.
        /// </summary>
        public static MemoryStream DownloadImageStream(string uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                using (var response = client.SendLimited(new HttpRequestMessage(HttpMethod.Get, uri), cancellationToken))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // A response without a Content-Type header counts as no image, so it
                        // gives null as well.
                        if (response.Content.Headers.ContentType != null &&
                            response.Content.Headers.ContentType.MediaType.StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                        {
                            var data = response.Content.ReadAsByteArrayAsync();
                            // The token only bounds this wait; on cancellation Wait throws
                            // OperationCanceledException while the read itself keeps running.
                            data.Wait(cancellationToken);
                            return new MemoryStream(data.Result);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gives a frozen WPF bitmap decoded from the response stream, or null under the same
        /// status and Content-Type rules as the other image helpers.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage DownloadBitmapImage(string uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                using (var response = client.SendLimited(new HttpRequestMessage(HttpMethod.Get, uri), cancellationToken))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        if (response.Content.Headers.ContentType != null &&
                            response.Content.Headers.ContentType.MediaType.StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                        {
                            var result = new System.Windows.Media.Imaging.BitmapImage();
                            result.BeginInit();
                            var data = response.Content.ReadAsStreamAsync();
                            data.Wait(cancellationToken);
                            // OnLoad makes EndInit decode the whole image while the response is
                            // still open, so the bitmap no longer needs the stream once it is
                            // disposed; Freeze then lets the image cross threads.
                            result.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                            result.StreamSource = data.Result;
                            result.EndInit();
                            result.Freeze();
                            return result;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same checks as DownloadImageStream, but hands back the raw byte array.
        /// </summary>
        public static byte[] DownloadImageData(string uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                using (var response = client.SendLimited(new HttpRequestMessage(HttpMethod.Get, uri), cancellationToken))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        if (response.Content.Headers.ContentType != null &&
                            response.Content.Headers.ContentType.MediaType.StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                        {
                            var data = response.Content.ReadAsByteArrayAsync();
                            data.Wait(cancellationToken);
                            return data.Result;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Copies any successful body, whatever its content type, into the caller's stream and
        /// returns true; on a failed status it returns false and leaves the stream untouched. The
        /// handler carries the credential and outlives the client that uses it.
        /// </summary>
        public static bool DownloadToStream(string uri, System.IO.Stream result, CancellationToken cancellationToken,
            NetworkCredential credential = null)
        {
            using (var httpClientHandler = new HttpClientHandler())
            {
                if (credential != null) httpClientHandler.Credentials = credential;
                using (var client = new System.Net.Http.HttpClient(httpClientHandler))
                {
                    using (var response = client.SendLimited(new HttpRequestMessage(HttpMethod.Get, uri), cancellationToken))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var data = response.Content.ReadAsStreamAsync();
                            data.Wait(cancellationToken);
                            var stream = data.Result;

                            stream.CopyTo(result);
                            // Rewinds the target so the caller reads from its start; the target
                            // must therefore be seekable, or Seek throws NotSupportedException.
                            result.Seek(0, SeekOrigin.Begin);

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public static bool TestLink(string uri, CancellationToken cancellationToken)
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                // HEAD asks only for status and headers, so no body is transferred.
                using (var response = client.SendLimited(new HttpRequestMessage(HttpMethod.Head, uri), cancellationToken))
                {
                    return response.IsSuccessStatusCode;
                }
            }
        }

        public static bool TestImageLink(string uri, CancellationToken cancellationToken)
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                using (var response = client.SendLimited(new HttpRequestMessage(HttpMethod.Head, uri), cancellationToken))
                {
                    // A server that sends no Content-Type on HEAD makes this false even for a real
                    // image.
                    return response.IsSuccessStatusCode &&
                        response.Content.Headers.ContentType != null &&
                        response.Content.Headers.ContentType.MediaType.StartsWith("image/", StringComparison.OrdinalIgnoreCase);
                }
            }
        }

        /// <summary>
        /// Limits the number of parallel http connections (required if we do a lot of http accesses)
        /// </summary>
        public static Task<HttpResponseMessage> SendLimitedAsync(
            this HttpClient client, HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The id returned here is the handle StopConnection needs to release this connection.
            object id = ConnectionLimiterDispatcher.StartConnection(cancellationToken);
            long? bytesWritten = null;

            Task<HttpResponseMessage> task = null;
            try
            {
                task = client.SendAsync(request, cancellationToken);

                // Reading task.Result blocks until SendAsync completes, which with its default
                // completion option is after the body is buffered, so the connection is counted
                // for the whole download. The byte count comes from Content-Length and stays null
                // when that header is absent.
                if (task.Result.Content != null && task.Result.Content.Headers != null)
                {
                    bytesWritten = task.Result.Content.Headers.ContentLength;
                }
            }
            finally
            {
                // Runs even when sending throws, so the connection is always released, then with a
                // null byte count.
                ConnectionLimiterDispatcher.StopConnection(id, bytesWritten);
            }

            // The task has already completed at this point.
            return task;
        }

        /// <summary>
        /// Limits the number of parallel http connections (required if we do a lot of http accesses)
        /// </summary>
        public static HttpResponseMessage SendLimited(
            this HttpClient client, HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Errors and cancellations surface from the blocking call as AggregateException.
            return client.SendLimitedAsync(request, cancellationToken).Result;
        }

        public static string DownloadToFile(string uri, string filepath, CancellationToken cancellationToken,
            NetworkCredential credential = null)
        {
            string filename = filepath;
            // A directory target, one that exists or ends in a separator, gets the URI's last
            // segment appended; for a uri ending in "/img/pic.png?size=2" the file becomes
            // "pic.png" inside it.
            if (PathEx.IsDirectory(filename))
            {
                // The query and the fragment are no part of the file name.
                string name = System.IO.Path.GetFileName(uri?.Split('?', '#')[0]);
                // With a null uri the directory path is kept as the target unchanged.
                if (uri != null && name != null)
                {
                    filename = System.IO.Path.Combine(filename, name);
                }
            }

            // The file is created or truncated before the download; when the request fails it is
            // removed again and null is returned.
            bool downloaded;
            using (var fs = new FileStream(filename, FileMode.Create))
            {
                downloaded = DownloadToStream(uri, fs, cancellationToken, credential);
            }
            if (!downloaded)
            {
                // Only a false result reaches this branch; an exception from the download leaves
                // the created file in place.
                File.Delete(filename);
                return null;
            }

            // Returns the resolved path, which differs from filepath when a directory was given.
            return filename;
        }
    }
}
