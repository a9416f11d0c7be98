/*
 * Creates a new Downloader, with its own fresh identifier, for each configuration passed in.
 */
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Network.Http.Download
{
    public class DownloaderFactory : IDownloaderFactory
    {
        public IDownloader Create(NetworkConfiguration config)
        {
            return new Downloader(config);
        }
    }
}
