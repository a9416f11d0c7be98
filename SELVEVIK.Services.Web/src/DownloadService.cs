/*
 * Downloads an album file from a panel over HTTP and writes it to disk, reporting progress through
 * the Progress event. DownloadContent builds the URL from the constructor's address and port.
 * Download sends the GET with a token that AuthService gives for the panel's MAC. Cancel stops the
 * download that most recently set tokenSource.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace SELVEVIK.Services.Web
{
    public class DownloadService
    {
        private readonly string address;
        private readonly int port;
        private readonly PhysicalAddress mac;
        private readonly AuthService authService;

        /// <summary>
        /// Each Download call replaces this, so Cancel reaches only the latest download; it is null
        /// until the first call.
        /// </summary>
        private CancellationTokenSource tokenSource;

        public event EventHandler<ProgressEventArgs> Progress;

        public DownloadService(string address, int port, PhysicalAddress mac, AuthService authService)
        {
            this.address = address;
            this.port = port;
            this.mac = mac;
            this.authService = authService;
        }

        /// <summary>
        /// Saves the album file of this name from the panel into the destination directory.
        /// </summary>
        public async Task DownloadContent(string file, string destination)
        {
            // The name is escaped so that it stays one path segment; the unescaped name becomes
            // the file name on disk.
            await Download(RequestUri("/api/content/albums/" + Uri.EscapeDataString(file)), destination, file);
        }

        private async Task Download(string requestUri, string destination, string file)
        {
            tokenSource = new CancellationTokenSource();
            var handler = new ProgressMessageHandler(new HttpClientHandler());
            // The handler raises HttpReceiveProgress while the body is read, and OnProgress turns
            // that into Progress events.
            handler.HttpReceiveProgress += OnProgress;

            using (var client = new HttpClient(handler))
            {
                // With no timeout, only Cancel can stop a slow transfer.
                client.Timeout = Timeout.InfiniteTimeSpan;
                client.DefaultRequestHeaders.Add("x-access-token", authService.GetToken(mac));

                using (var response = await client.GetAsync(requestUri, tokenSource.Token))
                {
                    // A non-success status throws here, before the directory is created; the whole
                    // body is then buffered in memory before it is written.
                    response.EnsureSuccessStatusCode();
                    Directory.CreateDirectory(destination);
                    File.WriteAllBytes(Path.Combine(destination, file), await response.Content.ReadAsByteArrayAsync());
                }
            }
        }

        public void Cancel()
        {
            tokenSource?.Cancel();
        }

        private string RequestUri(string request)
        {
            return string.Format("http://{0}:{1}{2}", address, port, request);
        }

        private void OnProgress(object s, HttpProgressEventArgs e)
        {
            Progress?.Invoke(this, new ProgressEventArgs
            {
                BytesTransferred = e.BytesTransferred,
                ProgressPercentage = e.ProgressPercentage / 100.0,
                TotalBytes = e.TotalBytes.GetValueOrDefault()
            });
        }
    }
}
