/*
 * Creates an IUploader from a NetworkConfiguration, so callers never name the concrete uploader
 * type.
 */
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Network.Http.Upload
{
    public interface IUploaderFactory
    {
        IUploader Create(NetworkConfiguration config);
    }
}
