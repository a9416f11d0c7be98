/*
 * Uploads a file as multipart form data to a device over HTTP, to either a firmware or a content
 * endpoint, and relays send progress to subscribers. Both public methods build a URL from the
 * stored address and port and share one upload routine, which adds an auth token and a checksum
 * header. Each upload replaces the cancellation source, so Cancel stops only the most recent
 * upload.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace SELVEVIK.Services.Web
{
    public class UploadService
    {
        private readonly string address;
        private readonly int port;
        private readonly PhysicalAddress mac;
        private readonly AuthService authService;

        /// <summary>
        /// This is replaced at the start of every upload and stays null until the first one, which
        /// Cancel tolerates.
        /// </summary>
        private CancellationTokenSource tokenSource;

        public event EventHandler<ProgressEventArgs> Progress;

        public UploadService(string address, int port, PhysicalAddress mac, AuthService authService)
        {
            this.address = address;
            this.port = port;
            this.mac = mac;
            this.authService = authService;
        }

        public async Task UploadFirmware(string path)
        {
            await Upload(path, RequestUri("/api/service/firmware/"));
        }

        public async Task UploadContent(string path)
        {
            await Upload(path, RequestUri("/api/content/albums/"));
        }

        private async Task Upload(string path, string requestUri)
        {
            tokenSource = new CancellationTokenSource();
            var token = tokenSource.Token;
            var handler = new ProgressMessageHandler(new HttpClientHandler());
            handler.HttpSendProgress += OnProgress;

            using (var client = new HttpClient(handler))
            {
                // With no timeout, only Cancel or a failure ends a long upload.
                client.Timeout = Timeout.InfiniteTimeSpan;
                client.DefaultRequestHeaders.Add("x-access-token", authService.GetToken(mac));
                // The checksum is computed from the file path. Invariant culture keeps the
                // number's format independent of locale.
                client.DefaultRequestHeaders.Add("crc32", Crc.Generate(path).ToString(CultureInfo.InvariantCulture));

                using (var fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var fileContent = new StreamContent(fileStream))
                {
                    fileContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                    var content = new MultipartFormDataContent();
                    content.Add(fileContent, "file", Path.GetFileName(path));
                    var response = await client.PostAsync(requestUri, content, token);
                    response.EnsureSuccessStatusCode();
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

        private void RaiseProgressEvent(ProgressEventArgs e)
        {
            // The delegate is copied first so that a subscriber leaving between the check and the
            // call cannot cause a null call.
            var handler = Progress;
            if (handler != null) handler(this, e);
        }

        private void OnProgress(object s, HttpProgressEventArgs e)
        {
            var args = new ProgressEventArgs();
            args.BytesTransferred = e.BytesTransferred;
            // The 0–100 percentage becomes a fraction, so 45 becomes 0.45. An unknown total is
            // reported as 0.
            args.ProgressPercentage = e.ProgressPercentage / 100.0;
            args.TotalBytes = e.TotalBytes ?? 0;
            RaiseProgressEvent(args);
        }
    }
}
