/*
 * Creates a new LcfReader on each Create call, returned as ILcfReader.
 */
namespace SELVEVIK.Controllers.Render
{
    public class LcfReaderFactory : ILcfReaderFactory
    {
        public ILcfReader Create()
        {
            return new LcfReader();
        }
    }
}
