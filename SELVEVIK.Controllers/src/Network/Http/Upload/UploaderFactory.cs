/*
 * Builds a new Uploader for every configuration passed in, exposed only through the
 * IUploaderFactory interface.
 */
namespace SELVEVIK.Controllers.Network.Http.Upload
{
    using SELVEVIK.Models;

    public class UploaderFactory : IUploaderFactory
    {
        public IUploader Create(NetworkConfiguration config)
        {
            return new Uploader(config);
        }
    }
}
