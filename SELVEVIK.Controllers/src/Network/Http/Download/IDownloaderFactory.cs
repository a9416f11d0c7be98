/*
 * Creates an IDownloader from a NetworkConfiguration, so callers never name the concrete
 * downloader type.
 */
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Network.Http.Download
{
    public interface IDownloaderFactory
    {
        IDownloader Create(NetworkConfiguration config);
    }
}
