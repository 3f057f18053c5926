namespace Utilities
{
    using System;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// HTTP GET and file download over HttpClient. Failures never throw; they come back as an
    /// unsuccessful result or a false completion with the error text.
    /// </summary>
    public static class Http
    {
        public class HttpResult
        {
            /// <summary>The response body.</summary>
            public string Bff;

            /// <summary>True when the server answered with a success status.</summary>
            public bool BfF;

            /// <summary>The error text when the request failed.</summary>
            public string BfG;

            public int StatusCode;

            public string Text { get { return Bff; } }

            public string Content { get { return Bff; } }

            public bool Success { get { return BfF; } }

            public string Error { get { return BfG; } }

            public override string ToString()
            {
                return BfF ? "HTTP " + StatusCode + ": " + Bff : "HTTP error " + StatusCode + ": " + BfG;
            }
        }

        public delegate void DownloadProgress(int percent, long bytes, long? total);

        public delegate void DownloadDone(bool success, string message);

        /// <summary>The port the web scripts are served on when HEARTS_SERVER names their host.</summary>
        public const int ServerWebPort = 8080;

        /// <summary>
        /// The host named by the environment variable HEARTS_SERVER, or null when it is unset. When set,
        /// every server the program talks to (account, lobby, NAT introduction, web scripts) is that host,
        /// each on the port its code names; this is the one place it is read.
        /// </summary>
        public static string ServerOverride()
        {
            string host = Environment.GetEnvironmentVariable("HEARTS_SERVER");
            return string.IsNullOrWhiteSpace(host) ? null : host.Trim();
        }

        /// <summary>The host the code names, or the HEARTS_SERVER host when that is set.</summary>
        public static string ServerHost(string host)
        {
            return ServerOverride() ?? host;
        }

        /// <summary>An http(s) script address, moved to plain http on the HEARTS_SERVER host and port 8080 when that is set.</summary>
        public static string ServerUrl(string url)
        {
            string host = ServerOverride();
            Uri uri;
            if (host == null || !Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
            {
                return url;
            }
            return new UriBuilder(uri) { Scheme = Uri.UriSchemeHttp, Host = host, Port = ServerWebPort }.Uri.ToString();
        }

        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { PooledConnectionLifetime = TimeSpan.FromMinutes(5) }) { Timeout = Timeout.InfiniteTimeSpan };

        public static async Task<HttpResult> GetAsync(string url, double timeoutSeconds)
        {
            HttpResult result = new HttpResult();
            try
            {
                using (CancellationTokenSource cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)))
                using (HttpResponseMessage response = await client.GetAsync(ServerUrl(url), cancel.Token).ConfigureAwait(false))
                {
                    result.StatusCode = (int)response.StatusCode;
                    result.Bff = await response.Content.ReadAsStringAsync(cancel.Token).ConfigureAwait(false);
                    result.BfF = response.IsSuccessStatusCode;
                    if (!result.BfF)
                    {
                        result.BfG = response.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                result.BfG = "Timed out after " + timeoutSeconds + " s.";
            }
            catch (Exception e)
            {
                result.BfG = e.Message;
            }
            return result;
        }

        public static HttpResult Get(string url, double timeoutSeconds)
        {
            return GetAsync(url, timeoutSeconds).GetAwaiter().GetResult();
        }

        public static HttpResult A(string url, double timeoutSeconds)
        {
            return Get(url, timeoutSeconds);
        }

        /// <summary>
        /// Downloads url into path on a thread-pool thread and returns at once. progress is called
        /// each time another progressStep bytes have arrived (percent is 0 while the length is
        /// unknown); done is called once at the end with the outcome.
        /// </summary>
        public static void DownloadFile(string url, string path, DownloadProgress progress, DownloadDone done, long progressStep, double timeoutSeconds)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (CancellationTokenSource cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)))
                    using (HttpResponseMessage response = await client.GetAsync(ServerUrl(url), HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            done?.Invoke(false, "The server answered " + (int)response.StatusCode + " " + response.ReasonPhrase + ".");
                            return;
                        }
                        long? total = response.Content.Headers.ContentLength;
                        using (Stream input = await response.Content.ReadAsStreamAsync(cancel.Token))
                        using (FileStream output = new FileStream(path, FileMode.Create, FileAccess.Write))
                        {
                            byte[] buffer = new byte[81920];
                            long bytes = 0;
                            long reported = 0;
                            long nextReport = progressStep;
                            int read;
                            while ((read = await input.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                            {
                                await output.WriteAsync(buffer, 0, read, cancel.Token);
                                bytes += read;
                                if (bytes >= nextReport)
                                {
                                    nextReport = bytes + progressStep;
                                    reported = bytes;
                                    progress?.Invoke(total > 0 ? (int)(bytes * 100 / total.Value) : 0, bytes, total);
                                }
                            }
                            if (reported != bytes)
                            {
                                progress?.Invoke(100, bytes, total);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    done?.Invoke(false, e is OperationCanceledException ? "The download timed out." : e.Message);
                    return;
                }
                done?.Invoke(true, null);
            });
        }
    }
}
